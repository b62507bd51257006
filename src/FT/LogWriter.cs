/*
 * Writes one pipe-separated line per call to a single file under the application's root folder. A
 * static lock stops concurrent requests in this application domain from interleaving their writes.
 */
using System;
using System.IO;
using System.Web;

namespace FT
{
    public static class LogWriter
    {
        private static readonly object fileLock = new object();

        // Appends a timestamped line to Logs/Log.txt in the site's folder.
        public static void WriteLog(string pageName, string methodName, string message, string module)
        {
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "Logs");
            lock (fileLock)
            {
                // CreateDirectory does nothing when Logs already exists, so calling it on every
                // write costs little and brings the folder back if it was deleted.
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "Log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + module + " | " + pageName + " | " + methodName + " | " + message + Environment.NewLine);
            }
        }
    }
}

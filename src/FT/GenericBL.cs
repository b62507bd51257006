/*
 * ErrorLog sends a page, step and message to LogWriter under the module name "ErrorLog".
 * CommonMethods turns Base64 cipher text back into UTF-8 text with TripleDES, using a key made by
 * hashing a passphrase.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FT.GenericBL
{
    public static class ErrorLog
    {
        public static void WriteLog(string pageName, string step, string message)
        {
            LogWriter.WriteLog(pageName, step, message, "ErrorLog");
        }
    }

    public static class CommonMethods
    {
        // TripleDES, ECB, PKCS7; key = MD5 of the UTF-8 key; cipher text in Base64, plain text UTF-8.
        public static string DecryptTDES(string cipherText, string key)
        {
            using (MD5 md5 = MD5.Create())
            using (TripleDES tdes = TripleDES.Create())
            {
                // MD5 gives 16 bytes, so TripleDES runs in its two-key form, where the third
                // subkey repeats the first.
                tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;
                // Bad Base64 throws FormatException here, and a wrong key usually fails the PKCS7
                // padding check in TransformFinalBlock with a CryptographicException.
                byte[] data = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(tdes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}

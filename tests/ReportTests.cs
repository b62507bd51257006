/*
 * End-to-end xUnit tests that GET the report page from a local server and compare the body with
 * the expected rows. The page takes its database parameters in one of three forms: a plain query,
 * a Base64 query (type=1), or a TripleDES-encrypted query (type=2) passed in enct. Optional colsep
 * and rowsep override the default '|' and CRLF. The last test checks the failure path through the
 * shared log file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Xunit;

// Real GETs to the site that start.sh serves, reading the rows of tests/seed.sql.
public class ReportTests
{
    /// <summary>
    /// Every row ends with a column separator, and the row separator appears only between rows,
    /// never after the last one.
    /// </summary>
    private const string Rows = "ADD|G1|user1|101|Margin|NSE|\r\nDEL|G2|user2|102|Exposure|BSE|";
    private const string Query = "DBIP=127.0.0.1&DBName=crp&DBUID=crp&DBPWD=crp-pass";
    /// <summary>
    /// Climbs four directories from the test output folder to the site's src folder, which holds
    /// web.config and Logs.
    /// </summary>
    private static readonly string Src = Path.Combine(AppContext.BaseDirectory, "../../../../src/");
    private static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    /// <summary>
    /// GetStringAsync throws on a non-success status, so a page error fails these tests with an
    /// exception rather than a mismatch.
    /// </summary>
    private static string Get(string query) => Client.GetStringAsync("CRPTemplateMappingReport.aspx?" + query).Result;

    [Fact]
    public void PlainQueryWritesTheRowsWithDefaultSeparators()
    {
        Assert.Equal(Rows, Get(Query));
        // %09 and %0A decode to tab and LF, so each '|' becomes a tab and each CRLF an LF.
        Assert.Equal(Rows.Replace("|", "\t").Replace("\r\n", "\n"), Get(Query + "&colsep=%09&rowsep=%0A"));
    }

    [Fact]
    public void Base64QueryTakesCustomSeparators() =>
        Assert.Equal("ADD,G1,user1,101,Margin,NSE,;DEL,G2,user2,102,Exposure,BSE,",
            Get("type=1&enct=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.ASCII.GetBytes(Query + "&colsep=,&rowsep=;")))));

    [Fact]
    public void TripleDesQueryIsDecryptedWithTheWebConfigKey()
    {
        // Uses the same appSetting the page reads through ConfigManager, so the cipher text
        // matches what DecryptTDES expects.
        string key = XDocument.Load(Src + "web.config").Descendants("add").Single(a => (string)a.Attribute("key") == "WAVE_API_KEY").Attribute("value").Value;
        using TripleDES tdes = TripleDES.Create();
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(key));
        tdes.Key = [.. hash, .. hash[..8]]; // the two-key form of that MD5 key, which OpenSSL takes only at full length
        string enct = Convert.ToBase64String(tdes.EncryptEcb(Encoding.UTF8.GetBytes(Query), PaddingMode.PKCS7));
        Assert.Equal(Rows, Get("type=2&enct=" + Uri.EscapeDataString(enct)));
    }

    [Fact]
    public void WrongPasswordGivesAnEmpty500AndLogsTheExceptionWithThePasswordMasked()
    {
        string log = Src + "Logs/Log.txt";
        // Records the log length first, so that only text appended by this request is checked
        // below.
        int before = File.Exists(log) ? File.ReadAllText(log).Length : 0;
        HttpResponseMessage response = Client.GetAsync("CRPTemplateMappingReport.aspx?DBIP=127.0.0.1&DBName=crp&DBUID=crp&DBPWD=wrong-pass").Result;
        Assert.Equal(500, (int)response.StatusCode);
        Assert.Equal("", response.Content.ReadAsStringAsync().Result);
        string written = File.ReadAllText(log).Substring(before);
        Assert.Contains("DBPWD=****", written);
        // Checks the field order module | page | method | message, with the exception's type name
        // starting the message.
        Assert.Contains("| FE | CRPTemplateMappingReport.aspx | Page_Load | MySqlConnector.MySqlException", written);
        Assert.DoesNotContain("wrong-pass", written);
    }
}

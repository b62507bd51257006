/*
 * On first load, reads report settings from the query string, builds a SQL Server connection
 * string from them, runs stored procedure stp_GetCRPTemplateMapping and writes the rows back as
 * delimited text. The settings come in plain, as base64 text, or TDES-decrypted, depending on
 * "type". CRPTemplateMappingReport copies the columns listed in colSeq from the first result table
 * into dtNew, and ProcessDataTable then flattens dtNew using colsep and rowsep. MaskPassword gives
 * a copy of the parameters with DBPWD replaced, for logging. Errors are logged and answered with
 * status 500.
 */
using FT.GenericBL;
using FT.TradingBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;

public partial class FrontEnd_CRPTemplateMappingReport : System.Web.UI.Page, IRequiresSessionState
{

    #region<<< Variables >>>
    /// <summary>
    /// These stay empty when the matching parameter is absent, so the connection builder then
    /// receives empty values.
    /// </summary>
    private string DBIP = "";
    private string DBName = "";
    private string DBUID = "";
    private string DBPWD = "";
    private string DBDSNBit = "";
    /// <summary>
    /// Defaults used unless colsep or rowsep is passed; passed separators are not trimmed, so
    /// whitespace separators survive.
    /// </summary>
    private string colsep = "|";
    private string rowsep = "\r\n";
    private string strRes = string.Empty;
    private DataTable dtNew = new DataTable();
    /// <summary>
    /// This list sets both the output column order and which source columns are read. Every name
    /// must exist in the procedure's first result table, or the copy throws and the request gets
    /// 500.
    /// </summary>
    private string colSeq = "OperationCode|GroupCode|UserId|TemplateId|TemplateType|ExchangeCode";
    /// <summary>
    /// Holds whichever parameter source was chosen; all settings below are read through it.
    /// </summary>
    private NameValueCollection nvQS = new NameValueCollection();
    #endregion<<< Variables >>>

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            CRPTemplateMappingReport();
        }
    }

    public bool CRPTemplateMappingReport()
    {
        // When "param" is present, nothing is queried or written and true is returned.
        if (Request.QueryString["param"] == null)
        {
            try
            {
                string actionType = Request.QueryString["type"];
                // The source switches only for type 1 or 2 with an enct value; anything else reads
                // the plain query string.
                if (actionType == "1" || actionType == "2")
                {
                    if (Request.QueryString["enct"] != null)
                    {
                        string encryqString = Request.QueryString["enct"];
                        if (actionType == "1")
                        {
                            string decryQString = string.Empty;
                            Byte[] b = null;
                            try
                            {
                                // Invalid base64 is swallowed and leaves b null. decryQString then
                                // stays empty, nvQS has no keys, and the connection gets empty
                                // settings.
                                b = Convert.FromBase64String(encryqString);
                            }
                            catch
                            {
                            }
                            if (b != null)
                            {
                                decryQString = System.Text.ASCIIEncoding.ASCII.GetString(b);
                            }
                            nvQS = HttpUtility.ParseQueryString(decryQString);
                            ErrorLog.WriteLog("CRPTemplateMappingReport.aspx", "3.CRPTemplateMappingReportParameter", MaskPassword(nvQS));

                        }
                        else if (actionType == "2")
                        {
                            // The plaintext decrypted with the configured key is parsed as a query
                            // string, as in type 1.
                            nvQS = HttpUtility.ParseQueryString(CommonMethods.DecryptTDES(encryqString, ConfigManager.WAVE_API_KEY));
                            ErrorLog.WriteLog("CRPTemplateMappingReport.aspx", "2.CRPTemplateMappingReportParameter", MaskPassword(nvQS));
                        }
                    }
                    else
                    {
                        nvQS = Request.QueryString;
                        ErrorLog.WriteLog("CRPTemplateMappingReport.aspx", "1.Backworrd Compatible", MaskPassword(nvQS));
                    }
                }
                else
                {
                    nvQS = Request.QueryString;
                    ErrorLog.WriteLog("CRPTemplateMappingReport.aspx", "1.Backworrd Compatible", MaskPassword(nvQS));
                }

                if (nvQS["DBIP"] != null)
                {
                    DBIP = nvQS["DBIP"].Trim();
                }
                if (nvQS["DBName"] != null)
                {
                    DBName = nvQS["DBName"].Trim();
                }
                if (nvQS["DBUID"] != null)
                {
                    DBUID = nvQS["DBUID"].Trim();
                }
                if (nvQS["DBPWD"] != null)
                {
                    DBPWD = nvQS["DBPWD"].Trim();
                }
                if (nvQS["DBDSNBit"] != null)
                {
                    DBDSNBit = nvQS["DBDSNBit"].Trim();
                }
                if (nvQS["colsep"] != null)
                {
                    colsep = nvQS["colsep"];
                }
                if (nvQS["rowsep"] != null)
                {
                    rowsep = nvQS["rowsep"];
                }
                var columns = colSeq.Trim().Split('|');
                // With a single name no columns are added, yet the copy loop still indexes by that
                // name.
                if (columns.Length > 1)
                {
                    for (int i = 0; i < columns.Length; i++)
                    {
                        dtNew.Columns.Add(columns[i].Trim());
                    }
                }

                string sqlConnection = string.Empty;
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = DBIP;
                builder.InitialCatalog = DBName;
                builder.UserID = DBUID;
                builder.Password = DBPWD;
                sqlConnection = builder.ConnectionString;
                var conn = DatabaseFactory.CreateDatabase(sqlConnection, true);
                var result = conn.ExecuteDataSet("stp_GetCRPTemplateMapping");
                // Only the first table is used. A null result or zero rows writes "No record
                // found", and the final return gives true.
                if (result != null && result.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = dtNew.NewRow();
                        // The row is added before it is filled so that dtNew.Rows[i] refers to it;
                        // dtNew starts empty, so source row i and target row i line up.
                        dtNew.Rows.Add(dr);

                        for (int a = 0; a < columns.Length; a++)
                        {
                            dtNew.Rows[i][columns[a].Trim()] = result.Tables[0].Rows[i][columns[a].Trim()];
                        }
                    }

                    strRes = ProcessDataTable(dtNew, colsep, rowsep);
                    Page.Response.Write(strRes);
                    return true;
                }
                else
                {
                    strRes = "No record found";
                    Page.Response.Write(strRes);
                }
            }
            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("CRPTemplateMappingReport.aspx", "Page_Load", ex.ToString(), "FE");
                Page.Response.StatusCode = 500;
                return false;
            }
        }
        return true;
    }

    private static string MaskPassword(NameValueCollection values)
    {
        // Add copies every entry into a fresh collection, so the caller's values keep the real
        // password. ToString renders key=value pairs joined by &.
        NameValueCollection copy = HttpUtility.ParseQueryString(string.Empty);
        if (values != null)
        {
            copy.Add(values);
        }
        if (copy["DBPWD"] != null)
        {
            copy["DBPWD"] = "****";
        }
        return copy.ToString();
    }

    public static string ProcessDataTable(DataTable dt, string colsep, string rowsep)
    {
        string output = string.Empty;
        try
        {
            int length = dt.Columns.Count;


            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The row separator is added only once text exists, so it goes before each later
                // row rather than after the last.
                if (sb.Length != 0)
                {
                    sb.Append(rowsep);
                }

                for (int j = 0; j < length; j++)
                {
                    // colsep follows every value, the last included. With "|", a row A,B gives
                    // "A|B|"; two rows with "\r\n" give "A|B|\r\nC|D|".
                    sb.Append(dt.Rows[i][j].ToString()).Append(colsep);
                }
            }

            output = sb.ToString(0, sb.Length);
        }
        catch (Exception)
        {

        }
        // Any exception during the loops leaves output empty, because it is assigned only after
        // they finish.
        return output;
    }
}

using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using Mono.Data.Sqlite;


namespace FT
{
    public enum ClientSelectionType { ALL = 0, GROUP = 1 }

    public enum LoginUserType { ADMIN, CLIENT }

    public enum ClientStatus { CLIENTACTIVE, CLIENTSUSPEND, CLIENTINACTIVE, CLIENTLOCK }

    /// <summary>
    /// Payment mode stored on a bid
    /// </summary>
    public enum ClientBankService { CLNTBANKGATEPAY, CLNTBANKCHEQUE }

    /// <summary>
    /// Result of a business call
    /// </summary>
    public class GenericResponse
    {
        public DataSet ResponseDataset;
        public bool ResponseStatus;
    }

    public class UserInfo
    {
        public string IPOWEBConString
        {
            get { return ConfigurationManager.ConnectionStrings["IPOWEB"].ConnectionString; }
        }
    }

    /// <summary>
    /// The signed-in user as kept in the session
    /// </summary>
    public class LoggedinUser
    {
        public string UserId;
        public string GroupId;
        public LoginUserType UserType;
        public ClientStatus Status;
        public string ACL;
        public UserInfo UserInfo = new UserInfo();
    }

    public static class SessionManager
    {
        public const string SessionKey = "LoggedinUser";

        public static LoggedinUser GetLoggedinUser
        {
            get { return (LoggedinUser)HttpContext.Current.Session[SessionKey]; }
        }
    }

    /// <summary>
    /// Runs SQL with parameters against the IPO database
    /// </summary>
    public static class DataAccess
    {
        public static DataSet GetDataSet(string sConString, string sSql, params object[] oParams)
        {
            using (SqliteConnection con = new SqliteConnection(sConString))
            {
                SqliteDataAdapter da = new SqliteDataAdapter(CreateCommand(con, sSql, oParams));
                DataSet ds = new DataSet();
                da.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// The query's result as a response; a failure is logged under sSource
        /// </summary>
        public static GenericResponse GetResponse(string sSource, string sConString, string sSql, params object[] oParams)
        {
            GenericResponse GenericResponse = new GenericResponse();
            try
            {
                GenericResponse.ResponseDataset = GetDataSet(sConString, sSql, oParams);
                GenericResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                FT.GenericBL.ErrorLog.WriteLog(sSource, "GetResponse", FT.GenericBL.GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return GenericResponse;
        }

        public static int Execute(string sConString, string sSql, params object[] oParams)
        {
            using (SqliteConnection con = new SqliteConnection(sConString))
            {
                con.Open();
                return CreateCommand(con, sSql, oParams).ExecuteNonQuery();
            }
        }

        // Parameters are named @p0, @p1, ... in the order given.
        private static SqliteCommand CreateCommand(SqliteConnection con, string sSql, object[] oParams)
        {
            SqliteCommand cmd = new SqliteCommand(sSql, con);
            for (int i = 0; i < oParams.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, oParams[i]);
            }
            return cmd;
        }
    }

    /// <summary>
    /// Base of the back office pages
    /// </summary>
    public class BasePage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            // Pages are for signed-in users only.
            if (SessionManager.GetLoggedinUser == null)
            {
                Response.Redirect("~/stubs/Login.aspx", true);
            }
            base.OnInit(e);
        }

        // Under Mono the abort that Response.End raises is at times lost in a page's nested catch
        // blocks, and the page would render after a file it sent; a file's content type stops that.
        protected override void Render(HtmlTextWriter writer)
        {
            if (Response.ContentType == "text/html")
            {
                base.Render(writer);
            }
        }

        public string IMAGESFolder
        {
            get { return ResolveUrl("~/Images/"); }
        }

        public bool IsInactiveUser
        {
            get { return SessionManager.GetLoggedinUser.Status == ClientStatus.CLIENTINACTIVE; }
        }

        public void ShowCustomizedErrorMessage(string sMessage, Page page, Type type)
        {
            page.Form.Controls.Add(new LiteralControl("<ul class=\"errorMessage\">" + sMessage + "</ul>"));
        }
    }
}

/*
 * Session-backed helpers shared by the business code: the signed-in user's admin flag and rights
 * string, the stack-trace switch read from app settings, message texts looked up in an XML file,
 * and an append-only error log. Members that read the session user assume SessionManager holds
 * one, and the log is what the catch blocks of DataAccess and the IPO calls write to.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Xml;

namespace FT.GenericBL
{
    public static class GenericConfigManager
    {
        public static bool IsAdminUser
        {
            get { return SessionManager.GetLoggedinUser.UserType == LoginUserType.ADMIN; }
        }

        public static bool EXCEPTION_STACKTRACE_STATUS
        {
            // Convert.ToBoolean turns a missing setting (null) into false and throws
            // FormatException for any text other than true or false.
            get { return Convert.ToBoolean(ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]); }
        }
    }

    /// <summary>
    /// Rights of the signed-in user: one '1' or '0' a right, in the order of BondUserFormsACLIndex
    /// </summary>
    public static class ACLManager
    {
        public enum BondUserFormsACLIndex
        {
            BondBidCancelAllowed,
            BondBidModifyAllowed,
            BondTransactionExportConfirmedBids,
            BondWalkInAllowed,
            BondViewTransactionView
        }

        public static bool IsACLAllowed(int iIndex)
        {
            string sACL = SessionManager.GetLoggedinUser.ACL ?? string.Empty;
            // An index past the end of the string reads as denied, as does a null ACL: with ACL
            // "10", index 0 is allowed, index 1 denied and index 4 denied.
            return iIndex < sACL.Length && sACL[iIndex] == '1';
        }
    }

    /// <summary>
    /// Message texts by code, from App_Data/Messages.xml
    /// </summary>
    public static class MsgManager
    {
        public static string GetMsgCodeValue(string sCode)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The file is read from disk again on every call; nothing is cached.
            xmlDoc.Load(HttpContext.Current.Server.MapPath("~/App_Data/Messages.xml"));
            XmlNode xmlNode = xmlDoc.SelectSingleNode("/Messages/Message[@Code='" + sCode + "']");
            // An unknown code comes back as the code itself, so the caller always has some text to
            // show.
            return xmlNode == null ? sCode : xmlNode.InnerText;
        }
    }

    /// <summary>
    /// Appends errors to App_Data/ErrorLog.txt
    /// </summary>
    public static class ErrorLog
    {
        private static readonly object oLock = new object();

        public static void WriteLog(string sPage, string sMethod, bool bStackTrace, Exception ex)
        {
            string sEntry = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + " " + sPage + " " + sMethod + ": "
                            + ex.GetType().FullName + ": " + ex.Message + Environment.NewLine
                            + (bStackTrace ? ex.StackTrace + Environment.NewLine : string.Empty);
            // Requests run on several threads; the lock keeps two entries from being appended to
            // the file at the same time.
            lock (oLock)
            {
                File.AppendAllText(HttpRuntime.AppDomainAppPath + "App_Data/ErrorLog.txt", sEntry);
            }
        }
    }
}

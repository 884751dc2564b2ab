/*
 * Data calls behind the bond transaction book: status and date helpers, the order-book search, the
 * confirmed-bid export and its flagging, bid cancellation and CSV writing. The two searches share
 * one SQL filter, sBidFilter, and both pass its parameters @p0 to @p7 in the same order before
 * adding their own from @p8 on. Each public call returns a GenericResponse whose ResponseStatus
 * stays false when an exception is caught and logged, so callers check the flag rather than catch.
 * Tables[1] of GetConfirmedOrders holds its application numbers as the comma list that
 * UpdateConfirmedOrdersStatus splits.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using FT.GenericBL;

namespace FT.IPOBL
{
    public static class IPOConfigManager
    {
        public static string BOND_ORDERBOOK_DEFAULT_DAY_RANGE
        {
            // The raw setting text, null when the key is absent; turning it into a number is left
            // to the caller.
            get { return ConfigurationManager.AppSettings["BOND_ORDERBOOK_DEFAULT_DAY_RANGE"]; }
        }
    }

    public static class IPOCommonMethods
    {
        /// <summary>
        /// Table with sBidStatusCode and sBidStatus, one row a bid status
        /// </summary>
        public static GenericResponse GetOrderStatus(string sConString)
        {
            // Rows come in nOrder order, not by code; a failed query yields a false status and no
            // dataset.
            return DataAccess.GetResponse("IPOCommonMethods.GetOrderStatus", sConString, "SELECT sBidStatusCode, sBidStatus FROM tblBidStatus ORDER BY nOrder");
        }

        /// <summary>
        /// Turns a dd-MM-yyyy date into dd-MMM-yyyy, for example 15-04-2026 into 15-Apr-2026
        /// </summary>
        public static string ConvertToNormalDate(string sDate)
        {
            // ParseExact throws FormatException for any other layout or an impossible day such as
            // the 31st of a 30-day month, and Trim throws on null; the invariant culture keeps the
            // month names in English whatever the server culture.
            return DateTime.ParseExact(sDate.Trim(), "dd-MM-yyyy", CultureInfo.InvariantCulture).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
        }

        public static string ReplaceApostrophe(string sValue)
        {
            // Doubling each single quote lets a value sit inside a single-quoted SQL literal, for
            // example O'Neil becomes O''Neil.
            return sValue.Replace("'", "''");
        }
    }

    public class BondsTransaction
    {
        // The bids of bonds whose issue started between @p0 and @p1, narrowed by bond (@p2), walk-in
        // only (@p3), application no (@p4) and one client (@p6) of one group (@p7) when @p5 is 1.
        private const string sBidFilter =
            " FROM tblBondBid b JOIN tblBond d ON d.sBondCode = b.sBondCode JOIN tblUser u ON u.sUserId = b.sClientId"
            + " WHERE d.dtStartDate BETWEEN @p0 AND @p1 AND (@p2 = '' OR b.sBondCode = @p2) AND (@p3 = 0 OR b.bManual = 1)"
            + " AND (@p4 = '' OR b.nApplicationNo = @p4) AND (@p5 = 0 OR (b.sClientId = @p6 AND u.sGroupId = @p7))";

        private string sConString;

        public BondsTransaction(string sConString)
        {
            this.sConString = sConString;
        }

        private static string ToSqlDate(string sDate)
        {
            // yyyy-MM-dd text sorts in date order, so BETWEEN on it works against dates kept the
            // same way; 05-Apr-yyyy becomes yyyy-04-05.
            return DateTime.ParseExact(sDate, "dd-MMM-yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        }

        public static GenericResponse GetOrderBook(string sConString, string sBondCode, string sStatus, string sStartDate, string sEndDate,
            bool bManualOnly, string sUserId, string sUserGroupId, int iUserType, int iSubBrokerType, string sSubBroker,
            string sSubBrokerCode, string sApplnNo, string sClientId, string sGroupId, bool bGroupOnly)
        {
            // ToSqlDate runs while the arguments are built, before GetResponse's try, so a badly
            // formatted date throws out of this method instead of giving a false status. Beyond
            // the shared filter, @p8 '-1' means any status, and @p9 equal to 2 keeps only bids
            // with a sub-broker code, narrowed by broker @p10 and sub-broker @p11 when they are
            // not empty; any other type ignores @p10 and @p11. Dates come back as dd/mm/yyyy text,
            // with the end date given twice, the second time as EndDate.
            return DataAccess.GetResponse("BondsTransaction.GetOrderBook", sConString,
                "SELECT b.nApplicationNo, b.sBondCode, b.nQty, b.nPrice, b.nPaymentMode, b.sChequeNo, b.sBidStatusCode, b.sClientId,"
                + " u.sClientName, u.nStatus AS nClientStatus, strftime('%d/%m/%Y', b.dtBidDate) AS dtBidDate, u.sGroupId, b.sBrokerCode,"
                + " b.sSubBrokerCode, b.sEnteredBy, b.sDPId, b.sBeneficiaryId, b.sExportFlag, b.sConfirmFlag,"
                + " strftime('%d/%m/%Y', d.dtEndDate) AS dtEndDate, strftime('%d/%m/%Y', d.dtStartDate) AS dtStartDate, b.bExternal,"
                + " b.sConfirmationNo, b.sRejectionRemarks, b.bManual, strftime('%d/%m/%Y', d.dtEndDate) AS EndDate"
                + sBidFilter
                + " AND (@p8 = '-1' OR b.sBidStatusCode = @p8)"
                + " AND (@p9 <> 2 OR (b.sSubBrokerCode <> '' AND (@p10 = '' OR b.sBrokerCode = @p10) AND (@p11 = '' OR b.sSubBrokerCode = @p11)))"
                + " ORDER BY b.nApplicationNo",
                ToSqlDate(sStartDate), ToSqlDate(sEndDate), sBondCode, bManualOnly ? 1 : 0, sApplnNo, bGroupOnly ? 1 : 0, sClientId, sGroupId,
                sStatus, iSubBrokerType, sSubBroker, sSubBrokerCode);
        }

        /// <summary>
        /// Tables[0]: the confirmed bids whose export flag is Y when bExported, else N;
        /// Tables[1]: one row with their application numbers, comma-separated
        /// </summary>
        public static GenericResponse GetConfirmedOrders(string sConString, string sBondCode, string sStartDate, string sEndDate,
            bool bManualOnly, string sUserId, string sUserGroupId, bool bExported, string sApplnNo, string sClientId,
            string sGroupId, bool bGroupOnly)
        {
            GenericResponse GenericResponse = new GenericResponse();
            try
            {
                // Unlike GetOrderBook the date conversion runs inside the try, so a bad date is
                // logged. The same eight filter parameters are passed, and only confirmed bids
                // ('CF') whose export flag equals @p8, 'Y' or 'N', are kept.
                DataSet ds = DataAccess.GetDataSet(sConString,
                    "SELECT b.nApplicationNo, b.sBondCode, b.sClientId, u.sClientName, b.nQty, b.nPrice, b.sDPId, b.sBeneficiaryId,"
                    + " b.nPaymentMode, b.sChequeNo, b.sConfirmationNo, strftime('%d/%m/%Y', b.dtBidDate) AS dtBidDate"
                    + sBidFilter + " AND b.sBidStatusCode = 'CF' AND b.sExportFlag = @p8 ORDER BY b.nApplicationNo",
                    ToSqlDate(sStartDate), ToSqlDate(sEndDate), sBondCode, bManualOnly ? 1 : 0, sApplnNo, bGroupOnly ? 1 : 0, sClientId, sGroupId,
                    bExported ? "Y" : "N");

                // Numbers are gathered in the query's order, so the list in Tables[1] follows
                // Tables[0] row by row; with no rows the single row holds an empty string.
                string[] sApplnNos = new string[ds.Tables[0].Rows.Count];
                for (int i = 0; i < sApplnNos.Length; i++)
                {
                    sApplnNos[i] = Convert.ToString(ds.Tables[0].Rows[i]["nApplicationNo"]);
                }
                // Added to the same DataSet after the query's single result table, so it becomes
                // Tables[1].
                DataTable dtApplnNos = ds.Tables.Add("ApplicationNos");
                dtApplnNos.Columns.Add("sApplicationNos");
                dtApplnNos.Rows.Add(string.Join(",", sApplnNos));

                GenericResponse.ResponseDataset = ds;
                GenericResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("BondsTransaction", "GetConfirmedOrders", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return GenericResponse;
        }

        /// <summary>
        /// Flags the bids of the comma-separated application numbers as exported
        /// </summary>
        public static GenericResponse UpdateConfirmedOrdersStatus(string sConString, string sApplnNos)
        {
            GenericResponse GenericResponse = new GenericResponse();
            try
            {
                // RemoveEmptyEntries drops empty items, so "" or ",," updates nothing yet still
                // reports success. Each number is trimmed and updated by its own statement and
                // connection, so a failure midway leaves the earlier bids flagged and the status
                // false.
                foreach (string sApplnNo in sApplnNos.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    DataAccess.Execute(sConString, "UPDATE tblBondBid SET sExportFlag = 'Y' WHERE nApplicationNo = @p0", sApplnNo.Trim());
                }
                GenericResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("BondsTransaction", "UpdateConfirmedOrdersStatus", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return GenericResponse;
        }

        /// <summary>
        /// Cancels each bid of the CancelBondDetails XML; a non-admin cancels only his own bids
        /// </summary>
        public static GenericResponse CancelTransaction(bool bIsAdmin, string sCancelXML, string sConString, string sUserId, string sGroupId)
        {
            GenericResponse GenericResponse = new GenericResponse();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(sCancelXML);
                foreach (XmlNode xmlCancel in xmlDoc.SelectNodes("/CancelBondDetails/Cancel"))
                {
                    // Non-admins pass @p2 = 0, so the row must also belong to sUserId; another
                    // client's bid simply matches no row and raises no error. A Cancel node
                    // lacking nApplicationNo or sBondCode makes the indexer return null and
                    // InnerText throw, ending the loop with the earlier cancels kept.
                    DataAccess.Execute(sConString,
                        "UPDATE tblBondBid SET sBidStatusCode = 'C' WHERE nApplicationNo = @p0 AND sBondCode = @p1 AND (@p2 = 1 OR sClientId = @p3)",
                        xmlCancel["nApplicationNo"].InnerText, xmlCancel["sBondCode"].InnerText, bIsAdmin ? 1 : 0, sUserId);
                }
                GenericResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("BondsTransaction", "CancelTransaction", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return GenericResponse;
        }

        /// <summary>
        /// Writes the table as CSV: a header line of column names, then a line a row
        /// </summary>
        public GenericResponse ExportConfirmedBidsCSVFile(DataTable dtCSVData, string sFileName)
        {
            GenericResponse GenericResponse = new GenericResponse();
            try
            {
                StringBuilder sbCSV = new StringBuilder();
                // One array is reused for the header and every row; each line is joined before the
                // next one overwrites it.
                string[] sValues = new string[dtCSVData.Columns.Count];
                for (int iCol = 0; iCol < sValues.Length; iCol++)
                {
                    sValues[iCol] = CSVValue(dtCSVData.Columns[iCol].ColumnName);
                }
                sbCSV.AppendLine(string.Join(",", sValues));
                foreach (DataRow dr in dtCSVData.Rows)
                {
                    for (int iCol = 0; iCol < sValues.Length; iCol++)
                    {
                        // DBNull comes out as an empty string, and the invariant culture writes
                        // decimals with a dot, so 101.5 is written 101.5 whatever the server
                        // culture.
                        sValues[iCol] = CSVValue(Convert.ToString(dr[iCol], CultureInfo.InvariantCulture));
                    }
                    sbCSV.AppendLine(string.Join(",", sValues));
                }
                // WriteAllText replaces any file of the same name; a missing folder throws, is
                // logged and leaves the status false.
                File.WriteAllText(sFileName, sbCSV.ToString());
                GenericResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("BondsTransaction", "ExportConfirmedBidsCSVFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return GenericResponse;
        }

        // A value with a comma, quote or line break is quoted, its quotes doubled.
        private static string CSVValue(string sValue)
        {
            // For example a,"b becomes "a,""b", while text without those characters is returned
            // unchanged.
            return sValue.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0 ? sValue : "\"" + sValue.Replace("\"", "\"\"") + "\"";
        }
    }
}

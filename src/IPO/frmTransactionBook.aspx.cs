/*
 * Lists bond bids in a filterable, paged grid where users can view, modify or cancel them. It also
 * exports either the grid as an HTML table served as an Excel file, or the confirmed bids as a CSV
 * file. BindOrderBook is the central path: it reads the filter controls, picks admin or client
 * scope, calls BondsTransaction.GetOrderBook and rebinds the grid, and the first load, paging,
 * page size, submit, clear and cancel all end in it. RowCreated stores each row's page-relative
 * index as the command argument of its links, and RowCommand turns that index back into the row's
 * DataKeys to build the redirect. RowDataBound turns stored codes into labels and disables Modify
 * and Cancel per row from status, export flags, user state and end date. Cancelling builds an XML
 * request from the checked rows through CreateCancelBondXML and CreateElementXML before the grid
 * is rebound.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml;

using FT;
using FT.GenericBL;
using FT.TradingBL;
using FT.IPOBL;

public partial class IPO_frmTransactionBook : FT.BasePage, IRequiresSessionState
{
    // Grid Columns
    private const Int32 iColIndex_ChkCancel = 0;
    /// <summary>
    /// Each index must match the position of its column in the grid markup, because RowDataBound,
    /// RowCreated, CreateCancelBondXML and the Excel export all reach cells by these numbers. The
    /// plain application-number column (2) comes before its link column (3), so the values are not
    /// in declaration order.
    /// </summary>
    private const Int32 iColIndex_LnkModify = 1;
    private const Int32 iColIndex_LnkApplicationNo = 3;
    /// <summary>
    /// The plain application-number cell is hidden by style in every non-pager row. Its text is
    /// copied into the lnkView link text and read back by CreateCancelBondXML for the cancel
    /// request.
    /// </summary>
    private const Int32 iColIndex_ApplicationNo = 2;
    /// <summary>
    /// CreateCancelBondXML sends this cell's text as sBondCode in each cancel element.
    /// </summary>
    private const Int32 iColIndex_IPOCode = 4;
    private const Int32 iColIndex_Qty = 5;
    private const Int32 iColIndex_Price = 6;
    private const Int32 iColIndex_Payment = 7;
    private const Int32 iColIndex_ChequeNo = 8;
    private const Int32 iColIndex_BidStatus = 9;
    private const Int32 iColIndex_ClientId = 10;
    private const Int32 iColIndex_ClientName = 11;
    private const Int32 iColIndex_ClientStatus = 12;
    /// <summary>
    /// Holds the start and end dates the bid was placed in. Both are style-hidden in the grid, left
    /// out of the Excel export, and sent with each cancelled row.
    /// </summary>
    private const Int32 iColIndex_BidDate = 13;
    private const Int32 iColIndex_GroupId = 14;
    private const Int32 iColIndex_BrokerCode = 15;
    private const Int32 iColIndex_SubBrokerCode = 16;
    private const Int32 iColIndex_EnteredBy = 17;
    private const Int32 iColIndex_DPId = 18;
    private const Int32 iColIndex_BeneficiaryId = 19;
    /// <summary>
    /// Row rules disable Modify and Cancel when the export flag cell reads "Y", whatever the bid
    /// status.
    /// </summary>
    private const Int32 iColIndex_BidExportFlag = 20;
    private const Int32 iColIndex_BidConfirmFlag = 21;
    private const Int32 iColIndex_EndDate = 22;
    private const Int32 iColIndex_StartDate = 23;
    /// <summary>
    /// Only non-admin rows use this value. Text reading "true" in any letter case disables Modify
    /// and Cancel.
    /// </summary>
    private const Int32 iColIndex_External = 24;
    private const Int32 iColIndex_ConfirmationNo = 25;
    private const Int32 iColIndex_RejectionRemarks = 26;
    /// <summary>
    /// The cell must hold text that Convert.ToBoolean accepts after lower-casing, such as "true" or
    /// "false".
    /// </summary>
    private const Int32 iColIndex_IsManualUser = 27;

    /// <summary>
    /// Set again for every data row in RowDataBound. Admins get the view ACL result and everyone
    /// else gets true.
    /// </summary>
    private bool bIsAllowedView;
    /// <summary>
    /// SetACLRestrictions assigns this only on the first admin load. Page fields do not survive a
    /// postback, so ddlStatus_SelectedIndexChanged reads the ACL again before using it.
    /// </summary>
    private bool bIsAllowedCBExport;

    #region PageEvents

    /// <summary>
    /// Page Load Event
    /// </summary>
    /// <param name="sender">Event Source</param>
    /// <param name="e">Event Parameters</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Any exception during load is logged and swallowed, so the page still renders with
        // whatever controls were already filled.
        try
        {
            // Setup runs only on the first request. Postbacks keep list items, dates and grid
            // state through view state.
            if (!Page.IsPostBack)
            {
                // Both lists are filled before BindOrderBook runs, because it reads SelectedValue
                // from each of them as a filter.
                BindBondCodes();
                BindStatus();

                //Bond IPO start,closed Issue start within Default DayRange
                TimeSpan days = TimeSpan.FromDays(Convert.ToDouble(IPOConfigManager.BOND_ORDERBOOK_DEFAULT_DAY_RANGE));
                // The default start date is the configured number of days before midnight today.
                // With a range of 30 and today being the 31st of a 31-day month, the start is the
                // 1st of that month. A non-numeric setting throws and is caught below.
                DateTime startCalendar = DateTime.Today.Subtract(days);

                // Both boxes use dd-MM-yyyy text, the format that ConvertToNormalDate reads in
                // BindOrderBook and in the validator. The end date is today because only the date
                // part is written.
                txtStartDate.Text = startCalendar.ToString("dd-MM-yyyy");
                txtEndDate.Text = DateTime.Now.ToString("dd-MM-yyyy");
                // Image paths come from the base page's IMAGESFolder.
                imgExcel.ImageUrl = IMAGESFolder + "excel.gif";
                imgPrint.ImageUrl = IMAGESFolder + "print.gif";
                imgExportConfirmed.ImageUrl = IMAGESFolder + "ExportAll.gif";
                

                // The bond code list gets the initial keyboard focus.
                ddlBondCode.Focus();

                // A sBondCode value from the query string is applied only when it matches a bound
                // item. An unknown code leaves "ALL" selected instead of throwing on
                // SelectedValue.
                if (Request.QueryString.Get("sBondCode") != null
                    && ddlBondCode.Items.FindByValue(Request.QueryString["sBondCode"]) != null)
                {
                    // The query-string code filters the first grid bind below.
                    ddlBondCode.SelectedValue = Request.QueryString["sBondCode"];
                }
                
                // The grid is bound before the admin ACL setup below. Admin view rights are
                // checked per row in RowDataBound either way.
                BindOrderBook();

                // Admins get ACL-driven column visibility and the client-search control. Other
                // users get broker and export controls hidden.
                if (GenericConfigManager.IsAdminUser)
                {
                    // Column and button visibility set here are kept across postbacks through view
                    // state.
                    SetACLRestrictions();
                    //To Bind list of GId initially
                    ClientIdSearchUC.BindGroupId();

                    // The client search is disabled first. ClientSelectionChanged then enables it
                    // if the radio list's current choice is not ALL.
                    EnableClientId(false);
                    // Brings the server-side enabled state in line with the radio list's first
                    // selection.
                    ClientSelectionChanged();
                }
                else
                {
                    // Non-admins lose the broker, sub-broker and confirmed-export controls through
                    // CSS only. The controls are still rendered and posted.
                    lblBroker.Style.Add("display", "none");
                    ddlSubBroker.Style.Add("display", "none");
                    txtSubBroker.Style.Add("display", "none");
                    lblSubBroker.Style.Add("display", "none");
                    txtSubBrokerCode.Style.Add("display", "none");
                    lblSubBrokerCode.Style.Add("display", "none");
                    imgExportConfirmed.Style.Add("display", "none");
                }
            }
            // Attributes on ListItem objects are not kept in view state, so the client-side
            // handlers are attached again on every request, postbacks included. The radio list
            // must have at least two items.
            rblClient.Items[0].Attributes.Add("OnClick", "javascript:ClientSelectionChanged('0');");
            rblClient.Items[1].Attributes.Add("OnClick", "javascript:ClientSelectionChanged('1');");
        }
        catch (Exception ex)
        {
            // The log entry names the page and the handler, and also records the exception.
            ErrorLog.WriteLog("frmIPOTransactionBook.aspx", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Server-side counterpart of the client script. It enables or disables the client search for
    /// the new radio choice.
    /// </summary>
    protected void rblClient_SelectionChanged(Object sender, EventArgs e)
    {
        ClientSelectionChanged();
    }
    #endregion

    #region Private Methods

    #region ACL
    /// <summary>
    /// To restrict ACL
    /// </summary>
    private void SetACLRestrictions()
    {
        //It checks That user has permission to cancel.
        bool cancelAllowed = ACLManager.IsACLAllowed((int)ACLManager.BondUserFormsACLIndex.BondBidCancelAllowed);
        // Modify rights control the link column. Cancel rights control both the checkbox column
        // and the Cancel button.
        bool modifyAllowed = ACLManager.IsACLAllowed((int)ACLManager.BondUserFormsACLIndex.BondBidModifyAllowed);

        // Stored in the page field so the export image's visibility can follow it. Only the first
        // admin load sets it.
        bIsAllowedCBExport = ACLManager.IsACLAllowed((int)ACLManager.BondUserFormsACLIndex.BondTransactionExportConfirmedBids);


        //this will set columns visibility.
        grdTransactionBook.Columns[iColIndex_ChkCancel].Visible = cancelAllowed; //column number 0 is cancel.
        // The Cancel button is hidden together with the checkbox column, so a user without cancel
        // rights cannot post a cancel.
        btnCancel.Visible = cancelAllowed;
        // Hiding the Modify column removes the links. RowDataBound still looks them up through
        // FindControl in each row.
        grdTransactionBook.Columns[iColIndex_LnkModify].Visible = modifyAllowed; // column number 1 is modify.

        //button Export Confirm
        imgExportConfirmed.Visible = bIsAllowedCBExport;
    }

    /// <summary>
    /// RowDataBound calls this twice for each manual-entry row, so the ACL lookup runs once per
    /// control.
    /// </summary>
    private bool IsWalkInAllowed()
    {
        return ACLManager.IsACLAllowed((int)ACLManager.BondUserFormsACLIndex.BondWalkInAllowed);
    }
    #endregion

    /// <summary>
    /// Binds all the bond codes to the drop down list
    /// </summary>
    private void BindBondCodes()
    {
        try
        {
            // The new response object is replaced by the result of GetBondCodes on the next call.
            GenericResponse GenericResponse = new GenericResponse();

            DataTable dtIPOCodes = null;

            GenericResponse = Bond.GetBondCodes(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString);

            // Items are bound only when the call succeeded and returned a dataset. Otherwise the
            // list stays empty, with no "ALL" item.
            if (GenericResponse.ResponseDataset != null && GenericResponse.ResponseStatus)
            {
                dtIPOCodes = GenericResponse.ResponseDataset.Tables[0];

                // The first table of the response is expected to carry a sBondCode column.
                ddlBondCode.DataSource = dtIPOCodes;
                // The same column supplies both the text and the value, so the selected value is
                // the bond code that the redirect and the filters use.
                ddlBondCode.DataTextField = "sBondCode";
                ddlBondCode.DataValueField = "sBondCode";
                ddlBondCode.DataBind();

                // The "ALL" item has an empty value. That empty code goes to GetOrderBook when no
                // bond is chosen, and btnClear_Click selects it again.
                ListItem liAllValue = new ListItem();
                liAllValue.Value = "";
                liAllValue.Text = "ALL";

                // The item is inserted after DataBind, because binding without
                // AppendDataBoundItems clears existing items. Index 0 keeps it first.
                ddlBondCode.Items.Insert(0, liAllValue);
            }
        }
        catch (Exception ex)
        {
            // The log entry uses "BindIPOCodes" as the method name.
            ErrorLog.WriteLog("frmIPOTransactionBook.aspx", "BindIPOCodes", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Binds all the bid status to the drop down list
    /// </summary>
    private void BindStatus()
    {
        //It retrives all bid statues and binds to the dropdown list.do not include cancel since bid is cancelled it is not exist.
        //So we cannot see the bid if it cancelled.
        //Also newly added statues need to be included in this.
        try
        {
            // The new response object is replaced by the result of GetOrderStatus.
            GenericResponse GenericResponse = new GenericResponse();

            DataTable dtStatusCodes = null;

            GenericResponse = IPOCommonMethods.GetOrderStatus(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString);

            // When the status call fails, the list stays empty. The "All" item is not added
            // either.
            if (GenericResponse.ResponseDataset != null && GenericResponse.ResponseStatus)
            {
                dtStatusCodes = GenericResponse.ResponseDataset.Tables[0];

                ListItem liAllValue = new ListItem();
                // The value "-1" stands for no status filter. ddlStatus_SelectedIndexChanged and
                // btnClear_Click both test for or select this value.
                liAllValue.Value = "-1";
                liAllValue.Text = "All";

                // "All" is inserted before the loop appends rows, so it stays at index 0.
                ddlStatus.Items.Insert(0, liAllValue);

                foreach (DataRow DataRow in dtStatusCodes.Rows)
                {
                    // Only the P, CF, C and REJ codes become filter choices, and every other
                    // returned code is skipped. RowDataBound can still display those other codes,
                    // such as PM or CR, when they come back in the book.
                    switch (DataRow["sBidStatusCode"].ToString())
                    {
                        case "P":
                        case "CF":
                        case "C":
                        case "REJ":
                            // A new ListItem is created for every matching row, so each list entry
                            // is a separate object even though the variable is reused.
                            liAllValue = new ListItem();
                            liAllValue.Value = DataRow["sBidStatusCode"].ToString();
                            liAllValue.Text = DataRow["sBidStatus"].ToString();

                            ddlStatus.Items.Add(liAllValue);
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmIPOTransactionBook.aspx", "BindStatus", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
    #endregion

    #region GridViewEvents
    /// <summary>
    /// Row data bound events fired for each row
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Event parameters</param>
    protected void grdTransactionBook_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        //Hides ApplicationNo and Bid status This columns are for internal use.Cannot show this to the end user.
        try
        {
            // Header, footer and data rows get the internal columns hidden by style. Pager and
            // empty-data rows have a different cell layout, so they are skipped. Styled cells keep
            // their text, which is read back later.
            if ((e.Row.RowType != DataControlRowType.Pager) && (e.Row.RowType != DataControlRowType.EmptyDataRow))
            {
                e.Row.Cells[iColIndex_ApplicationNo].Style.Add("display", "none");
                e.Row.Cells[iColIndex_EndDate].Style.Add("display", "none");
                e.Row.Cells[iColIndex_StartDate].Style.Add("display", "none");
                e.Row.Cells[iColIndex_BidExportFlag].Style.Add("display", "none");
                e.Row.Cells[iColIndex_BidConfirmFlag].Style.Add("display", "none");
                e.Row.Cells[iColIndex_External].Style.Add("display", "none");
                e.Row.Cells[iColIndex_IsManualUser].Style.Add("display", "none");
            }

            // The remaining formatting needs the bound data item and the row's controls, which
            // only data rows have.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                double dPrice;
                // DataItem is set only while data binding is running. It supplies EndDate below
                // without reading the hidden cell.
                DataRowView DataRowView = (DataRowView)e.Row.DataItem;
                // The link shows the application number taken from the hidden plain cell, which is
                // why that cell is bound before the link column.
                LinkButton lnkView = (LinkButton)e.Row.Cells[iColIndex_LnkApplicationNo].FindControl("lnkView");
                lnkView.Text = e.Row.Cells[iColIndex_ApplicationNo].Text;

                //Validation for View button based on ACL
                if (GenericConfigManager.IsAdminUser)
                {
                    // The view ACL is checked for every admin row, so the result is the same for
                    // all rows of one request.
                    bIsAllowedView = ACLManager.IsACLAllowed((int)ACLManager.BondUserFormsACLIndex.BondViewTransactionView);

                }
                else
                {
                    bIsAllowedView = true;
                }

                if (!bIsAllowedView)
                {
                    // Disabling the link stops the View redirect for that row.
                    lnkView.Enabled = false;
                }

                // Both controls come from the templates in the checkbox and Modify columns. Every
                // rule below sets their Enabled property.
                CheckBox cbCancel = (CheckBox)e.Row.Cells[iColIndex_ChkCancel].FindControl("chkCancel");
                LinkButton lnkModify = (LinkButton)e.Row.Cells[iColIndex_LnkModify].FindControl("lnkModify");


                // Walkin Allowed/Not
                bool bIsManual = Convert.ToBoolean(e.Row.Cells[iColIndex_IsManualUser].Text.ToLower());
                // Manual-entry rows allow Modify and Cancel only when the walk-in ACL allows them.
                // Every later rule only sets Enabled to false, so a later rule can override this
                // but nothing turns the controls back on. Cell text other than a boolean throws,
                // and the catch below stops formatting that row.
                if (bIsManual)
                {
                    lnkModify.Enabled = IsWalkInAllowed();
                    cbCancel.Enabled = IsWalkInAllowed();
                }

                //Format Rate
                if (e.Row.Cells[iColIndex_Price].Text.Length > 0)
                {
                    // The price is parsed with the current culture and written with two decimals.
                    // For example "1000" becomes "1000.00" and "999.5" becomes "999.50".
                    dPrice = Convert.ToDouble(e.Row.Cells[iColIndex_Price].Text);
                    e.Row.Cells[iColIndex_Price].Text = dPrice.ToString("0.00");
                } 

                //Payment type is formatted
                if (e.Row.Cells[iColIndex_Payment].Text.Trim() == ((int)ClientBankService.CLNTBANKGATEPAY).ToString())
                {
                    // The payment cell holds the numeric ClientBankService value as text. Gateway
                    // and cheque codes become labels, and any other value is shown as it is.
                    e.Row.Cells[iColIndex_Payment].Text = "Payment Gateway";
                }

                if (e.Row.Cells[iColIndex_Payment].Text.Trim() == ((int)ClientBankService.CLNTBANKCHEQUE).ToString())
                {
                    // An unmatched payment code keeps its raw numeric text.
                    e.Row.Cells[iColIndex_Payment].Text = "Cheque";
                }
                //Lock reason changed to Locked
                if (e.Row.Cells[iColIndex_ClientStatus].Text.Trim() == ((int)ClientStatus.CLIENTACTIVE).ToString())
                {
                    // Client status codes are replaced with labels here. The "Inactive" check
                    // further down compares against this label, so this mapping must run first.
                    e.Row.Cells[iColIndex_ClientStatus].Text = "Active";
                }

                // Each status test is independent. Once a code is replaced by its label, no later
                // code can match, so at most one label applies.
                if (e.Row.Cells[iColIndex_ClientStatus].Text.Trim() == ((int)ClientStatus.CLIENTSUSPEND).ToString())
                {
                    e.Row.Cells[iColIndex_ClientStatus].Text = "Suspended";
                }

                // The "Inactive" label set here is what disables Modify for rows of inactive
                // clients further down.
                if (e.Row.Cells[iColIndex_ClientStatus].Text.Trim() == ((int)ClientStatus.CLIENTINACTIVE).ToString())
                {
                    e.Row.Cells[iColIndex_ClientStatus].Text = "Inactive";
                }

                // A client status code with no match stays numeric and has no effect on the row's
                // controls.
                if (e.Row.Cells[iColIndex_ClientStatus].Text.Trim() == ((int)ClientStatus.CLIENTLOCK).ToString())
                {
                    e.Row.Cells[iColIndex_ClientStatus].Text = "Locked";
                }


                // Bid status codes are turned into labels in sequence. Because the text is
                // replaced, at most one branch matches per row. Pending and pending-modified bids
                // keep their controls enabled at this step.
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "P")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Pending";
                }
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "PM")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Pending Modified";
                }
                // Confirmed bids can be neither modified nor cancelled from the grid.
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "CF")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Confirmed";

                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }
                // Cancelled, rejected, cancellation-requested, and user-, admin- or
                // exchange-cancelled bids all lose both Modify and Cancel.
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "C")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Cancelled";
                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "REJ")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Rejected";
                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;

                }
                // A bid with a cancellation already requested cannot be modified or cancelled
                // again.
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "CR")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Cancellation Request";
                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "UC")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "User Cancelled";
                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "AC")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Admin Cancelled";
                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "EC")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Exchange Cancelled";
                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }
                // A rejected cancellation disables only Modify. The Cancel checkbox keeps whatever
                // state the earlier rules left.
                if (e.Row.Cells[iColIndex_BidStatus].Text.Trim() == "CREJ")
                {
                    e.Row.Cells[iColIndex_BidStatus].Text = "Cancellation Rejected";
                    lnkModify.Enabled = false;
                }
                // An export flag of "Y" disables both controls whatever the bid status.
                if (e.Row.Cells[iColIndex_BidExportFlag].Text.Trim() == "Y")
                {

                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }
                /* Case : IPO Transaction Book
                 * Details : If BidStatus is 'Confirm', and BidConfirmFlag is'N', and Date is overlapped, Allow:-No 'Modify' and 'Cancel' allowed 
                 *           If BidStatus is 'Confirm', and BidConfirmFlag is 'Y', Allow:-No 'Modify' and 'Cancel' allowed 
                 *           If BidStatus is 'Pending' or 'Pending Modify' and BidExportFlag is 'N', Allow:-'Modify' and 'Cancel' allowed, Not Overlapped
                 */

                if (e.Row.Cells[iColIndex_BidExportFlag].Text.Trim() == "Y" && e.Row.Cells[iColIndex_BidConfirmFlag].Text.Trim() == "N")
                {
                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }


                // Lower-cased so that "True" and "true" compare the same in the non-admin end-date
                // check.
                string sExternal = e.Row.Cells[iColIndex_External].Text.ToLower();

                // IsInactiveUser comes from the base page. Inactive non-admin users lose both
                // controls. Otherwise a row whose client status label is "Inactive" loses only
                // Modify.
                if (!GenericConfigManager.IsAdminUser && IsInactiveUser)
                {
                    lnkModify.Enabled = false;
                    cbCancel.Enabled = false;
                }
                else if (e.Row.Cells[iColIndex_ClientStatus].Text.Trim() == "Inactive")
                {
                    lnkModify.Enabled = false;
                }
                
                // The end date must be a day, a two-digit month and a year, separated by '/' or
                // '-', with nothing after the year. For example, with d, dd and yyyy standing for
                // digits, "d/MM/yyyy" gives day d and month MM, and "dd-MM-yyyy" gives day dd and
                // month MM.
                string sEndDate = Convert.ToString(DataRowView["EndDate"]);
                sEndDate = sEndDate.Replace("/", "-");
                string sdd = sEndDate.Substring(0, sEndDate.IndexOf("-"));
                string sMM = sEndDate.Substring(sEndDate.IndexOf("-") + 1, 2);
                string syyyy = sEndDate.Substring(sEndDate.LastIndexOf("-") + 1);
                // Built as year, month, day; non-admin users lose Modify and Cancel once the end
                // date is before the current time of day, while admins keep them for the whole end
                // date, because the admin check compares dates only.
                DateTime EndDate = new DateTime(Convert.ToInt32(syyyy), Convert.ToInt32(sMM), Convert.ToInt32(sdd));

                // Admins keep Modify and Cancel through the whole end date. Only a bid whose end
                // date is before today is locked for them.
                if (GenericConfigManager.IsAdminUser)
                {
                    if (EndDate.Date < DateTime.Now.Date)
                    {
                        lnkModify.Enabled = false;
                        cbCancel.Enabled = false;
                    }
                }
                else
                {
                    // For non-admins the end date means midnight, so controls lock as soon as that
                    // day starts. Bids marked external are also locked for them whatever the date.
                    if (EndDate < DateTime.Now || sExternal == "true")
                    {
                        lnkModify.Enabled = false;
                        cbCancel.Enabled = false;
                    }

                }
             
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmIPOTransactionBook.aspx", "grdTransactionBook_RowDataBound", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
    /// <summary>
    /// The RowCommand event occurs when a control fires an event, such as a Button control's Click event. Within this event, 
    /// you can determine which control fired the event by examining the DataKey object that corresponds to the CommandArgument property. 
    /// Common tasks performed in the RowCommand event include displaying a message to the user.
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Event parameters</param>
    protected void grdTransactionBook_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        try
        {
            // CommandArgument holds the row's index within the current page, set in RowCreated.
            // DataKeys uses the same page-relative numbering.
            int iRowIndex = Convert.ToInt32(e.CommandArgument);
            // DataKeyNames in the markup must include sBondCode and nApplicationNo, or reading
            // these keys fails.
            DataKey dKey = grdTransactionBook.DataKeys[iRowIndex];
            // The bond code is upper-cased before it goes into the query string.
            string sIPOCode = dKey["sBondCode"].ToString().ToUpper();
            string sApplnNo = dKey["nApplicationNo"].ToString();

            if (e.CommandName == "View")
            {
                // Both redirects open the same bid page. BidMode 3 is used for View and BidMode 2
                // for Modify. Passing false avoids the ThreadAbortException of ending the
                // response, so the rest of the page cycle still runs.
                Response.Redirect("frmBondBidTransactionNew.aspx?BondCode=" + sIPOCode + "&ApplicationNo=" + sApplnNo + "&BidMode=3", false);
            }

            // Each command name is tested separately, and only one can match a given command.
            if (e.CommandName == "Modify")
            {
                Response.Redirect("frmBondBidTransactionNew.aspx?BondCode=" + sIPOCode + "&ApplicationNo=" + sApplnNo + "&BidMode=2", false);
            }
        }
        catch (Exception ex)
        {
            // The log entry names a different page than this one.
            ErrorLog.WriteLog("frmIPOList.aspx", "grdTransactionBook_RowCommand", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// The RowCreated event sets the command arguments of the row links and adds the page size selection to the pager row.
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Event parameters</param>
    protected void grdTransactionBook_RowCreated(object sender, GridViewRowEventArgs e)
    {
        try
        {
            // RowCreated runs when rows are rebuilt from view state on postback as well as on
            // binding, so the links carry their command arguments before RowCommand fires.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton lnkView = (LinkButton)e.Row.Cells[iColIndex_LnkApplicationNo].FindControl("lnkView");
                // RowIndex counts from zero on each page. For example, the third row on any page
                // gets "2".
                lnkView.CommandArgument = Convert.ToString(e.Row.RowIndex);

                LinkButton lnkModify = (LinkButton)e.Row.Cells[iColIndex_LnkModify].FindControl("lnkModify");
                lnkModify.CommandArgument = Convert.ToString(e.Row.RowIndex);
            }

            // The pager row gets a page-size drop-down that is rebuilt on every request. Because
            // it is recreated here each time, its SelectedIndexChanged handler can fire on
            // postback.
            if (e.Row.RowType == DataControlRowType.Pager)
            {
                // The fixed ID gives the pager row a predictable client ID.
                e.Row.ID = "drPager";

                var ddlPageSize = new DropDownList();
                ddlPageSize.Items.Add("10");
                ddlPageSize.Items.Add("20");
                ddlPageSize.Items.Add("50");
                ddlPageSize.AutoPostBack = true;
                ddlPageSize.CssClass = "dropdownSize";
                // The current PageSize is preselected when it is 10, 20 or 50. Any other size
                // leaves the first item shown.
                var selectedPageSizeItem = ddlPageSize.Items.FindByText(Convert.ToString(grdTransactionBook.PageSize));
                if (selectedPageSizeItem != null)
                {
                    ddlPageSize.SelectedIndex = ddlPageSize.Items.IndexOf(selectedPageSizeItem);
                }
                // The handler is wired on each creation, because dynamic controls keep no event
                // wiring between requests.
                ddlPageSize.SelectedIndexChanged += ddlPageSize_SelectedIndexChanged;

                // The pager's first cell is expected to contain the Table that the grid renders
                // for numeric paging. The new cell is appended to that table's first row.
                var pagerControl = e.Row.Cells[0].Controls[0] as Table;
                var newPageSizeCell = new TableCell();
                // The full-width cell pushes the "Page Size:" label and list to the right of the
                // page numbers.
                newPageSizeCell.Width = new Unit("100%");
                newPageSizeCell.CssClass = "txtRt txtbd";

                newPageSizeCell.Controls.Add(new LiteralControl("Page Size:"));
                newPageSizeCell.Controls.Add(ddlPageSize);
                pagerControl.Rows[0].Cells.Add(newPageSizeCell);
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmIPOList.aspx", "grdTransactionBook_RowCreated", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    protected void grdTransactionBook_RowEditing(object sender, GridViewEditEventArgs e)
    {
        // Any edit command is cancelled, so the grid never switches a row into inline edit mode.
        // Modify works through the redirect in RowCommand instead.
        e.Cancel = true;
    }

    /// <summary>
    /// The PageIndexChanging event occurs when one of the pager buttons on the GridView control is clicked. 
    /// Here we can cancel the paging operation based on various criteria.
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Event parameters</param>
    protected void grdTransactionBook_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        try
        {
            // The grid keeps no data source between requests, so BindOrderBook rebinds the new
            // page. It reads the filter values from the controls again.
            grdTransactionBook.PageIndex = e.NewPageIndex;
            // Boind order book.
            BindOrderBook();
        }
        catch (Exception ex)
        {
            // The log entry names a different page than this one.
            ErrorLog.WriteLog("frmIPOList.aspx", "grdTransactionBook_PageIndexChanging", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Change event of page size dropdown
    /// </summary>
    /// <param name="sender">Event source</param>
    /// <param name="e">Event parameter</param>
    protected void ddlPageSize_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The sender is the page-size list created in RowCreated, so its value is always 10,
            // 20 or 50.
            grdTransactionBook.PageSize = Int32.Parse(((DropDownList)sender).SelectedValue);
            // Going back to the first page keeps the index valid. For example, 45 rows on page
            // index 4 at size 10 would have only one page at size 50.
            grdTransactionBook.PageIndex = 0;
            BindOrderBook();
        }
        catch (Exception ex)
        {
            // The log entry names a different page than this one.
            ErrorLog.WriteLog("frmUserList.aspx", "ddlPageSize_SelectedIndexChanged", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    #endregion


    #region ButtonEvents
    /// <summary>
    /// To bind transaction book.
    /// </summary>
    private void BindOrderBook()
    {
        try
        {
            string sSubBroker = string.Empty;
            string sSubBrokerCode = string.Empty;

            // Sub-broker value "2" shows the name and code boxes and passes their text as filters.
            // Any other value hides them and passes empty strings.
            if (ddlSubBroker.SelectedValue == "2")
            {
                txtSubBroker.Style.Add("display", "block");
                lblSubBroker.Style.Add("display", "block");

                txtSubBrokerCode.Style.Add("display", "block");
                lblSubBrokerCode.Style.Add("display", "block");

                sSubBroker = txtSubBroker.Text.ToUpper().Trim();
                // Apostrophes in the code are replaced before it is sent. The name is only
                // upper-cased and trimmed.
                sSubBrokerCode = IPOCommonMethods.ReplaceApostrophe(txtSubBrokerCode.Text.Trim());

            }
            else
            {
                txtSubBroker.Style.Add("display", "none");
                lblSubBroker.Style.Add("display", "none");

                txtSubBrokerCode.Style.Add("display", "none");
                lblSubBrokerCode.Style.Add("display", "none");
            }
            GenericResponse GenericResponse = new GenericResponse();

            string sStartDate = string.Empty;
            string sEndDate = string.Empty;
            bool bManualOnly = false;
            // An empty bond code means ALL, and the status "-1" means All.
            string sIPOCode = ddlBondCode.SelectedValue;
            string sStatus = ddlStatus.SelectedValue;
            // The dd-MM-yyyy text in both boxes is converted before it is passed to GetOrderBook.
            sStartDate = IPOCommonMethods.ConvertToNormalDate(this.txtStartDate.Text);
            sEndDate = IPOCommonMethods.ConvertToNormalDate(this.txtEndDate.Text);
            bool bGroupOnly = false;
            string sGroupId = string.Empty;
            string sClientId = string.Empty;

            // Admins can limit the book to manual entries and to one group or client. Non-admins
            // are always limited to their own group and user.
            if (GenericConfigManager.IsAdminUser)
            {
                if (chkManual.Checked)
                {
                    bManualOnly = true;
                }

                // Only the GROUP choice uses the client and group from the search control. The ALL
                // choice leaves both empty and turns off group filtering.
                if (rblClient.SelectedValue == Convert.ToString((int)ClientSelectionType.GROUP))
                {
                    bGroupOnly = true;
                    
                    sClientId = ClientIdSearchUC.ClientId;
                    sGroupId = ClientIdSearchUC.GroupId;
                }
            }
            else
            {
                // Non-admins always see only their own bids, whatever the radio list shows.
                bGroupOnly = true;
                sGroupId = SessionManager.GetLoggedinUser.GroupId;
                sClientId = SessionManager.GetLoggedinUser.UserId;
            }

            // The two calls differ only in the LoginUserType that is sent, ADMIN or CLIENT.
            if (GenericConfigManager.IsAdminUser)
            {
                        GenericResponse = BondsTransaction.GetOrderBook(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString,
                                                            sIPOCode,
                                                            sStatus,
                                                            sStartDate,
                                                            sEndDate,
                                                            bManualOnly,
                                                            SessionManager.GetLoggedinUser.UserId,
                                                            SessionManager.GetLoggedinUser.GroupId,
                                                            (int)LoginUserType.ADMIN,
                                                            Convert.ToInt32(
                                                            ddlSubBroker.SelectedValue),
                                                            sSubBroker,
                                                            sSubBrokerCode,
                                                            txtApplnNo.Text.Trim(),
                                                            sClientId,
                                                            sGroupId,
                                                            bGroupOnly);
            }
            else
            {
                GenericResponse = BondsTransaction.GetOrderBook(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString,
                                        sIPOCode,
                                        sStatus,
                                        sStartDate,
                                        sEndDate,
                                        bManualOnly,
                                        SessionManager.GetLoggedinUser.UserId,
                                        SessionManager.GetLoggedinUser.GroupId,
                                        (int)LoginUserType.CLIENT,
                                                            Convert.ToInt32(
                                        ddlSubBroker.SelectedValue),
                                        sSubBroker,
                                        sSubBrokerCode,
                                        txtApplnNo.Text.Trim(),
                                        sClientId,
                                        sGroupId,
                                        bGroupOnly);

            }
            
            // When the call fails, the grid is not rebound and keeps its previous rows.
            if (GenericResponse.ResponseDataset != null && GenericResponse.ResponseStatus)
            {
                // The Cancel button and the export area follow whether any rows came back.
                if (GenericResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    btnCancel.Enabled = true;
                    divExport.Style.Add("display", "block");
                }
                else
                {
                    divExport.Style.Add("display", "none");
                    btnCancel.Enabled = false;
                }
                    
                // The new rows become the data source only when the custom validator has passed.
                // IsValid is true by default when no validation has run, as on the first load.
                if (cvIPOTransaction.IsValid)
                {
                    divExport.Style.Add("display", "block");
                    grdTransactionBook.DataSource = GenericResponse.ResponseDataset.Tables[0];
                }
                else
                    divExport.Style.Add("display", "none");
                // Binding fires RowCreated and RowDataBound for every row of the current page.
                grdTransactionBook.DataBind();
            }

        }
        catch (Exception ex)
        {
            // The log entry names a different page than this one.
            ErrorLog.WriteLog("frmIPOList.aspx", "BindOrderBook", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Subit button to submit data
    /// </summary>
    /// <param name="sender">Event source</param>
    /// <param name="e">Event parameters</param>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // Rebinds with the current filters and keeps the current PageIndex.
        BindOrderBook();
    }

    /// <summary>
    /// Cancels Order.
    /// </summary>
    /// <param name="sender">Event source</param>
    /// <param name="e">Event parameters</param>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            string sCancelBondXML = string.Empty;
            
            //Bond Cancellation
            sCancelBondXML = CreateCancelBondXML();

            // The XML is built before the grid is rebound, because rebinding replaces the rows and
            // clears their checkbox states. The response of the cancel call is not checked here.
            BondsTransaction.CancelTransaction(GenericConfigManager.IsAdminUser,
                                                sCancelBondXML,
                                                SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString,
                                                SessionManager.GetLoggedinUser.UserId,
                                                SessionManager.GetLoggedinUser.GroupId);
            // Rebinding shows the bids' new status after the cancel request.
            BindOrderBook();

        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmIPOList.aspx", "btnCancel_Click", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// To validate data
    /// </summary>
    /// <param name="source">Event source</param>
    /// <param name="args">Event parameters</param>
    protected void cvIPOTransaction_ServerValidate(object source, ServerValidateEventArgs args)
    {
        try
        {
            
            // Error messages are joined as HTML list items and shown together.
            string sErrorMessage = string.Empty;
            string sStartDate;
            string sEndDate;
            string CurrentDate = string.Empty;

            sStartDate = IPOCommonMethods.ConvertToNormalDate(txtStartDate.Text);
            sEndDate = IPOCommonMethods.ConvertToNormalDate(txtEndDate.Text);
            // Today is formatted as dd-MMM-yyyy so that Convert.ToDateTime can parse it back for
            // the comparisons below.
            CurrentDate = (DateTime.Now.ToString("dd-MMM-yyyy"));

            //To Validate Client ID Entered or Not
            if (GenericConfigManager.IsAdminUser && rblClient.SelectedValue == Convert.ToString((int)ClientSelectionType.GROUP))
            {
                // Choosing GROUP needs a client ID, and that ID must pass ValidateClientId against
                // the selected group.
                if (ClientIdSearchUC.ClientId == String.Empty)
                {
                    sErrorMessage += "<br/><li>Please enter ClientId";
                }
                else if (!ClientIdSearchUC.ValidateClientId(ClientIdSearchUC.ClientId, ClientIdSearchUC.GroupId))
                {
                    // The message text for code WA287 comes from MsgManager.
                    sErrorMessage += "<br/><li>" + MsgManager.GetMsgCodeValue("WA287");
                }
            }
            // When the From date is after the To date, the check of From against today is skipped,
            // but the check of To against today still runs. For example, a From date of tomorrow
            // with a To date of today gives only the first message.
            if (Convert.ToDateTime(sStartDate) > Convert.ToDateTime(sEndDate))
            {
                sErrorMessage += "<br/><li>From date cannot be greater than To date";
            }
            else if (Convert.ToDateTime(sStartDate) > Convert.ToDateTime(CurrentDate))
            {
                sErrorMessage += "<br/><li>From date should be less than or equal To current date";
            }

            // The To date may be today but not later.
            if (Convert.ToDateTime(sEndDate) > Convert.ToDateTime(CurrentDate))
            {
                sErrorMessage += "<br/><li>To date should be less than or equal To current date";
            }
           
            // Failing sets IsValid to false, which stops BindOrderBook from using the new rows,
            // and shows all messages at once.
            if (sErrorMessage.Length > 0)
            {
                args.IsValid = false;
                ShowCustomizedErrorMessage(sErrorMessage, this.Page, this.GetType());
                return;
            }
            else
            {
                args.IsValid = true;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmIPOList.aspx", "cvIPOTransaction_ServerValidate", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            // A From or To date that is not dd-mm-yyyy fails the validation.
            args.IsValid = false;
            ShowCustomizedErrorMessage("<br/><li>Please enter From and To dates as dd-mm-yyyy", this.Page, this.GetType());
        }
    }
    #endregion

    /// <summary>
    /// Excel export
    /// </summary>
    /// <param name="sender">Event source</param>
    /// <param name="e">Event parameters</param>
    protected void imgExcel_Click(object sender, ImageClickEventArgs e)
    {
        try
        {
            // Action and internal columns are hidden so that only visible data columns reach the
            // export. Response.End ends the request, so these changes are never saved to view
            // state.
            grdTransactionBook.Columns[iColIndex_ChkCancel].Visible = false;
            grdTransactionBook.Columns[iColIndex_LnkModify].Visible = false;
            grdTransactionBook.Columns[iColIndex_LnkApplicationNo].Visible = false;
            grdTransactionBook.Columns[iColIndex_EndDate].Visible = false;
            grdTransactionBook.Columns[iColIndex_StartDate].Visible = false;
            grdTransactionBook.Columns[iColIndex_BidExportFlag].Visible = false;
            grdTransactionBook.Columns[iColIndex_BidConfirmFlag].Visible = false;
            grdTransactionBook.Columns[iColIndex_External].Visible = false;

            // Paging false to take all the rows.
            grdTransactionBook.AllowPaging = false;

            // Rebinding after paging is turned off renders every matching row, not only the
            // current page.
            BindOrderBook();
            // The file name carries the day, the month abbreviation and the year.
            string sFileName = "TransactionBook_" + DateTime.Now.ToString("ddMMMyyyy") + ".xls";
            // mso-number-format:\@ makes Excel treat cells with the txtLf class as text, which
            // keeps values such as leading zeros unchanged.
            string style = @"<style> .txtLf { mso-number-format:\@; } </style>";

            // The page output is replaced by the rendered grid, so the browser receives only the
            // style block and the table.
            Response.ClearContent();
            Response.AddHeader("content-disposition", "attachment; filename=" + sFileName);
            Response.ContentType = "application/excel";
            System.IO.StringWriter sw = new System.IO.StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            // Rendering the grid on its own depends on the VerifyRenderingInServerForm override
            // below.
            grdTransactionBook.RenderControl(htw);

            Response.Write(style);
            Response.Write(sw.ToString());

            // Paging is turned back on before the response ends.
            grdTransactionBook.AllowPaging = true;

            Response.End();
        }
        catch (Exception ex)
        {
            // The log entry also records the exception.
            ErrorLog.WriteLog("frmIPOTransactionBook.aspx", "imgExcel_Click", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Allows the grid to be rendered for the export outside the server form
    /// </summary>
    /// <param name="control">Event source</param>
    public override void VerifyRenderingInServerForm(Control control)
    {
        return;
    }

    /// <summary>
    /// Creating XML structure for Cancelling Bond Orders
    /// </summary>
    /// <returns>XML Structure</returns>
    private string CreateCancelBondXML()
    {
        /*
            < CancelBondDetails>
                <Cancel>
                    <nApplicationNo></nApplicationNo>
                    <sBondCode></sBondCode>
                    <dtStartDate></dtStartDate>
                    <dtEndDate></dtEndDate>
                </Cancel>
            </CancelBondDetails>
       */
        string sCancelXML = string.Empty;

        try
        {
            // The column names become the element names inside each Cancel element.
            DataTable dtBondCancel = new DataTable();
            dtBondCancel.Columns.Add("nApplicationNo");
            dtBondCancel.Columns.Add("sBondCode");
            dtBondCancel.Columns.Add("dtStartDate");
            dtBondCancel.Columns.Add("dtEndDate");

            // Only rows of the current grid page are read, so checked boxes on other pages are not
            // included.
            foreach (GridViewRow Row in grdTransactionBook.Rows)
            {
                CheckBox chk = (CheckBox)Row.Cells[iColIndex_ChkCancel].FindControl("chkCancel");

                // Disabled checkboxes post no checked state, so rows locked by RowDataBound are
                // not included.
                if (chk.Checked)
                {
                    DataRow dr = dtBondCancel.NewRow();
                    // The values come from the style-hidden cells, which still hold their bound
                    // text.
                    dr["nApplicationNo"] = Row.Cells[iColIndex_ApplicationNo].Text;
                    dr["sBondCode"] = Row.Cells[iColIndex_IPOCode].Text;
                    dr["dtStartDate"] = Row.Cells[iColIndex_StartDate].Text;
                    dr["dtEndDate"] = Row.Cells[iColIndex_EndDate].Text;
                    dtBondCancel.Rows.Add(dr);
                }
            }

            // For example, two checked rows give two Cancel elements. With no checked row the
            // result is an empty CancelBondDetails element.
            sCancelXML = CreateElementXML("Cancel", dtBondCancel);
            sCancelXML = "<CancelBondDetails>" + sCancelXML + "</CancelBondDetails>";
        }
        catch (Exception ex)
        {
            // The log entry uses "CreateExchangeXML" as the method name.
            ErrorLog.WriteLog("frmIPOTransactionBook.aspx", "CreateExchangeXML", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }

        // An exception while building returns an empty string.
        return sCancelXML;
    }
    /// <summary>
    /// Binds XMLNodes 
    /// </summary>
    /// <param name="strRootNodeName">RootNodeName</param>
    /// <param name="dtRowColumnPair">Column Row pair</param>
    /// <returns>XML</returns>
    private string CreateElementXML(String strRootNodeName, DataTable dtRowColumnPair)
    {
        // Each row's XML is appended to this string in row order.
        String strXML = "";

        try
        {
            XmlDocument xmlDoc = null;
            XmlNode xmlRootNode = null;
            XmlNode xmlInnerNode = null;

            for (int iRow = 0; iRow < dtRowColumnPair.Rows.Count; iRow++)
            {
                // A new document is used for each row, so its InnerXml holds exactly that row's
                // element.
                xmlDoc = new XmlDocument();
                xmlRootNode = xmlDoc.CreateNode(XmlNodeType.Element, strRootNodeName, string.Empty);

                for (int iCol = 0; iCol < dtRowColumnPair.Columns.Count; iCol++)
                {
                    // For example, a row with application number 101 and bond code ABC gives
                    // <Cancel><nApplicationNo>101</nApplicationNo><sBondCode>ABC</sBondCode>…</Cancel>.
                    // InnerText escapes characters such as & and <.
                    xmlInnerNode = xmlDoc.CreateElement(dtRowColumnPair.Columns[iCol].ColumnName);
                    xmlInnerNode.InnerText = dtRowColumnPair.Rows[iRow][iCol].ToString();
                    xmlRootNode.AppendChild(xmlInnerNode);
                }
                xmlDoc.AppendChild(xmlRootNode);
                // An empty table returns an empty string. When an exception is thrown partway, the
                // rows built so far are returned.
                strXML += xmlDoc.InnerXml;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmIPOTransactionBook.aspx", "CreateElementXML", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
        return strXML;
    }
    protected void ddlSubBroker_SelectedIndexChange(object sender, EventArgs e)
    {
        // The fields are shown and hidden by style, as the other handlers do, since they start
        // hidden by style.
        string sDisplay = this.ddlSubBroker.SelectedValue == "2" ? "block" : "none";
        // Uses the same "2" rule as BindOrderBook, so the boxes look the same before and after the
        // next bind.
        this.lblSubBroker.Style.Add("display", sDisplay);
        this.txtSubBroker.Style.Add("display", sDisplay);
        this.lblSubBrokerCode.Style.Add("display", sDisplay);
        this.txtSubBrokerCode.Style.Add("display", sDisplay);
    }
    protected void btnClear_Click(object sender, EventArgs e)
    {
        try
        {
            // The empty value selects the "ALL" item inserted by BindBondCodes, and "-1" selects
            // the "All" status.
            ddlBondCode.SelectedValue = string.Empty;
            ddlStatus.SelectedValue = "-1";

            //Bond IPO start,closed Issue start within Default DayRange
            TimeSpan days = TimeSpan.FromDays(Convert.ToDouble(IPOConfigManager.BOND_ORDERBOOK_DEFAULT_DAY_RANGE));
            // The date range is reset the same way as on the first load.
            DateTime startCalendar = DateTime.Today.Subtract(days);

            txtStartDate.Text = startCalendar.ToString("dd-MM-yyyy");
            txtEndDate.Text = DateTime.Now.ToString("dd-MM-yyyy");
            chkManual.Checked = false;

            // Sub-broker value "1" must exist in the markup list. It hides the name and code
            // filters.
            ddlSubBroker.SelectedValue = "1";
            txtApplnNo.Text = string.Empty;
            txtSubBroker.Text = string.Empty;
            txtSubBrokerCode.Text = string.Empty;

            lblSubBroker.Style.Add("display", "none");
            lblSubBrokerCode.Style.Add("display", "none");
            txtSubBroker.Style.Add("display", "none");
            txtSubBrokerCode.Style.Add("display", "none");
            
            // Client selection goes back to ALL and the search fields are cleared before the grid
            // is rebound.
            rblClient.SelectedValue = Convert.ToString((int) ClientSelectionType.ALL);
            chkManual.Checked = false;
            ClientIdSearchUC.ClearFields();

            // The rebind uses the cleared filters.
            BindOrderBook();
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmIPOTransactionBook.aspx", "btnClear_Click", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
    
    /// <summary>
    /// Client selection Changed
    /// </summary>
    private void ClientSelectionChanged()
    {
        // The ALL choice disables the client search, and any other choice enables it.
        if(rblClient.SelectedValue == Convert.ToString((int)ClientSelectionType.ALL))
        {
            EnableClientId(false);
        }
        else
        {
            EnableClientId(true);   
        }
    }
    private void EnableClientId(Boolean bValue)
    {
        // Only admins have the client search set up in Page_Load, so other users' controls are
        // left alone.
        if (GenericConfigManager.IsAdminUser)
        {
            ClientIdSearchUC.Enabled = bValue;            
        }  
    }

    /// <summary>
    /// Export Confirmed 
    /// Bond Confirmed Orders is exported to a csv file.
    /// Show that to the user and store that in a path
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void imgExportConfirmed_Click(object sender, ImageClickEventArgs e)
    {
        try
        {
            //Get the filtered data
            string sSubBroker = string.Empty;
            string sSubBrokerCode = string.Empty;

            // The sub-broker boxes are shown or hidden with the same "2" rule as in BindOrderBook.
            if (ddlSubBroker.SelectedValue == "2")
            {
                txtSubBroker.Style.Add("display", "block");
                lblSubBroker.Style.Add("display", "block");

                txtSubBrokerCode.Style.Add("display", "block");
                lblSubBrokerCode.Style.Add("display", "block");

                sSubBroker = txtSubBroker.Text.ToUpper().Trim();
                sSubBrokerCode = IPOCommonMethods.ReplaceApostrophe(txtSubBrokerCode.Text.Trim());

            }
            else
            {
                txtSubBroker.Style.Add("display", "none");
                lblSubBroker.Style.Add("display", "none");

                txtSubBrokerCode.Style.Add("display", "none");
                lblSubBrokerCode.Style.Add("display", "none");
            }

            GenericResponse GenericResponse = new GenericResponse();

            string sStartDate = string.Empty;
            string sEndDate = string.Empty;
            // Both flags are false when passed to GetConfirmedOrders.
            bool bManualOnly = false;
            bool bExported = false;
            // The bond filter uses the same empty value for ALL as BindOrderBook.
            string sIPOCode = ddlBondCode.SelectedValue;
            /*Export all records in confirm status*/

            sStartDate = IPOCommonMethods.ConvertToNormalDate(this.txtStartDate.Text);
            sEndDate = IPOCommonMethods.ConvertToNormalDate(this.txtEndDate.Text);
            bool bGroupOnly = false;
            string sGroupId = string.Empty;
            string sClientId = string.Empty;

            // Group and client limits follow the same rules as BindOrderBook.
            if (GenericConfigManager.IsAdminUser)
            {
                if (rblClient.SelectedValue == Convert.ToString((int)ClientSelectionType.GROUP))
                {
                    bGroupOnly = true;

                    sClientId = ClientIdSearchUC.ClientId;
                    sGroupId = ClientIdSearchUC.GroupId;
                }
            }
            else
            {
                bGroupOnly = true;
                sGroupId = SessionManager.GetLoggedinUser.GroupId;
                sClientId = SessionManager.GetLoggedinUser.UserId;
            }

            // bManualOnly is always false at this point, so the admin test alone decides whether
            // the query runs. For non-admins the fresh response created above is checked instead.
            if (!bManualOnly)
            {
                
               if (GenericConfigManager.IsAdminUser)
                {
                    GenericResponse = BondsTransaction.GetConfirmedOrders(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString,
                                                            sIPOCode,
                                                            sStartDate,
                                                            sEndDate,
                                                            bManualOnly,
                                                            SessionManager.GetLoggedinUser.UserId,
                                                            SessionManager.GetLoggedinUser.GroupId,
                                                            bExported,
                                                            txtApplnNo.Text.Trim(),
                                                            sClientId,
                                                            sGroupId,
                                                            bGroupOnly);
                }
            }

            // The first result table holds the CSV rows. The second table's first cell holds the
            // application numbers.
            if (GenericResponse.ResponseDataset != null && GenericResponse.ResponseStatus)
            {
                if (GenericResponse.ResponseDataset.Tables[0].Rows.Count > 0)
                {
                    // No file is written and an error message is shown when there are no confirmed
                    // rows.
                    // The application numbers are the first cell of the second result table.
                    DownloadCSVFile(GenericResponse.ResponseDataset.Tables[0], Convert.ToString(GenericResponse.ResponseDataset.Tables[1].Rows[0][0]));
                }
                else
                {
                    // The message is shown through the same helper the validator uses.
                    ShowCustomizedErrorMessage("No Records Found to export", this.Page, this.GetType());
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmBondTransactionBook.aspx", "imgExportConfirmed_Click", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Create the CSV file and Respond back with the saved file
    /// Also store the file in the server for reference.
    /// </summary>
    /// <param name="dtCSVData"></param>
    /// <param name="sApplnNos">Comma-separated application numbers, flagged exported once the file is written</param>
    private void DownloadCSVFile(DataTable dtCSVData, string sApplnNos)
    {
        try
        {
            // Create the directory if not existing

            string sFilePath = string.Empty;

            // The relative path is mapped from the current page's folder, and the mapped folder is
            // created when it does not exist. CreateDirectory also creates any missing parent
            // folders.
            sFilePath = "..\\Files\\IPO\\Bond\\Export\\Transaction";
            sFilePath = Server.MapPath(sFilePath);

            if (!Directory.Exists(sFilePath))
            {
                Directory.CreateDirectory(sFilePath);
            }

            //Create the file
            string sFileName = "BondConfirmedBidsCSV_" + DateTime.Now.Day.ToString("00") + DateTime.Now.Month.ToString("00")
                                    + "_" + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00") + ".csv";

            // The name is built from the day, month, hour and minute. For example, the 5th of
            // month 7 at 09:03 gives BondConfirmedBidsCSV_0507_0903.csv, so two exports in the
            // same minute share one file name.
            string sCreateFileName = sFilePath + "\\" + sFileName;

            GenericResponse BondResponse = new GenericResponse();
            // The business object is built with the connection string and writes the CSV file to
            // the path given.
            BondsTransaction BondsTransactionBL = new BondsTransaction(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString);

            //Create the CSV file with the datas            
            BondResponse = BondsTransactionBL.ExportConfirmedBidsCSVFile(dtCSVData, sCreateFileName);

            // Orders are flagged and the file is sent only when writing the file succeeded.
            // Otherwise the user gets nothing back.
            if (BondResponse.ResponseStatus)
            {
                // The listed orders are flagged before the file is streamed back to the browser.
                BondsTransaction.UpdateConfirmedOrdersStatus(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString, sApplnNos);

                //Call save as to get the file
                Response.ClearContent();
                // The browser gets the file under its own name as an attachment. A copy stays in
                // the export folder on the server.
                Response.AddHeader("content-disposition", "attachment; filename=" + sFileName);
                Response.ContentType = "application/excel";

                //Reading from the file
                StreamReader sr = new StreamReader(sCreateFileName);
                // The whole file is read back as text and written into the response.
                Response.Write(sr.ReadToEnd());
                sr.Close();

                Response.Flush();
                // Ending the response stops any further page output after the file.
                Response.End();
            }
            //Respond back with the file
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmBondTransactionBook.aspx", "DownloadCSVFile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
    {
        //Disable ExportConfirmed if not Confirm.
        try
        {
            // The export right is read again here, since the field is set on the first load only.
            bIsAllowedCBExport = GenericConfigManager.IsAdminUser && ACLManager.IsACLAllowed((int)ACLManager.BondUserFormsACLIndex.BondTransactionExportConfirmedBids);
            // Only admins with the export right are affected. Pending, cancelled and rejected
            // filters hide the export image, while Confirmed and All show it.
            if (bIsAllowedCBExport)
            {
                if (ddlStatus.SelectedValue == "P") imgExportConfirmed.Visible = false;
                else if (ddlStatus.SelectedValue == "C") imgExportConfirmed.Visible = false;
                else if (ddlStatus.SelectedValue == "REJ") imgExportConfirmed.Visible = false;
                else if (ddlStatus.SelectedValue == "CF") imgExportConfirmed.Visible = true;
                else if (ddlStatus.SelectedValue == "-1") imgExportConfirmed.Visible = true;
            }
        }
        catch (Exception ex)
        {
            // The log entry names a different page than this one.
            ErrorLog.WriteLog("frmBondTransactionBook.aspx", "ddlStatus_SelectedIndexChanged", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
}

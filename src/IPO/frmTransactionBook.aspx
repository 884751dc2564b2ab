<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmTransactionBook.aspx.cs" Inherits="IPO_frmTransactionBook" %>
<%@ Register Src="~/UserControls/ClientIdSearch.ascx" TagName="ClientIdSearch" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head>
    <title>Bond Transaction Book</title>
    <script type="text/javascript">
        // Client option: "1" enables the client search inputs, "0" disables them.
        function ClientSelectionChanged(v) {
            document.getElementById('<%= ClientIdSearchUC.ClientID %>_ddlGroupId').disabled = (v != '1');
            document.getElementById('<%= ClientIdSearchUC.ClientID %>_txtClientId').disabled = (v != '1');
        }
    </script>
</head>
<body>
    <form id="frmTransactionBook" runat="server">
        <h2>Bond Transaction Book</h2>
        <table>
            <tr>
                <td>Bond Code</td>
                <td><asp:DropDownList ID="ddlBondCode" runat="server" /></td>
                <td>Status</td>
                <td><asp:DropDownList ID="ddlStatus" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlStatus_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td>From (dd-MM-yyyy)</td>
                <td><asp:TextBox ID="txtStartDate" runat="server" /></td>
                <td>To (dd-MM-yyyy)</td>
                <td><asp:TextBox ID="txtEndDate" runat="server" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:CheckBox ID="chkManual" runat="server" Text="Manual only" /></td>
                <td><asp:Label ID="lblBroker" runat="server" Text="Broker" /></td>
                <td>
                    <asp:DropDownList ID="ddlSubBroker" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSubBroker_SelectedIndexChange">
                        <asp:ListItem Value="1" Text="All" />
                        <asp:ListItem Value="2" Text="Sub Broker" />
                    </asp:DropDownList>
                </td>
            </tr>
            <tr>
                <td><asp:Label ID="lblSubBroker" runat="server" Text="Broker Code" /></td>
                <td><asp:TextBox ID="txtSubBroker" runat="server" /></td>
                <td><asp:Label ID="lblSubBrokerCode" runat="server" Text="Sub Broker Code" /></td>
                <td><asp:TextBox ID="txtSubBrokerCode" runat="server" /></td>
            </tr>
            <tr>
                <td>Application No</td>
                <td><asp:TextBox ID="txtApplnNo" runat="server" /></td>
                <td>Client</td>
                <td>
                    <asp:RadioButtonList ID="rblClient" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rblClient_SelectionChanged">
                        <asp:ListItem Value="0" Text="All" Selected="True" />
                        <asp:ListItem Value="1" Text="Client" />
                    </asp:RadioButtonList>
                </td>
            </tr>
            <tr>
                <td colspan="4"><uc:ClientIdSearch ID="ClientIdSearchUC" runat="server" /></td>
            </tr>
        </table>
        <asp:CustomValidator ID="cvIPOTransaction" runat="server" OnServerValidate="cvIPOTransaction_ServerValidate" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" CausesValidation="false" OnClick="btnClear_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <div id="divExport" runat="server">
            <asp:ImageButton ID="imgExcel" runat="server" AlternateText="Export to Excel" OnClick="imgExcel_Click" />
            <asp:Image ID="imgPrint" runat="server" AlternateText="Print" onclick="window.print();" />
            <asp:ImageButton ID="imgExportConfirmed" runat="server" AlternateText="Export Confirmed" OnClick="imgExportConfirmed_Click" />
        </div>
        <asp:GridView ID="grdTransactionBook" runat="server" AutoGenerateColumns="false" DataKeyNames="nApplicationNo,sBondCode"
            AllowPaging="true" PageSize="10" EmptyDataText="No Records Found"
            OnRowDataBound="grdTransactionBook_RowDataBound" OnRowCommand="grdTransactionBook_RowCommand"
            OnRowCreated="grdTransactionBook_RowCreated" OnRowEditing="grdTransactionBook_RowEditing"
            OnPageIndexChanging="grdTransactionBook_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="Cancel"><ItemTemplate><asp:CheckBox ID="chkCancel" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Modify"><ItemTemplate><asp:LinkButton ID="lnkModify" runat="server" CommandName="Modify" Text="Modify" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="nApplicationNo" HeaderText="Application No" />
                <asp:TemplateField HeaderText="Application No"><ItemTemplate><asp:LinkButton ID="lnkView" runat="server" CommandName="View" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="sBondCode" HeaderText="Bond Code" />
                <asp:BoundField DataField="nQty" HeaderText="Qty" />
                <asp:BoundField DataField="nPrice" HeaderText="Price" />
                <asp:BoundField DataField="nPaymentMode" HeaderText="Payment Mode" />
                <asp:BoundField DataField="sChequeNo" HeaderText="Cheque No" />
                <asp:BoundField DataField="sBidStatusCode" HeaderText="Bid Status" />
                <asp:BoundField DataField="sClientId" HeaderText="Client Id" />
                <asp:BoundField DataField="sClientName" HeaderText="Client Name" />
                <asp:BoundField DataField="nClientStatus" HeaderText="Client Status" />
                <asp:BoundField DataField="dtBidDate" HeaderText="Bid Date" />
                <asp:BoundField DataField="sGroupId" HeaderText="Group Id" />
                <asp:BoundField DataField="sBrokerCode" HeaderText="Broker Code" />
                <asp:BoundField DataField="sSubBrokerCode" HeaderText="Sub Broker Code" />
                <asp:BoundField DataField="sEnteredBy" HeaderText="Entered By" />
                <asp:BoundField DataField="sDPId" HeaderText="DP Id" />
                <asp:BoundField DataField="sBeneficiaryId" HeaderText="Beneficiary Id" />
                <asp:BoundField DataField="sExportFlag" HeaderText="Exported" />
                <asp:BoundField DataField="sConfirmFlag" HeaderText="Confirmed" />
                <asp:BoundField DataField="dtEndDate" HeaderText="Issue End Date" />
                <asp:BoundField DataField="dtStartDate" HeaderText="Issue Start Date" />
                <asp:BoundField DataField="bExternal" HeaderText="External" />
                <asp:BoundField DataField="sConfirmationNo" HeaderText="Confirmation No" />
                <asp:BoundField DataField="sRejectionRemarks" HeaderText="Rejection Remarks" />
                <asp:BoundField DataField="bManual" HeaderText="Walk-in" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>

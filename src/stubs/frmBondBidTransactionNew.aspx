<%-- Stand-in for the bid screen that View and Modify open: it shows the bid and the mode, nothing more. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="FT" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        lblMode.Text = Request.QueryString["BidMode"] == "2" ? "Modify" : Request.QueryString["BidMode"] == "3" ? "View" : "";
        grdBid.DataSource = DataAccess.GetDataSet(new UserInfo().IPOWEBConString,
            "SELECT * FROM tblBondBid WHERE nApplicationNo = @p0 AND sBondCode = @p1",
            Request.QueryString["ApplicationNo"] ?? "", Request.QueryString["BondCode"] ?? "").Tables[0];
        grdBid.DataBind();
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Bond Bid</title></head>
<body>
    <form id="frmBid" runat="server">
        Mode: <asp:Label ID="lblMode" runat="server" />
        <asp:GridView ID="grdBid" runat="server" EmptyDataText="No such bid" />
    </form>
</body>
</html>

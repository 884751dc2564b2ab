<%-- Stand-in for the back office's sign-in: a known user id is signed in without a password. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="FT" %>
<script runat="server">
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        DataTable dtUser = DataAccess.GetDataSet(new UserInfo().IPOWEBConString,
            "SELECT sUserId, sGroupId, nUserType, nStatus, sACL FROM tblUser WHERE sUserId = @p0", txtUserId.Text.Trim()).Tables[0];
        if (dtUser.Rows.Count == 0)
        {
            lblMessage.Text = "Unknown user id";
            return;
        }
        LoggedinUser user = new LoggedinUser();
        user.UserId = Convert.ToString(dtUser.Rows[0]["sUserId"]);
        user.GroupId = Convert.ToString(dtUser.Rows[0]["sGroupId"]);
        user.UserType = (LoginUserType)Convert.ToInt32(dtUser.Rows[0]["nUserType"]);
        user.Status = (ClientStatus)Convert.ToInt32(dtUser.Rows[0]["nStatus"]);
        user.ACL = Convert.ToString(dtUser.Rows[0]["sACL"]);
        Session[SessionManager.SessionKey] = user;
        Response.Redirect("~/IPO/frmTransactionBook.aspx", false);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
    <form id="frmLogin" runat="server">
        User Id <asp:TextBox ID="txtUserId" runat="server" />
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>

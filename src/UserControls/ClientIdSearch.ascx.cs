using System;
using System.Data;
using System.Web.UI;

using FT;
using FT.GenericBL;

/// <summary>
/// Client search: a group and a client id of that group
/// </summary>
public partial class UserControls_ClientIdSearch : UserControl
{
    public string ClientId
    {
        get { return txtClientId.Text.Trim(); }
    }

    public string GroupId
    {
        get { return ddlGroupId.SelectedValue; }
    }

    public bool Enabled
    {
        set
        {
            ddlGroupId.Enabled = value;
            txtClientId.Enabled = value;
        }
    }

    /// <summary>
    /// Binds the groups of the clients
    /// </summary>
    public void BindGroupId()
    {
        try
        {
            ddlGroupId.DataSource = DataAccess.GetDataSet(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString,
                "SELECT DISTINCT sGroupId FROM tblUser WHERE nUserType = @p0 ORDER BY sGroupId", (int)LoginUserType.CLIENT).Tables[0];
            ddlGroupId.DataTextField = "sGroupId";
            ddlGroupId.DataValueField = "sGroupId";
            ddlGroupId.DataBind();
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("ClientIdSearch.ascx", "BindGroupId", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    public void ClearFields()
    {
        txtClientId.Text = string.Empty;
        ddlGroupId.ClearSelection();
    }

    /// <summary>
    /// True when the client id is a client of the group
    /// </summary>
    public bool ValidateClientId(string sClientId, string sGroupId)
    {
        DataSet ds = DataAccess.GetDataSet(SessionManager.GetLoggedinUser.UserInfo.IPOWEBConString,
            "SELECT sUserId FROM tblUser WHERE sUserId = @p0 AND sGroupId = @p1 AND nUserType = @p2",
            sClientId, sGroupId, (int)LoginUserType.CLIENT);
        return ds.Tables[0].Rows.Count > 0;
    }
}

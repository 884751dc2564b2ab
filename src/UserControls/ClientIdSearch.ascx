<%@ Control Language="C#" AutoEventWireup="true" CodeFile="ClientIdSearch.ascx.cs" Inherits="UserControls_ClientIdSearch" %>
Group Id <asp:DropDownList ID="ddlGroupId" runat="server" />
Client Id <asp:TextBox ID="txtClientId" runat="server" />

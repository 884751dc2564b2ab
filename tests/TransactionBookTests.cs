using System;
using System.Linq;
using Xunit;

public class TransactionBookTests
{
    private static readonly string Today = DateTime.Today.ToString("dd-MM-yyyy");

    [Fact]
    public void AdminOpensTheBookWithItsDefaultsAndRights()
    {
        long log = Site.LogLength();
        Site site = Site.SignIn("admin");

        Assert.Equal(new[] { "", "BOND-A", "BOND-B", "BOND-C", "BOND-D" },
            System.Text.RegularExpressions.Regex.Matches(site.Html.Split("ddlStatus")[0], "<option[^>]*value=\"([^\"]*)\"").Select(m => m.Groups[1].Value));
        Assert.Matches("<option selected=\"selected\" value=\"-1\">All</option>\\s*<option value=\"P\">Pending</option>\\s*<option value=\"CF\">Confirmed</option>\\s*"
            + "<option value=\"C\">Cancelled</option>\\s*<option value=\"REJ\">Rejected</option>\\s*</select>", site.Html);
        Assert.Equal(DateTime.Today.AddDays(-30).ToString("dd-MM-yyyy"), site.TextValue("txtStartDate"));
        Assert.Equal(Today, site.TextValue("txtEndDate"));
        // Ten a page, in application order; BOND-D's issue started before the range.
        Assert.Equal(Enumerable.Range(1001, 10).Select(n => n.ToString()), site.ApplicationNos());
        Assert.Matches("<td>101.50</td><td>Payment Gateway</td><td>&nbsp;</td><td>Pending</td>", site.Row("1001"));
        Assert.Contains("<td>Cheque</td><td>CHQ1002</td>", site.Row("1002"));
        Assert.Contains("id=\"btnCancel\"", site.Html);
        Assert.Contains("id=\"imgExportConfirmed\"", site.Html);
        Assert.True(Site.ModifyEnabled(site.Row("1001")) && Site.CancelEnabled(site.Row("1001")));
        Assert.Matches("<select name=\"ClientIdSearchUC\\$ddlGroupId\" disabled=\"disabled\"[^>]*>\\s*<option selected=\"selected\" value=\"G1\">G1</option>\\s*<option value=\"G2\">", site.Html);
        Assert.Matches("name=\"ClientIdSearchUC\\$txtClientId\" disabled=\"disabled\"", site.Html);
        Assert.Equal("", Site.LogSince(log));
    }

    [Fact]
    public void ClientSeesOnlyHisOwnBidsWithoutSubBrokerOrExport()
    {
        Site site = Site.SignIn("C001");

        Assert.Equal(new[] { "1001", "1004", "1007", "1010", "1012" }, site.ApplicationNos());
        Assert.Contains("id=\"lblBroker\" style=\"display:none;\"", site.Html);
        Assert.Matches("name=\"ddlSubBroker\"[^>]*style=\"display:none;\"", site.Html);
        Assert.Matches("id=\"imgExportConfirmed\"[^>]*style=\"display:none;\"", site.Html);
    }

    [Fact]
    public void OpeningWithABondCodePreselectsItOnlyWhenListed()
    {
        Site site = Site.SignIn("admin");
        site.Get("/IPO/frmTransactionBook.aspx?sBondCode=BOND-B");
        Assert.Equal("BOND-B", site.SelectedValue("ddlBondCode"));
        Assert.Equal(new[] { "1005", "1006", "1007", "1008", "1012" }, site.ApplicationNos());

        site.Get("/IPO/frmTransactionBook.aspx?sBondCode=NOPE");
        Assert.Equal("", site.SelectedValue("ddlBondCode"));
    }

    [Fact]
    public void AdminRightsHideCancelModifyExportAndView()
    {
        Site.Sql("INSERT OR REPLACE INTO tblUser VALUES ('clerk', 'Clerk', 'ADMIN', 0, 0, '00000');");
        Site site = Site.SignIn("clerk");

        Assert.DoesNotContain("chkCancel", site.Html);
        Assert.DoesNotContain("lnkModify", site.Html);
        Assert.DoesNotContain("btnCancel", site.Html);
        Assert.DoesNotContain("imgExportConfirmed", site.Html);
        Assert.Matches("<a disabled=\"disabled\" id=\"[^\"]*lnkView_0\">1001</a>", site.Html);
    }
}

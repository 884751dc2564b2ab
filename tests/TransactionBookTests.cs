/*
 * End-to-end tests of the transaction book page: its defaults and rights on opening, each search
 * filter and its validation messages, which rows may be modified or cancelled, clearing, paging,
 * cancelling, opening a bid and the two exports. Several tests add bonds of their own through
 * Site.AddBond or change rows with Site.Sql, while expectations such as a first page of 1001 to
 * 1010 rest on the seeded database. Tests run one at a time, under the assembly setting in
 * Site.cs, because they share one site and one database.
 */
using System;
using System.Linq;
using Xunit;

public class TransactionBookTests
{
    /// <summary>
    /// Computed once, when the class is first used.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToString("dd-MM-yyyy");

    [Fact]
    public void AdminOpensTheBookWithItsDefaultsAndRights()
    {
        // Log size before the run, so LogSince can show that opening the page logged no error.
        long log = Site.LogLength();
        Site site = Site.SignIn("admin");

        // Only the options before the status list are read: the empty choice, then the bond codes
        // sorted.
        Assert.Equal(new[] { "", "BOND-A", "BOND-B", "BOND-C", "BOND-D" },
            System.Text.RegularExpressions.Regex.Matches(site.Html.Split("ddlStatus")[0], "<option[^>]*value=\"([^\"]*)\"").Select(m => m.Groups[1].Value).Take(5));
        // All, value -1, is selected first; -1 is the value GetOrderBook treats as any status.
        Assert.Matches("<option selected=\"selected\" value=\"-1\">All</option>\\s*<option value=\"P\">Pending</option>\\s*<option value=\"CF\">Confirmed</option>\\s*"
            + "<option value=\"C\">Cancelled</option>\\s*<option value=\"REJ\">Rejected</option>\\s*</select>", site.Html);
        Assert.Equal(DateTime.Today.AddDays(-30).ToString("dd-MM-yyyy"), site.TextValue("txtStartDate"));
        Assert.Equal(Today, site.TextValue("txtEndDate"));
        // Ten a page, in application order; BOND-D's issue started before the range.
        Assert.Equal(Enumerable.Range(1001, 10).Select(n => n.ToString()), site.ApplicationNos());
        Assert.Matches("<td>101.50</td><td>Payment Gateway</td><td>&nbsp;</td><td>Pending</td>", site.Row("1001"));
        // The payment mode shows as text and the cheque number in its own cell; an empty number
        // renders as &nbsp; so the cell is kept.
        Assert.Contains("<td>Cheque</td><td>CHQ1002</td>", site.Row("1002"));
        Assert.Contains("id=\"btnCancel\"", site.Html);
        Assert.Contains("id=\"imgExportConfirmed\"", site.Html);
        Assert.True(Site.ModifyEnabled(site.Row("1001")) && Site.CancelEnabled(site.Row("1001")));
        // For an admin the client filter is rendered with its groups listed but disabled until the
        // client option is chosen.
        Assert.Matches("<select name=\"ClientIdSearchUC\\$ddlGroupId\" disabled=\"disabled\"[^>]*>\\s*<option selected=\"selected\" value=\"G1\">G1</option>\\s*<option value=\"G2\">", site.Html);
        Assert.Matches("name=\"ClientIdSearchUC\\$txtClientId\" disabled=\"disabled\"", site.Html);
        Assert.Equal("", Site.LogSince(log));
    }

    [Fact]
    public void ClientSeesOnlyHisOwnBidsWithoutSubBrokerOrExport()
    {
        Site site = Site.SignIn("C001");

        // Only C001's bids, across bonds, so the numbers of other clients are skipped.
        Assert.Equal(new[] { "1001", "1004", "1007", "1010", "1012" }, site.ApplicationNos());
        // These controls are still rendered, hidden by display:none, so their ids remain in the
        // HTML.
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

        // A code missing from the list leaves the empty choice selected instead of failing.
        site.Get("/IPO/frmTransactionBook.aspx?sBondCode=NOPE");
        Assert.Equal("", site.SelectedValue("ddlBondCode"));
    }

    [Fact]
    public void AdminRightsHideCancelModifyExportAndView()
    {
        // The row is written straight into tblUser, so this user does not depend on the seed data.
        Site.Sql("INSERT OR REPLACE INTO tblUser VALUES ('clerk', 'Clerk', 'ADMIN', 0, 0, '00000');");
        Site site = Site.SignIn("clerk");

        Assert.DoesNotContain("chkCancel", site.Html);
        Assert.DoesNotContain("lnkModify", site.Html);
        Assert.DoesNotContain("btnCancel", site.Html);
        Assert.DoesNotContain("imgExportConfirmed", site.Html);
        // Without the view right the application number still shows, but its link is disabled.
        Assert.Matches("<a disabled=\"disabled\" id=\"[^\"]*lnkView_0\">1001</a>", site.Html);
    }
}

public class SearchTests
{
    private static string DaysAgo(int days) => DateTime.Today.AddDays(-days).ToString("dd-MM-yyyy");

    [Fact]
    public void SearchFiltersNarrowTheGrid()
    {
        long log = Site.LogLength();
        Site site = Site.SignIn("admin");

        site.Post(new() { ["ddlBondCode"] = "BOND-A", ["ddlStatus"] = "P", ["btnSubmit"] = "Submit" });
        // 1011 is matched although it lies past the first page, since the filter runs before
        // paging.
        Assert.Equal(new[] { "1001", "1002", "1011" }, site.ApplicationNos());

        // Twelve days back drops bonds whose issue started earlier; the empty bond code means any
        // bond and -1 any status.
        site.Post(new() { ["ddlBondCode"] = "", ["ddlStatus"] = "-1", ["txtStartDate"] = DaysAgo(12), ["btnSubmit"] = "Submit" });
        Assert.Equal(new[] { "1001", "1002", "1003", "1004", "1011" }, site.ApplicationNos());

        // Choosing sub-broker type 2 is a postback of its own that shows the broker fields; the
        // start date goes back to 30 days in the same post.
        site.PostBack("ddlSubBroker", "", new() { ["ddlSubBroker"] = "2", ["txtStartDate"] = DaysAgo(30) });
        site.Post(new() { ["txtSubBroker"] = "brk1", ["btnSubmit"] = "Submit" });
        Assert.Equal(new[] { "1011" }, site.ApplicationNos());
        // Filters build up across posts because the form carries its current values; a sub-broker
        // code no bid has empties the grid.
        site.Post(new() { ["txtSubBrokerCode"] = "SB99", ["btnSubmit"] = "Submit" });
        Assert.Empty(site.ApplicationNos());

        // Type 1 drops the sub-broker condition, leaving the application number to narrow the
        // search.
        site.Post(new() { ["ddlSubBroker"] = "1", ["txtApplnNo"] = "1003", ["btnSubmit"] = "Submit" });
        Assert.Equal(new[] { "1003" }, site.ApplicationNos());

        // Clearing the number and ticking manual keeps walk-in bids only, b.bManual = 1.
        site.Post(new() { ["txtApplnNo"] = "", ["chkManual"] = "on", ["btnSubmit"] = "Submit" });
        Assert.Equal(new[] { "1007" }, site.ApplicationNos());

        // The second client option is its own postback that enables the group and client fields; a
        // null chkManual unticks the box, as a browser leaves an unchecked box out.
        site.PostBack("rblClient$1", "", new() { ["rblClient"] = "1", ["chkManual"] = null });
        site.Post(new() { ["ClientIdSearchUC$ddlGroupId"] = "G2", ["ClientIdSearchUC$txtClientId"] = "C003", ["btnSubmit"] = "Submit" });
        // The bids of C003 in group G2 across several bonds, still in application order.
        Assert.Equal(new[] { "1003", "1006", "1011" }, site.ApplicationNos());
        Assert.Equal("", Site.LogSince(log));
    }

    [Fact]
    public void ValidationShowsEachMistakeAndBindsNoRows()
    {
        Site site = Site.SignIn("admin");
        string tomorrow = DateTime.Today.AddDays(1).ToString("dd-MM-yyyy");

        site.Post(new() { ["txtStartDate"] = DaysAgo(0), ["txtEndDate"] = DaysAgo(1), ["btnSubmit"] = "Submit" });
        // Each message is a list item inside the errorMessage list that ShowCustomizedErrorMessage
        // adds to the form.
        Assert.Contains("<li>From date cannot be greater than To date</ul>", site.Html);
        Assert.Empty(site.ApplicationNos());

        site.Post(new() { ["txtStartDate"] = tomorrow, ["txtEndDate"] = tomorrow, ["btnSubmit"] = "Submit" });
        // Both date errors are shown together, joined by <br/>, not just the first.
        Assert.Contains("<li>From date should be less than or equal To current date<br/><li>To date should be less than or equal To current date</ul>", site.Html);

        // An impossible day fails exact parsing, so the format message appears instead of a range
        // check.
        site.Post(new() { ["txtStartDate"] = "31-02-2026", ["btnSubmit"] = "Submit" });
        Assert.Contains("<li>Please enter From and To dates as dd-mm-yyyy</ul>", site.Html);

        site.PostBack("rblClient$1", "", new() { ["rblClient"] = "1", ["txtStartDate"] = DaysAgo(30), ["txtEndDate"] = DaysAgo(0) });
        site.Post(new() { ["btnSubmit"] = "Submit" });
        Assert.Contains("<li>Please enter ClientId</ul>", site.Html);
        Assert.Empty(site.ApplicationNos());

        // C001 exists but not in G2, so ValidateClientId finds no row and nothing is bound.
        site.Post(new() { ["ClientIdSearchUC$ddlGroupId"] = "G2", ["ClientIdSearchUC$txtClientId"] = "C001", ["btnSubmit"] = "Submit" });
        Assert.Contains("<li>The Client Id does not belong to the selected Group Id</ul>", site.Html);
        Assert.Empty(site.ApplicationNos());
    }

    [Fact]
    public void RowRulesEnableModifyAndCancelOnlyWhereAllowed()
    {
        // The latest past day after the 12th, read day first it is no valid month.
        DateTime ended = DateTime.Today.AddDays(-1);
        while (ended.Day <= 12) ended = ended.AddDays(-1);
        // TEND ended on a past day, so its pending bid is past the issue and can be neither
        // modified nor cancelled.
        Site.AddBond("TEND", ended.ToString("yyyy-MM-dd"), "C002", "3001");
        Site.AddBond("TFLAG", Site.Day(10), "C002", "3002");
        // TFLAG is still open, but its bid is flagged exported, which alone locks the row.
        Site.Sql("UPDATE tblBondBid SET sExportFlag = 'Y' WHERE nApplicationNo = 3002;");
        Site admin = Site.SignIn("admin");
        foreach (string closed in new[] { "1003", "1005", "1006", "1009", "1010" })
        {
            // These seed bids stay locked for an admin too; the assertion message names the one
            // that fails.
            Assert.False(Site.ModifyEnabled(admin.Row(closed)) || Site.CancelEnabled(admin.Row(closed)), closed);
        }
        Assert.True(Site.ModifyEnabled(admin.Row("1007")) && Site.CancelEnabled(admin.Row("1007")));
        // 1008's client is inactive: an admin may cancel the bid but not modify it.
        Assert.Contains("<td>Inactive</td>", admin.Row("1008"));
        Assert.False(Site.ModifyEnabled(admin.Row("1008")));
        Assert.True(Site.CancelEnabled(admin.Row("1008")));
        // The test bonds started 45 days ago, outside the default range, so they have to be
        // searched for.
        admin.SearchBond("TEND");
        Assert.False(Site.ModifyEnabled(admin.Row("3001")) || Site.CancelEnabled(admin.Row("3001")));
        admin.SearchBond("TFLAG");
        Assert.False(Site.ModifyEnabled(admin.Row("3002")) || Site.CancelEnabled(admin.Row("3002")));

        Site client = Site.SignIn("C001");
        // C001's own pending bid is open to him, while 1007 and 1012 stay locked for him, although
        // an admin may act on 1007.
        Assert.True(Site.ModifyEnabled(client.Row("1001")) && Site.CancelEnabled(client.Row("1001")));
        Assert.False(Site.ModifyEnabled(client.Row("1007")) || Site.CancelEnabled(client.Row("1007")));
        Assert.False(Site.ModifyEnabled(client.Row("1012")) || Site.CancelEnabled(client.Row("1012")));

        Site inactive = Site.SignIn("C004");
        // An inactive client sees his own bid with both actions off.
        Assert.False(Site.ModifyEnabled(inactive.Row("1008")) || Site.CancelEnabled(inactive.Row("1008")));
    }

    [Fact]
    public void ClearPutsTheFiltersBack()
    {
        Site site = Site.SignIn("admin");
        site.PostBack("ddlSubBroker", "", new() { ["ddlSubBroker"] = "2" });
        site.Post(new() { ["ddlBondCode"] = "BOND-C", ["ddlStatus"] = "C", ["txtStartDate"] = DaysAgo(3), ["chkManual"] = "on",
            ["txtSubBroker"] = "BRK1", ["txtApplnNo"] = "1010", ["btnSubmit"] = "Submit" });
        Assert.Empty(site.ApplicationNos());

        site.Click("btnClear");
        Assert.Equal("", site.SelectedValue("ddlBondCode"));
        Assert.Equal("-1", site.SelectedValue("ddlStatus"));
        Assert.Equal(DaysAgo(30), site.TextValue("txtStartDate"));
        Assert.Equal(DaysAgo(0), site.TextValue("txtEndDate"));
        Assert.Equal("1", site.SelectedValue("ddlSubBroker"));
        Assert.Equal("", site.TextValue("txtApplnNo") + site.TextValue("txtSubBroker"));
        Assert.DoesNotContain("checked=\"checked\" name=\"chkManual\"", site.Html);
        Assert.Contains("id=\"lblSubBroker\" style=\"display:none;\"", site.Html);
        Assert.Equal(Enumerable.Range(1001, 10).Select(n => n.ToString()), site.ApplicationNos());
    }

    [Fact]
    public void PagerAndPageSizePageTheGrid()
    {
        Site site = Site.SignIn("admin");
        site.PostBack("grdTransactionBook", "Page$2");
        Assert.Equal(new[] { "1011", "1012" }, site.ApplicationNos());

        string pageSize = System.Text.RegularExpressions.Regex.Match(site.Html, "<select name=\"(grdTransactionBook\\$[^\"]*)\"").Groups[1].Value;
        site.PostBack(pageSize, "", new() { [pageSize] = "20" });
        Assert.Equal(Enumerable.Range(1001, 12).Select(n => n.ToString()), site.ApplicationNos());
    }

    [Fact]
    public void FilterControlsShowWhatTheyGovern()
    {
        Site site = Site.SignIn("admin");
        site.PostBack("ddlStatus", "", new() { ["ddlStatus"] = "P" });
        Assert.DoesNotContain("imgExportConfirmed", site.Html);
        site.PostBack("ddlStatus", "", new() { ["ddlStatus"] = "CF" });
        Assert.Contains("id=\"imgExportConfirmed\"", site.Html);

        site.PostBack("ddlSubBroker", "", new() { ["ddlSubBroker"] = "2" });
        Assert.Contains("id=\"lblSubBroker\" style=\"display:block;\"", site.Html);
        Assert.Matches("name=\"txtSubBrokerCode\"[^>]*style=\"display:block;\"", site.Html);

        site.PostBack("rblClient$1", "", new() { ["rblClient"] = "1" });
        Assert.Matches("<select name=\"ClientIdSearchUC\\$ddlGroupId\" id=", site.Html);
        Assert.Matches("name=\"ClientIdSearchUC\\$txtClientId\" id=", site.Html);
    }
}

public class BidActionTests
{
    [Fact]
    public void CancelCancelsExactlyTheCheckedBids()
    {
        Site.AddBond("TCAN", Site.Day(10), "C002", "2001", "2002", "2003");
        Site site = Site.SignIn("C002");
        site.SearchBond("TCAN");
        // Cancel with nothing checked changes no bid.
        site.Click("btnCancel");
        Assert.Equal("P P P", Site.Sql("SELECT group_concat(sBidStatusCode, ' ') FROM tblBondBid WHERE sBondCode = 'TCAN';"));

        // The checkbox names are read from the rows, so only 2001 and 2003 are posted as checked.
        site.Post(new() { [site.CheckBoxName("2001")] = "on", [site.CheckBoxName("2003")] = "on", ["btnCancel"] = "Cancel" });
        Assert.Equal("C P C", Site.Sql("SELECT group_concat(sBidStatusCode, ' ') FROM tblBondBid WHERE sBondCode = 'TCAN' ORDER BY nApplicationNo;"));
        Assert.Contains("<td>Cancelled</td>", site.Row("2001"));
        // A cancelled bid is locked like any other closed row, while 2002 is left as it was.
        Assert.False(Site.ModifyEnabled(site.Row("2003")) || Site.CancelEnabled(site.Row("2003")));
        Assert.True(Site.ModifyEnabled(site.Row("2002")) && Site.CancelEnabled(site.Row("2002")));

        site.Post(new() { ["txtApplnNo"] = "9999", ["btnSubmit"] = "Submit" });
        // With no rows left, the Cancel button is rendered disabled.
        Assert.Matches("name=\"btnCancel\"[^>]* disabled=\"disabled\"", site.Html);
    }

    [Fact]
    public void ViewAndModifyOpenTheClickedBidOnTheSecondPage()
    {
        Site site = Site.SignIn("admin");
        site.PostBack("grdTransactionBook", "Page$2");
        // The link comes from the second page, so the test checks that 1012 opens and not the row
        // at the same position on page one.
        string bid = site.PostBack(site.LinkTarget("1012", "lnkView"));
        // BidMode 3 opens the bid as View and 2 as Modify, as the opened page's lblMode shows.
        Assert.EndsWith("/IPO/frmBondBidTransactionNew.aspx?BondCode=BOND-B&ApplicationNo=1012&BidMode=3", site.Response.RequestMessage.RequestUri.ToString());
        Assert.Contains("<span id=\"lblMode\">View</span>", bid);
        Assert.Contains("<td>1012</td><td>BOND-B</td>", bid);

        // Reopening the book resets its paging before the modify link is tried.
        site.Get("/IPO/frmTransactionBook.aspx");
        site.PostBack("grdTransactionBook", "Page$2");
        bid = site.PostBack(site.LinkTarget("1011", "lnkModify"));
        Assert.EndsWith("?BondCode=BOND-A&ApplicationNo=1011&BidMode=2", site.Response.RequestMessage.RequestUri.ToString());
        Assert.Contains("<span id=\"lblMode\">Modify</span>", bid);
        Assert.Contains("<td>1011</td><td>BOND-A</td>", bid);
    }
}

public class ExportTests
{
    [Fact]
    public void ExcelHoldsEveryRowOfTheSearch()
    {
        Site site = Site.SignIn("admin");
        // The sheet comes back as a file download, so Html keeps the page and the returned body is
        // the sheet.
        string sheet = site.ClickImage("imgExcel");

        Assert.Equal("TransactionBook_" + DateTime.Now.ToString("ddMMMyyyy") + ".xls", site.Response.Content.Headers.ContentDisposition.FileName);
        // All twelve rows of the search, not only the ten on the first page.
        foreach (int applnNo in Enumerable.Range(1001, 12)) Assert.Contains(">" + applnNo + "</td>", sheet);
        Assert.DoesNotContain(">1013<", sheet);
        // Action links, checkboxes and the issue end date column are left out of the sheet.
        Assert.DoesNotContain("chkCancel", sheet);
        Assert.DoesNotContain("lnkModify", sheet);
        Assert.DoesNotContain("lnkView", sheet);
        Assert.DoesNotContain("Issue End Date", sheet);
        Assert.Matches("<img id=\"imgPrint\" onclick=\"window.print\\(\\);\"", site.Html);
    }

    [Fact]
    public void ExportConfirmedSendsAndKeepsTheNewConfirmedBidsOnce()
    {
        // Two confirmed bids and one pending; only confirmed bids whose flag is N can be exported.
        Site.AddBond("TEXP", Site.Day(10), "C003", "4001:CF", "4002:CF", "4003");
        Site site = Site.SignIn("admin");
        site.SearchBond("TEXP");
        string csv = site.ClickImage("imgExportConfirmed");

        string name = site.Response.Content.Headers.ContentDisposition.FileName;
        Assert.Matches("^BondConfirmedBidsCSV_\\d{4}_\\d{4}\\.csv$", name);
        // A header line plus one line for each confirmed bid, with columns in the order of the
        // GetConfirmedOrders select.
        string[] lines = csv.Trim().Split('\n');
        Assert.Equal(3, lines.Length);
        Assert.StartsWith("nApplicationNo,sBondCode,sClientId,sClientName,", lines[0]);
        Assert.StartsWith("4001,TEXP,C003,Chen Li,", lines[1]);
        Assert.StartsWith("4002,TEXP,C003,Chen Li,", lines[2]);
        // The file sent is also kept on disk under Files/IPO/Bond/Export/Transaction, with the
        // same name and content.
        Assert.Equal(csv, System.IO.File.ReadAllText(System.IO.Path.Combine(Site.SrcFolder, "Files", "IPO", "Bond", "Export", "Transaction", name)));
        // Exported bids are flagged Y and the pending one stays N, so a second export has nothing
        // new.
        Assert.Equal("Y Y N", Site.Sql("SELECT group_concat(sExportFlag, ' ') FROM tblBondBid WHERE sBondCode = 'TEXP' ORDER BY nApplicationNo;"));

        site.ClickImage("imgExportConfirmed");
        // With no unflagged confirmed bid left, the page reports it instead of sending a file.
        Assert.Contains("No Records Found to export", site.Html);
    }
}

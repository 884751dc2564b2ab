/*
 * Plays a browser against the running site: it keeps cookies across requests, remembers the last
 * HTML page and posts that page's own form back with chosen fields changed, as ASP.NET WebForms
 * postbacks expect. Regex readers pull application numbers, rows, link targets and field values
 * out of that HTML, and static helpers seed or query the SQLite database through the sqlite3
 * command line and read the error log. A test starts with SignIn, since Post needs the Html and
 * Response of an earlier request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Drives the site started by start.sh as a browser would, and reaches its database with sqlite3.
public class Site
{
    public const string Root = "http://127.0.0.1:8080";
    public static readonly string SrcFolder = FindSrc();

    /// <summary>
    /// One cookie container for each Site keeps one session, so each SignIn is a separate user.
    /// </summary>
    private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    public string Html;
    public HttpResponseMessage Response;

    private static string FindSrc()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "src", "App_Data"))) dir = Path.GetDirectoryName(dir);
        return Path.Combine(dir, "src");
    }

    public static Site SignIn(string userId)
    {
        Site site = new Site();
        site.Get("/stubs/Login.aspx");
        // Posting the login page's own form carries its view state along with the user id.
        site.Post(new() { ["txtUserId"] = userId, ["btnLogin"] = "Sign in" });
        return site;
    }

    public string Get(string path)
    {
        return Read(client.GetAsync(Root + path).Result);
    }

    // Posts the page's form as the browser would, with its current values changed by the fields
    // given (a null value leaves a field out).
    public string Post(Dictionary<string, string> fields)
    {
        Dictionary<string, string> form = FormValues();
        foreach (var field in fields)
        {
            if (field.Value == null) form.Remove(field.Key); else form[field.Key] = field.Value;
        }
        // The action is HTML-encoded and may be relative, so it is decoded and resolved against
        // the URL that was actually read last, which after a redirect differs from the one
        // requested.
        string action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        return Read(client.PostAsync(new Uri(Response.RequestMessage.RequestUri, WebUtility.HtmlDecode(action)), new FormUrlEncodedContent(form)).Result);
    }

    public string PostBack(string target, string argument = "", Dictionary<string, string> fields = null)
    {
        fields = fields ?? new();
        // WebForms reads these two fields to tell which control raised the postback, as
        // __doPostBack would set them.
        fields["__EVENTTARGET"] = target;
        fields["__EVENTARGUMENT"] = argument;
        return Post(fields);
    }

    /// <summary>
    /// A submit button counts only when named in the post, since FormValues leaves buttons out.
    /// </summary>
    public string Click(string button) => Post(new() { [button] = "x" });

    /// <summary>
    /// An image button is posted as its click coordinates, name.x and name.y.
    /// </summary>
    public string ClickImage(string button) => Post(new() { [button + ".x"] = "1", [button + ".y"] = "1" });

    private string Read(HttpResponseMessage response)
    {
        Response = response;
        string body = response.Content.ReadAsStringAsync().Result;
        // A file download carries a Content-Disposition header; Html then keeps the page before
        // it, so later posts still use that page's form.
        if (response.Content.Headers.ContentDisposition == null) Html = body;
        return body;
    }

    private Dictionary<string, string> FormValues()
    {
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input [^>]*>"))
        {
            string tag = input.Value, type = Attr(tag, "type"), name = Attr(tag, "name");
            // Disabled inputs, buttons and unchecked boxes are left out, as a browser leaves them
            // out.
            if (name == null || tag.Contains("disabled=") || type == "submit" || type == "image") continue;
            if ((type == "checkbox" || type == "radio") && !tag.Contains("checked=")) continue;
            // A checked box without a value posts "on", as a browser does.
            form[name] = WebUtility.HtmlDecode(Attr(tag, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        foreach (Match select in Regex.Matches(Html, "<select ([^>]*)>(.*?)</select>", RegexOptions.Singleline))
        {
            if (select.Groups[1].Value.Contains("disabled=")) continue;
            // The selected option is matched only in the attribute order the site renders,
            // selected before value; failing that, the first option is taken, as a browser would.
            Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success) option = Regex.Match(select.Groups[2].Value, "<option[^>]* value=\"([^\"]*)\"");
            if (!option.Success) continue;
            form[Attr(" " + select.Groups[1].Value, "name")] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        return form;
    }

    private static string Attr(string tag, string name)
    {
        // The leading whitespace keeps a search for name from matching the end of another
        // attribute such as data-name.
        Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    // The application numbers shown in the grid, in order.
    public List<string> ApplicationNos() =>
        Regex.Matches(Html, "lnkView_\\d+\"[^>]*>(\\d+)</a>").Select(m => m.Groups[1].Value).ToList();

    // The grid row of an application number.
    public string Row(string applnNo) =>
        Regex.Split(Html, "<tr").First(r => Regex.IsMatch(r, "lnkView_\\d+\"[^>]*>" + applnNo + "</a>"));

    public string CheckBoxName(string applnNo) => Attr(Regex.Match(Row(applnNo), "<input[^>]*chkCancel[^>]*>").Value, "name");

    public string LinkTarget(string applnNo, string link) =>
        Regex.Match(Row(applnNo), "__doPostBack\\(&#39;([^&]*" + link + ")&#39;").Groups[1].Value;

    public static bool ModifyEnabled(string row) => Regex.IsMatch(row, "<a id=\"[^\"]*lnkModify");

    public static bool CancelEnabled(string row) => Regex.IsMatch(row, "chkCancel\" />");

    public string SelectedValue(string name) =>
        Regex.Match(Regex.Match(Html, "<select name=\"" + Regex.Escape(name) + "\".*?</select>", RegexOptions.Singleline).Value,
            "selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;

    public string TextValue(string name) => Attr(Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>").Value, "value") ?? "";

    public static string Sql(string sql)
    {
        // The statements go in through standard input, so several separated by semicolons run in
        // one call; the result is whatever sqlite3 prints, trimmed.
        var psi = new ProcessStartInfo("sqlite3", "\"" + Path.Combine(SrcFolder, "App_Data", "IPO.db") + "\"")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        using Process p = Process.Start(psi);
        p.StandardInput.Write(sql);
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd().Trim();
        p.WaitForExit();
        return output;
    }

    /// <summary>
    /// The yyyy-MM-dd text the site's date comparisons work on.
    /// </summary>
    public static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

    // A bond of the tests' own, started 45 days ago (outside the default range), with pending
    // bids of the given client unless a status is given.
    public static void AddBond(string code, string endDate, string client, params string[] bids)
    {
        // Deleting the bond's bids first means each call leaves only the bids given, so tests can
        // run again.
        string sql = "DELETE FROM tblBondBid WHERE sBondCode = '" + code + "';"
            + "INSERT OR REPLACE INTO tblBond VALUES ('" + code + "', '" + Day(-45) + "', '" + endDate + "');";
        foreach (string bid in bids)
        {
            // A bid is an application number, optionally followed by :status, for example 4001:CF;
            // without one it is pending, P.
            string[] parts = bid.Split(':');
            sql += "INSERT OR REPLACE INTO tblBondBid (nApplicationNo, sBondCode, nQty, nPrice, nPaymentMode, sBidStatusCode, sClientId, dtBidDate, sEnteredBy)"
                + " VALUES (" + parts[0] + ", '" + code + "', 1, 100, 0, '" + (parts.Length > 1 ? parts[1] : "P") + "', '" + client + "', '" + Day(-44) + "', '" + client + "');";
        }
        Sql(sql);
    }

    // Searches one bond from 50 days ago to today.
    public string SearchBond(string code) =>
        Post(new() { ["ddlBondCode"] = code, ["txtStartDate"] = DateTime.Today.AddDays(-50).ToString("dd-MM-yyyy"), ["btnSubmit"] = "Submit" });

    public static long LogLength()
    {
        string log = Path.Combine(SrcFolder, "App_Data", "ErrorLog.txt");
        return File.Exists(log) ? new FileInfo(log).Length : 0;
    }

    public static string LogSince(long length)
    {
        string log = Path.Combine(SrcFolder, "App_Data", "ErrorLog.txt");
        // Used with LogLength taken earlier, this returns only the entries written since; a
        // missing log counts as empty.
        return File.Exists(log) ? File.ReadAllText(log).Substring((int)length) : "";
    }
}

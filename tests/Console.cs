/*
 * Starts the console once for a whole test collection and drives its Web Forms pages over HTTP the
 * way a browser would. ConsoleHost runs start.sh with free loopback ports and a temporary data
 * folder, waits until Connect.aspx answers, and at the end kills the process tree and deletes the
 * folder; xUnit shares one instance through the "console" collection. Browser keeps cookies and
 * the last page loaded, rebuilds the form's fields from that page's HTML and posts them back with
 * the changes given, so each call works on whatever page the previous call left.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace SqlEntManager.Tests;

/* Starts the console as start.sh does (stand-in and host on free loopback ports, a fresh data folder) for all tests. */
public sealed class ConsoleHost : IDisposable
{
    public const string SaPassword = "Test-Passw0rd";
    readonly Process process;
    readonly string data = Directory.CreateTempSubdirectory("sqlentmanager-data").FullName;
    public string Web { get; }
    public string SqlServer { get; }

    /// <summary>
    /// Binding port 0 makes the OS pick an unused port, which is released at once, so nothing holds
    /// it between here and start.sh binding it.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public ConsoleHost()
    {
        // The folder four levels above the test binary's folder is taken as the one holding
        // start.sh.
        string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        int web = FreePort(), sql = FreePort(), fcgi = FreePort();
        Web = $"http://127.0.0.1:{web}/";
        SqlServer = $"127.0.0.1,{sql}";
        var start = new ProcessStartInfo("bash", Path.Combine(root, "start.sh")) { RedirectStandardOutput = true };
        start.Environment["WEB_PORT"] = web.ToString();
        start.Environment["SQL_PORT"] = sql.ToString();
        start.Environment["FCGI_PORT"] = fcgi.ToString();
        start.Environment["DATA_DIR"] = data;
        start.Environment["SA_PASSWORD"] = SaPassword;
        process = Process.Start(start);
        // Output is read and thrown away so that a full pipe buffer cannot block the child
        // process.
        process.OutputDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        using var http = new HttpClient();
        // Polls once a second; while the host is not up yet, connection failures are swallowed,
        // and once four minutes have passed the AggregateException escapes and the fixture fails.
        for (var until = DateTime.Now.AddMinutes(4); ; Thread.Sleep(1000))
        {
            try
            {
                if (http.GetAsync(Web + "Connect.aspx").Result.IsSuccessStatusCode) return;
            }
            catch (AggregateException) when (DateTime.Now < until) { }
        }
    }

    public void Dispose()
    {
        process.Kill(true);
        process.WaitForExit();
        Directory.Delete(data, true);
    }
}

[CollectionDefinition("console")]
public class ConsoleCollection : ICollectionFixture<ConsoleHost> { }

/* A browser session on the Web Forms pages: posts back the form's fields (view state, event validation) with the changes given. */
public class Browser
{
    readonly HttpClient http;
    readonly ConsoleHost host;
    public string Html { get; private set; }
    public Uri Url { get; private set; }

    public Browser(ConsoleHost host)
    {
        this.host = host;
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(host.Web) };
    }

    string Load(HttpResponseMessage response)
    {
        // The request URI after redirects is kept, so the next post resolves the form's relative
        // action against the page actually shown.
        Url = response.RequestMessage.RequestUri;
        return Html = response.Content.ReadAsStringAsync().Result;
    }

    public string Get(string page) => Load(http.GetAsync(page).Result);

    /* The fields a browser sends: text, hidden, ticked boxes, selected options and text areas, none disabled. */
    public Dictionary<string, string> Fields()
    {
        var fields = new Dictionary<string, string>();
        string Attr(string tag, string name) { var m = Regex.Match(tag, name + "=\"([^\"]*)\""); return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null; }
        foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
        {
            string tag = m.Value, type = Attr(tag, "type") ?? "text", name = Attr(tag, "name");
            // As a browser does, inputs with no name, disabled ones and buttons are left out, and
            // check boxes and radios are sent only when ticked; a ticked box without a value sends
            // "on".
            if (name == null || tag.Contains("disabled") || type is "submit" or "image" || (type is "checkbox" or "radio" && !tag.Contains("checked"))) continue;
            fields[name] = Attr(tag, "value") ?? (type == "checkbox" ? "on" : "");
        }
        // The select's name must be its first attribute; the option marked selected wins, else the
        // first option, which is what a browser sends for a single select with nothing marked.
        foreach (Match m in Regex.Matches(Html, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var option = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success) option = Regex.Match(m.Groups[2].Value, "<option value=\"([^\"]*)\"");
            if (option.Success) fields[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            fields[WebUtility.HtmlDecode(m.Groups[1].Value)] = WebUtility.HtmlDecode(m.Groups[2].Value).TrimStart('\r', '\n');
        return fields;
    }

    /* Posts the form back with these fields set; eventTarget names a link button or auto-postback control. */
    public string Post(Dictionary<string, string> changes, string eventTarget = null, params string[] untick)
    {
        var fields = Fields();
        // Removing a field is how a ticked box is posted as unticked, since a browser sends
        // nothing for it.
        foreach (var name in untick) fields.Remove(name);
        foreach (var c in changes) fields[c.Key] = c.Value;
        // Setting __EVENTTARGET makes ASP.NET raise that control's postback event rather than a
        // button click.
        if (eventTarget != null) { fields["__EVENTTARGET"] = eventTarget; fields["__EVENTARGUMENT"] = ""; }
        string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        return Load(http.PostAsync(new Uri(Url, action), new FormUrlEncodedContent(fields)).Result);
    }

    /// <summary>
    /// A button is posted as its name with any value; an image button instead posts its click point
    /// as name.x and name.y.
    /// </summary>
    public string Click(string button) => Post(new() { [button] = "x" });
    public string ClickImage(string button) => Post(new() { [button + ".x"] = "1", [button + ".y"] = "1" });

    public string Connect(string catalog = "master", string user = "sa", string password = ConsoleHost.SaPassword)
    {
        Get("Connect.aspx");
        return Post(new() { ["txtServer"] = host.SqlServer, ["txtCatalog"] = catalog, ["txtUser"] = user, ["txtPassword"] = password, ["btnConnect"] = "Connect" });
    }

    /* Runs a statement on the query page. */
    public string Query(string sql)
    {
        Get("BrowseTable.aspx");
        return Post(new() { ["txtSTMT"] = sql, ["btnRun"] = "Run" });
    }

    /* The values of the named inputs that are ticked, and the selected options. */
    public string[] Ticked(string name) => Regex.Matches(Html, $"<input[^>]*name=\"{Regex.Escape(name)}[^>]*checked=\"checked\" value=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
    public string[] Selected() => Regex.Matches(Html, "<option selected=\"selected\" value=\"[^\"]*\">([^<]*)").Select(m => m.Groups[1].Value).ToArray();

    /* Where a page sends the main frame. */
    public string MainFrameTarget => Regex.Match(Html, @"parent\.frames\[""MainFrame""\]\.location = '([^']*)'").Groups[1].Value;
}

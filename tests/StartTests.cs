/*
 * Checks the first steps of the console: connecting opens the frameset with the database list.
 * Without a working session, pages fall back to Connect.aspx or show the server's login error.
 */
using Xunit;

namespace SqlEntManager.Tests;

[Collection("console")]
public class StartTests(ConsoleHost host)
{
    [Fact]
    public void Connect_opens_the_main_window_with_the_database_list()
    {
        var browser = new Browser(host);
        string html = browser.Connect();
        Assert.EndsWith("/Default.aspx", browser.Url.AbsolutePath);
        Assert.Contains("<frame name=\"LeftFrame\" src=\"Databases.aspx\">", html);
        Assert.Contains("<frame name=\"MainFrame\" src=\"SetDatabase.aspx\">", html);
        Assert.Contains(">master</a>", browser.Get("Databases.aspx"));
    }

    [Fact]
    public void Without_a_session_or_a_server_the_console_stays_on_Connect()
    {
        var browser = new Browser(host);
        browser.Get("Default.aspx");
        Assert.EndsWith("/Connect.aspx", browser.Url.AbsolutePath);
        // An empty server name leaves the browser on Connect, and the later visit to Default shows
        // that no session was kept.
        browser.Post(new() { ["txtServer"] = "", ["txtCatalog"] = "master", ["txtUser"] = "sa", ["btnConnect"] = "Connect" });
        Assert.EndsWith("/Connect.aspx", browser.Url.AbsolutePath);
        browser.Get("Default.aspx");
        Assert.EndsWith("/Connect.aspx", browser.Url.AbsolutePath);
    }

    [Fact]
    public void A_wrong_password_shows_the_servers_login_error()
    {
        var browser = new Browser(host);
        browser.Connect(password: "wrong");
        // Connect with a bad password is not checked itself; the failure shows on the next page
        // that reaches the server.
        Assert.Contains("Login failed for user &#39;sa&#39;.", browser.Get("Logins.aspx"));
    }
}

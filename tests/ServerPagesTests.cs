/*
 * Tests the server-level pages: the database list in the left frame, creating, sizing and dropping
 * a database, adding and editing logins, changing a password and listing the fixed server roles.
 * Each test opens its own session with Connected and posts forms or postback targets through the
 * Browser. It then checks where the main frame is sent and what the server reports, often through
 * the query page.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace SqlEntManager.Tests;

/* Databases, logins and server roles. */
[Collection("console")]
public class ServerPagesTests(ConsoleHost host)
{
    Browser Connected()
    {
        var browser = new Browser(host);
        browser.Connect();
        return browser;
    }

    [Fact]
    public void Database_list_sends_the_main_frame_to_the_chosen_database_and_the_server_pages()
    {
        var browser = Connected();
        string html = browser.Get("Databases.aspx");
        // Database links post back to generated targets, so the target is read from the link whose
        // text is master; its quotes appear in the HTML encoded as &#39;.
        string master = Regex.Match(html, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;&#39;\)"">master<").Groups[1].Value;
        browser.Post(new(), master);
        Assert.Equal("SetDatabase.aspx?Catalog=master", browser.MainFrameTarget);
        // A name with an apostrophe shows in the list as pat&#39;s and must reach the frame target
        // encoded as pat%27s.
        browser.Query("CREATE DATABASE [pat's]");
        html = browser.Get("Databases.aspx");
        browser.Post(new(), Regex.Match(html, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;&#39;\)"">pat&#39;s<").Groups[1].Value);
        Assert.Equal("SetDatabase.aspx?Catalog=pat%27s", browser.MainFrameTarget);
        browser.Post(new(), "lbtnLogins");
        Assert.Equal("Logins.aspx", browser.MainFrameTarget);
        browser.Post(new(), "lbtnServerRoles");
        Assert.Equal("ServerRoles.aspx", browser.MainFrameTarget);
    }

    [Fact]
    public void New_database_shows_its_properties_and_is_dropped_from_them()
    {
        var browser = Connected();
        browser.Get("newdatabase.aspx");
        // An initial size of 3 is read as megabytes: 3 × 1024 gives the 3072 KB shown, and with no
        // limit set the maximum reads Unlimited.
        browser.Post(new() { ["txtDBName"] = "sales", ["txtInitSize"] = "3", ["btnSave"] = "Save" });
        Assert.Equal("DatabaseProperties.aspx", browser.MainFrameTarget);
        string html = browser.Get("DatabaseProperties.aspx");
        Assert.Contains("<td>sales</td>", html);
        Assert.Contains("<td>3072 KB</td>", html);
        Assert.Contains("<td>Unlimited</td>", html);
        // Dropping from the properties page sends the main frame back to Default.aspx, and
        // sp_helpdb confirms the database is gone.
        browser.ClickImage("ibtnDropDatabase");
        Assert.Equal("Default.aspx", browser.MainFrameTarget);
        Assert.DoesNotContain("sales", browser.Query("exec sp_helpdb"));
        browser.Get("newdatabase.aspx");
        // The size is restricted to 20 MB, which is 20 × 1024 = 20480 KB, and chkAutoGrow is
        // posted unticked.
        browser.Post(new() { ["txtDBName"] = "sized", ["MaxSize"] = "radRestrict", ["txtMaxSize"] = "20", ["btnSave"] = "Save" }, null, "chkAutoGrow");
        Assert.Contains("<td>20480 KB</td>", browser.Get("DatabaseProperties.aspx"));
        // Whitespace is stripped from the query page's table before matching, and both files whose
        // names start with sized must show growth 0 KB and a limit of 20480 KB.
        Assert.Equal(2, Regex.Matches(Regex.Replace(browser.Query("select growth, maxsize from master..sysaltfiles where name like 'sized%'"), @"\s+", ""), "<td>0KB</td><td>20480KB</td>").Count);
    }

    [Fact]
    public void New_database_refuses_a_bad_size_and_an_existing_name()
    {
        var browser = Connected();
        browser.Get("newdatabase.aspx");
        // A size holding a semicolon is refused, and the message repeats the value as it was
        // typed.
        Assert.Contains("Invalid size: 10;x", browser.Post(new() { ["txtDBName"] = "odd", ["txtInitSize"] = "10;x", ["btnSave"] = "Save" }));
        browser.Get("newdatabase.aspx");
        Assert.Contains("Database &#39;master&#39; already exists.", browser.Post(new() { ["txtDBName"] = "master", ["btnSave"] = "Save" }));
    }

    [Fact]
    public void New_login_is_listed_with_the_database_and_language_shown()
    {
        var browser = Connected();
        browser.Get("NewLogin.aspx");
        Assert.Contains("New and Confim Passwords Do Not Match", browser.Post(new() { ["txtLoginName"] = "ann", ["txtNewPassword"] = "a", ["txtConPassword"] = "b", ["btnSaveLogin"] = "Save" }));
        browser.Get("NewLogin.aspx");
        browser.Post(new() { ["txtLoginName"] = "ann", ["txtNewPassword"] = "pw", ["txtConPassword"] = "pw", ["chkRoles$6"] = "dbcreator", ["btnSaveLogin"] = "Save" });
        Assert.Equal("Logins.aspx", browser.MainFrameTarget);
        // With no database or language chosen, the new login shows master and us_english.
        Assert.Matches("EditLogin.aspx\\?LoginName=ann\">ann</a>\\s*</td><td>master</td><td>us_english", browser.Get("Logins.aspx"));
        // The box posted as chkRoles$6 must have made ann a member of dbcreator.
        Assert.Contains("ann", browser.Query("exec sp_helpsrvrolemember 'dbcreator'"));
    }

    [Fact]
    public void Edit_login_shows_and_saves_roles_database_and_language()
    {
        var browser = Connected();
        browser.Query("exec sp_addlogin 'ed', 'pw', 'master', 'Deutsch'");
        browser.Query("exec sp_addsrvrolemember 'ed', 'diskadmin'");
        browser.Get("EditLogin.aspx?LoginName=ed");
        Assert.Equal(new[] { "diskadmin" }, browser.Ticked("chkRoles"));
        // Selected gives the chosen options in page order: the default database first, then the
        // language.
        Assert.Equal(new[] { "master", "Deutsch" }, browser.Selected());
        // This ticks securityadmin at $1 and posts chkRoles$5, the diskadmin box, unticked while
        // changing the language, so only securityadmin and British remain.
        browser.Post(new() { ["chkRoles$1"] = "securityadmin", ["cboLanguages"] = "British", ["btnSaveLogin"] = "Save" }, null, "chkRoles$5");
        Assert.Equal("Logins.aspx", browser.MainFrameTarget);
        browser.Get("EditLogin.aspx?LoginName=ed");
        Assert.Equal(new[] { "securityadmin" }, browser.Ticked("chkRoles"));
        Assert.Equal(new[] { "master", "British" }, browser.Selected());
    }

    [Fact]
    public void Change_password_checks_the_confirmation_and_the_new_one_connects()
    {
        var browser = Connected();
        browser.Query("exec sp_addlogin 'pat', 'old'");
        browser.Get("ChangePassword.aspx?LoginName=pat");
        Assert.Contains("New and Confim Passwords Do Not Match", browser.Post(new() { ["txtCurPassword"] = "old", ["txtNewPassword"] = "new", ["txtConPassword"] = "other", ["btnChange"] = "Change" }));
        string html = browser.Post(new() { ["txtCurPassword"] = "old", ["txtNewPassword"] = "new", ["txtConPassword"] = "new", ["btnChange"] = "Change" });
        Assert.Contains("Password changed", html);
        Assert.DoesNotContain("SQL Server Error", html);
        // A fresh session proves the change: with the new password it reaches ServerRoles.aspx,
        // while the old password gets the server's login error on that page, since Connect itself
        // is not checked.
        var pat = new Browser(host);
        pat.Connect(user: "pat", password: "new");
        Assert.Contains("System Administrators", pat.Get("ServerRoles.aspx"));
        pat.Connect(user: "pat", password: "old");
        Assert.Contains("Login failed for user &#39;pat&#39;.", pat.Get("ServerRoles.aspx"));
    }

    [Fact]
    public void Server_roles_lists_the_fixed_roles()
    {
        string html = Connected().Get("ServerRoles.aspx");
        foreach (var role in new[] { "sysadmin", "securityadmin", "serveradmin", "setupadmin", "processadmin", "diskadmin", "dbcreator", "bulkadmin" })
            Assert.Contains(role, html);
    }
}

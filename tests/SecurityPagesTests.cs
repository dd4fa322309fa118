/*
 * Tests the pages for database users, user permissions and database roles by driving them through
 * a Browser on the shared ConsoleHost. Most tests first build their own database and login with
 * WithUser, which uses the query page for setup. They then read pages and post forms the way a
 * user would. States turns the permission grid into name=state strings, so the grid can be
 * compared before and after a save.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace SqlEntManager.Tests;

/* Users, their roles and permissions, and the roles of a database. */
[Collection("console")]
public class SecurityPagesTests(ConsoleHost host)
{
    /* A session on a new database with a table, a view, a procedure and the user of a new login, made on the query page. */
    Browser WithUser(string database, string user)
    {
        var browser = new Browser(host);
        browser.Connect();
        browser.Query($"CREATE DATABASE [{database}]");
        browser.Query($"exec sp_addlogin '{user}', 'pw'");
        browser.Connect(database);
        // Each setup statement's output must lack the "Source: Core" text, so a setup problem
        // stops the test here rather than inside the page being tested.
        foreach (var sql in new[] { "CREATE TABLE [t1] ([a] [int] NULL)", "CREATE VIEW [v1] AS SELECT a FROM t1", "CREATE PROCEDURE [p1] AS SELECT 1" })
            Assert.DoesNotContain("Source: Core", browser.Query(sql));
        // This runs after the reconnect, so the login gets its user in the new database.
        browser.Query($"exec sp_grantdbaccess '{user}'");
        return browser;
    }

    [Fact]
    public void Users_lists_the_user_made_of_a_login()
    {
        var browser = WithUser("users", "una");
        Assert.Matches("EditUser.aspx\\?user=una\">una</a>\\s*</td><td>una</td><td>public", browser.Get("Users.aspx"));
    }

    [Fact]
    public void A_users_roles_are_ticked_saved_and_shown_again()
    {
        var browser = WithUser("roles", "rob");
        // A second user, abe, is made of sa and put in db_datareader, so rob's page must tick only
        // rob's own roles and not another user's.
        browser.Query("exec sp_grantdbaccess 'sa', 'abe'");
        browser.Query("exec sp_addrolemember 'db_datareader', 'abe'");
        browser.Get("EditUser.aspx?user=rob");
        Assert.Equal(new[] { "public" }, browser.Ticked("lchkRoles"));
        // Role boxes are posted by list position: $6 and $7 carry db_datareader and db_datawriter,
        // and public is still ticked afterwards without being posted.
        browser.Post(new() { ["lchkRoles$6"] = "db_datareader", ["lchkRoles$7"] = "db_datawriter", ["btnSave"] = "Save" });
        browser.Get("EditUser.aspx?user=rob");
        Assert.Equal(new[] { "public", "db_datareader", "db_datawriter" }, browser.Ticked("lchkRoles"));
        browser.Click("btnPermissions");
        Assert.Equal("UserPermissions.aspx?username=rob", browser.MainFrameTarget);
    }

    /// <summary>
    /// Reads each permission image button's name and picture, so
    /// name="dlPermissions$ctl02$ibtnSelect" with src images/permissions_checked.gif becomes
    /// ctl02$ibtnSelect=checked; the array keeps page order.
    /// </summary>
    string[] States(Browser browser) =>
        Regex.Matches(browser.Html, "name=\"dlPermissions\\$(ctl\\d+\\$ibtn\\w+)\"[^>]*src=\"images/permissions_(\\w+).gif\"").Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value).ToArray();

    [Fact]
    public void Permissions_step_through_grant_deny_and_none_and_are_saved()
    {
        var browser = WithUser("perms", "pam");
        browser.Get("UserPermissions.aspx?UserName=pam");
        Assert.All(States(browser), s => Assert.EndsWith("=unchecked", s));
        // Each click moves a button one step, from unchecked to checked to redx and back: Select
        // and Execute clicked once give checked, Insert twice gives redx, and Update three times
        // is back at unchecked.
        browser.ClickImage("dlPermissions$ctl02$ibtnSelect");
        browser.ClickImage("dlPermissions$ctl02$ibtnInsert");
        browser.ClickImage("dlPermissions$ctl02$ibtnInsert");
        browser.ClickImage("dlPermissions$ctl01$ibtnExecute");
        browser.ClickImage("dlPermissions$ctl03$ibtnUpdate");
        browser.ClickImage("dlPermissions$ctl03$ibtnUpdate");
        browser.ClickImage("dlPermissions$ctl03$ibtnUpdate");
        // The states are taken before saving, so the reload below must return every button, the
        // untouched ones too, in the same state and order.
        var chosen = States(browser);
        browser.Click("btnSave");
        Assert.Equal("EditUser.aspx?User=pam", browser.MainFrameTarget);
        browser.Get("UserPermissions.aspx?UserName=pam");
        Assert.Equal(chosen, States(browser));
        Assert.Contains("ctl01$ibtnExecute=checked", chosen);
        Assert.Contains("ctl02$ibtnSelect=checked", chosen);
        Assert.Contains("ctl02$ibtnInsert=redx", chosen);
        Assert.Contains("ctl03$ibtnUpdate=unchecked", chosen);
    }

    [Fact]
    public void Permissions_on_a_name_with_a_blank_are_saved_and_a_failed_save_shows_the_error()
    {
        // The doubled quote makes the login o'hara inside the SQL literals that WithUser builds.
        var browser = WithUser("perms2", "o''hara");
        browser.Query("CREATE TABLE [order items] ([a] [int] NULL)");
        browser.Get("UserPermissions.aspx?UserName=o'hara");
        browser.ClickImage("dlPermissions$ctl02$ibtnSelect");
        browser.Click("btnSave");
        Assert.Equal("EditUser.aspx?User=o%27hara", browser.MainFrameTarget);
        browser.Get("UserPermissions.aspx?UserName=o'hara");
        Assert.Contains("ctl02$ibtnSelect=checked", States(browser));
        // A second session does the drop, so browser still holds the permissions page and clicks
        // its Save again below, now naming a table that is gone.
        var other = new Browser(host);
        other.Connect("perms2");
        other.Query("DROP TABLE t1");
        Assert.Contains("Cannot find the object &#39;t1&#39;", browser.Click("btnSave"));
    }

    [Fact]
    public void Roles_lists_the_fixed_database_roles()
    {
        var browser = new Browser(host);
        browser.Connect();
        string html = browser.Get("Roles.aspx");
        foreach (var role in new[] { "public", "db_owner", "db_datareader", "db_denydatawriter" }) Assert.Contains(role, html);
    }
}

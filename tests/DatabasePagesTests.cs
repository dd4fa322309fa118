using System.Text.RegularExpressions;
using Xunit;

namespace SqlEntManager.Tests;

/* Tables, views and stored procedures of a database. */
[Collection("console")]
public class DatabasePagesTests(ConsoleHost host)
{
    /* A session on a new database of its own. */
    Browser InNewDatabase(string name, params string[] statements)
    {
        var browser = new Browser(host);
        browser.Connect();
        browser.Query($"CREATE DATABASE [{name}]");
        // Reconnecting with the new database as catalog makes the later pages work in it rather
        // than in master.
        browser.Connect(name);
        // A setup statement fails the test at once if its result page contains the text "Source:
        // Core", which the assertion treats as an error report.
        foreach (var sql in statements) Assert.DoesNotContain("Source: Core", browser.Query(sql));
        return browser;
    }

    /// <summary>
    /// Shared table: id is an identity counted from 1, title holds up to 20 characters, and qty
    /// defaults to 5; several tests rely on these values.
    /// </summary>
    const string Items = "CREATE TABLE items ([id] [int] IDENTITY (1,1) NOT NULL , [title] [nvarchar] (20) NULL , [qty] [int] NULL CONSTRAINT [DF_items_qty] DEFAULT (5) ) ON [PRIMARY]";

    [Fact]
    public void New_table_with_an_identity_and_a_default_shows_its_properties()
    {
        var browser = InNewDatabase("newtable");
        browser.Get("NewTable.aspx");
        // Each type change is its own auto-postback, as a changed dropdown would be, so that row's
        // extra fields exist before the final save; the assertions below show 56 ending up as int
        // and 231 as nvarchar.
        browser.Post(new() { ["dlFields$ctl00$cboTypeFR"] = "56" }, "dlFields$ctl00$cboTypeFR");
        browser.Post(new() { ["dlFields$ctl00$chkIdentityFR"] = "on" }, "dlFields$ctl00$chkIdentityFR");
        browser.Post(new() { ["dlFields$ctl01$cboType"] = "231" }, "dlFields$ctl01$cboType");
        browser.Post(new() { ["dlFields$ctl02$cboType"] = "56" }, "dlFields$ctl02$cboType");
        browser.Post(new()
        {
            ["txtTableName"] = "items", ["dlFields$ctl00$txtNameFR"] = "id", ["dlFields$ctl01$txtColName"] = "title", ["dlFields$ctl01$txtLength"] = "20",
            ["dlFields$ctl02$txtColName"] = "qty", ["dlFields$ctl02$txtDefault"] = "5", ["btnSave"] = "Save"
        });
        Assert.Equal("TableProperties.aspx?Table=items", browser.MainFrameTarget);
        string html = browser.Get("TableProperties.aspx?Table=items");
        Assert.Contains("Owner: dbo", html);
        // Cells run name, type, length, allows nulls, identity, default: id is int of length 4,
        // not null and identity.
        Assert.Matches(@"<td>id</td><td>int</td><td>4</td><td>&nbsp;</td><td><img src=""images/checkbox.gif""></td>", html);
        // nvarchar(20) shows length 40, its size in bytes at two per character.
        Assert.Matches(@"<td>title</td><td>nvarchar</td><td>40</td><td><img src=""images/checkbox.gif""></td><td>&nbsp;</td><td></td>", html);
        // The default typed as 5 is stored and shown back in parentheses.
        Assert.Matches(@"<td>qty</td><td>int</td><td>4</td><td><img src=""images/checkbox.gif""></td><td>&nbsp;</td><td>\(5\)</td>", html);
    }

    [Fact]
    public void New_table_takes_a_decimal_first_column()
    {
        var browser = InNewDatabase("decimals");
        browser.Get("NewTable.aspx");
        browser.Post(new() { ["dlFields$ctl00$cboTypeFR"] = "106" }, "dlFields$ctl00$cboTypeFR");
        browser.Post(new()
        {
            ["txtTableName"] = "prices", ["dlFields$ctl00$txtNameFR"] = "amount", ["dlFields$ctl00$txtPrecisionFR"] = "10", ["dlFields$ctl00$txtScaleFR"] = "2", ["btnSave"] = "Save"
        });
        Assert.Equal("TableProperties.aspx?Table=prices", browser.MainFrameTarget);
        Assert.Contains(">prices</a>", browser.Get("ListTables.aspx"));
        // sp_columns must show precision 10 and scale 2 with a length cell between them, whatever
        // that length is.
        Assert.Matches(@"<td>amount</td><td>decimal</td><td>10</td><td>\d+</td><td>2</td>", Regex.Replace(browser.Query("exec sp_columns prices"), @"\s+", ""));
    }

    [Fact]
    public void New_table_takes_its_name_as_typed_and_two_image_columns_and_shows_a_failure()
    {
        var browser = InNewDatabase("pictures");
        browser.Get("NewTable.aspx");
        // The name holds a space and an apostrophe that the page must quote, and no column is
        // given a type, so back shows as image.
        var table = new Dictionary<string, string> { ["txtTableName"] = "bob's pics", ["dlFields$ctl00$txtNameFR"] = "id", ["dlFields$ctl01$txtColName"] = "front", ["dlFields$ctl02$txtColName"] = "back", ["btnSave"] = "Save" };
        browser.Post(table);
        // %27 and + are the URL encodings of the apostrophe and the space.
        Assert.Equal("TableProperties.aspx?Table=bob%27s+pics", browser.MainFrameTarget);
        Assert.Matches(@"<td>back</td><td>image</td>", browser.Get("TableProperties.aspx?Table=bob%27s+pics"));
        browser.Get("NewTable.aspx");
        // Saving the same form again must report the duplicate name, with each apostrophe
        // HTML-encoded as &#39;.
        Assert.Contains("There is already an object named &#39;bob&#39;s pics&#39;", browser.Post(table));
    }

    [Fact]
    public void Inserted_rows_are_read_back_on_the_query_page()
    {
        var browser = InNewDatabase("inserts", Items);
        string html = browser.Get("InsertTableData.aspx?Table=items");
        Assert.Contains("value=\"Identity Column\"", html);
        // The insert form is prefilled with qty's default, so 5 is posted unchanged for the first
        // row.
        Assert.Equal("5", browser.Fields()["dlInsertData$ctl02$txtValue"]);
        browser.Post(new() { ["dlInsertData$ctl01$txtValue"] = "Pen", ["btnInsert"] = "Insert" });
        Assert.Equal("TableProperties.aspx?Table=items", browser.MainFrameTarget);
        browser.Get("InsertTableData.aspx?Table=items");
        browser.Post(new() { ["dlInsertData$ctl01$txtValue"] = "Ink", ["dlInsertData$ctl02$txtValue"] = "7", ["btnInsert"] = "Insert" });
        // Identity values 1 and 2 follow insert order: the first row kept the prefilled 5, the
        // second got the 7 typed.
        html = Regex.Replace(browser.Query("select id, title, qty from items order by id"), @"\s+", "");
        Assert.Contains("<td>1</td><td>Pen</td><td>5</td>", html);
        Assert.Contains("<td>2</td><td>Ink</td><td>7</td>", html);
        // A table name with an apostrophe must also survive the insert page and its redirect.
        browser.Query("CREATE TABLE [bob's] ([n] [int] NULL)");
        browser.Get("InsertTableData.aspx?Table=bob's");
        browser.Post(new() { ["dlInsertData$ctl00$txtValue"] = "1", ["btnInsert"] = "Insert" });
        Assert.Equal("TableProperties.aspx?Table=bob%27s", browser.MainFrameTarget);
        // Only Name is typed; At must come from getdate(), which the match checks as a yyyy-MM-dd
        // date running straight into an hh:mm time once spaces are gone.
        browser.Query("CREATE TABLE Ev ([ID] [int] IDENTITY (1,1) NOT NULL , [Name] [nvarchar] (20) NULL , [At] [datetime] NULL DEFAULT (getdate())) ON [PRIMARY]");
        browser.Get("InsertTableData.aspx?Table=Ev");
        browser.Post(new() { ["dlInsertData$ctl01$txtValue"] = "first", ["btnInsert"] = "Insert" });
        Assert.Matches(@"<td>first</td><td>\d{4}-\d\d-\d\d\d\d:\d\d", Regex.Replace(browser.Query("select * from Ev"), @"\s+", ""));
        Assert.Contains("Invalid object name &#39;nothere&#39;.", browser.Query("select * from nothere"));
    }

    [Fact]
    public void Design_selects_each_columns_type_and_a_new_type_sets_its_sizes()
    {
        var browser = InNewDatabase("design", Items);
        browser.Get("EditTable.aspx?Table=items");
        // Selected gives the marked options in page order; the id row adds none here, title and
        // qty give nvarchar and int.
        Assert.Equal(new[] { "nvarchar", "int" }, browser.Selected());
        // Choosing type 108 for qty posts back and must show length fixed at 17 and disabled, and
        // precision 38 left editable.
        string html = browser.Post(new() { ["dlColumns$ctl02$cboType"] = "108" }, "dlColumns$ctl02$cboType");
        Assert.Matches("value=\"17\" size=\"4\" name=\"dlColumns\\$ctl02\\$txtLength\" disabled=\"disabled\"", html);
        Assert.Matches("value=\"38\" size=\"4\" name=\"dlColumns\\$ctl02\\$txtPrecision\" id=", html);
    }

    [Fact]
    public void Dropping_a_table_takes_it_from_the_lists()
    {
        var browser = InNewDatabase("drops", Items);
        browser.Get("ListTables.aspx");
        // Posting the first row's link button opens that table's menu, which has a Properties
        // link.
        Assert.Contains("Properties</a>", browser.Post(new(), "dlTables$ctl00$ctl00"));
        browser.Get("TableProperties.aspx?Table=items");
        browser.ClickImage("ibtnDropTable");
        // After the drop the page sends the main frame to Default.aspx.
        Assert.Equal("Default.aspx", browser.MainFrameTarget);
        Assert.DoesNotContain(">items<", browser.Get("ListTables.aspx"));
    }

    [Fact]
    public void Views_are_made_listed_and_replaced_and_a_failed_replace_keeps_the_old_one()
    {
        // The row inserted here gets qty 5 from the default, which the view's last check reads
        // back.
        var browser = InNewDatabase("views", Items, "insert into items (title) values ('Pen')");
        browser.Get("EditView.aspx?View=");
        // A new view starts from a template text in the box.
        Assert.Equal("CREATE VIEW [VIEW NAME] AS", browser.Fields()["txtView"]);
        browser.Post(new() { ["txtView"] = "CREATE VIEW [stock] AS SELECT title FROM items", ["btnSave"] = "Save" });
        Assert.Equal("ListViews.aspx", browser.MainFrameTarget);
        Assert.Contains(">stock</a>", browser.Get("ListViews.aspx"));
        browser.Get("EditView.aspx?View=stock");
        Assert.Equal("CREATE VIEW [stock] AS SELECT title FROM items", browser.Fields()["txtView"]);
        // This replace succeeds and adds qty to the view.
        browser.Post(new() { ["txtView"] = "CREATE VIEW [stock] AS SELECT title, qty FROM items", ["btnSave"] = "Save" });
        browser.Get("EditView.aspx?View=stock");
        // Two replaces that fail, one on syntax and one on an unknown column, must each show their
        // error.
        Assert.Contains("Incorrect syntax near &#39;SELEC&#39;.", browser.Post(new() { ["txtView"] = "CREATE VIEW [stock] AS SELEC", ["btnSave"] = "Save" }));
        browser.Get("EditView.aspx?View=stock");
        Assert.Contains("Invalid column name &#39;cost&#39;.", browser.Post(new() { ["txtView"] = "CREATE VIEW [stock] AS SELECT cost FROM items", ["btnSave"] = "Save" }));
        // The view still returns title and qty, so the successful replace stands and neither
        // failed one dropped or altered it.
        Assert.Contains("<td>Pen</td><td>5</td>", Regex.Replace(browser.Query("select * from stock"), @"\s+", ""));
    }

    [Fact]
    public void Stored_procedures_are_made_listed_and_replaced_with_the_text_typed()
    {
        var browser = InNewDatabase("procs", Items);
        browser.Get("EditStoredProc.aspx?SP=");
        browser.Post(new() { ["txtSPText"] = "CREATE PROCEDURE [dbo].[stock] AS SELECT * FROM items", ["btnSave"] = "Save" });
        Assert.Equal("ListStoredProcs.aspx", browser.MainFrameTarget);
        Assert.Contains(">stock</a>", browser.Get("ListStoredProcs.aspx"));
        browser.Get("EditStoredProc.aspx?SP=stock");
        browser.Post(new() { ["txtSPText"] = "CREATE PROCEDURE [dbo].[stock] AS SELECT title FROM items", ["btnSave"] = "Save" });
        browser.Get("EditStoredProc.aspx?SP=stock");
        // The stored procedure shows the second text exactly as typed, so saving replaced the
        // first version.
        Assert.Equal("CREATE PROCEDURE [dbo].[stock] AS SELECT title FROM items", browser.Fields()["txtSPText"]);
    }

    [Fact]
    public void Database_home_lists_tables_views_and_procedures()
    {
        var browser = InNewDatabase("home", Items, "CREATE VIEW v1 AS SELECT title FROM items", "CREATE PROCEDURE p1 AS SELECT 1");
        string html = browser.Get("SetDatabase.aspx");
        foreach (var name in new[] { ">items</a>", ">v1</a>", ">p1</a>" }) Assert.Contains(name, html);
        // Posting the first entry's link in the tables list must answer with a link to the items
        // table's properties.
        Assert.Contains("TableProperties.aspx?Table=items", browser.Post(new(), "ucTables$MyDataList$ctl00$ctl00"));
    }
}

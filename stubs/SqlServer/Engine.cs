// Stand-in for Microsoft SQL Server: the statements and system procedures the console sends, on SQLite.
// One SQLite file per database in the data folder; master holds the server's tables and is attached to every database.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

class SqlError : Exception
{
    public int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

/* A result set (Names set) or a row count. */
class Result
{
    public string[] Names, Types;
    public List<object[]> Rows = new();
    public int Count = -1;
}

/* A client connection: its login, current database and SQLite connection. */
class Conn
{
    public string Login, Db;
    public SqliteConnection Sql;
    public bool InTransaction;
}

class Engine
{
    const RegexOptions IC = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    readonly string dataDir;
    readonly Dictionary<string, Func<Conn, List<string>, List<Result>>> procedures;

    const string DatabaseSchema = @"
CREATE TABLE sysobjects(id INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE, xtype TEXT, uid INT, crdate TEXT);
CREATE TABLE syscomments(id INT, text TEXT);
CREATE TABLE sysusers(uid INT PRIMARY KEY, name TEXT COLLATE NOCASE UNIQUE, issqlrole INT, loginname TEXT);
CREATE TABLE sysmembers(memberuid INT, groupuid INT, PRIMARY KEY(memberuid, groupuid));
CREATE TABLE sysprotects(id INT, uid INT, action INT, protecttype INT, PRIMARY KEY(id, uid, action));
INSERT INTO sysusers VALUES (0, 'public', 1, NULL), (1, 'dbo', 0, @login), (16384, 'db_owner', 1, NULL), (16385, 'db_accessadmin', 1, NULL),
 (16386, 'db_securityadmin', 1, NULL), (16387, 'db_ddladmin', 1, NULL), (16389, 'db_backupoperator', 1, NULL), (16390, 'db_datareader', 1, NULL),
 (16391, 'db_datawriter', 1, NULL), (16392, 'db_denydatareader', 1, NULL), (16393, 'db_denydatawriter', 1, NULL);
INSERT INTO sysmembers VALUES (1, 16384);";

    const string MasterSchema = @"
CREATE TABLE sysdatabases(dbid INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE UNIQUE, owner TEXT, crdate TEXT);
CREATE TABLE sysaltfiles(dbid INT, fileid INT, name TEXT, filename TEXT, size INT, maxsize TEXT, growth TEXT, usage TEXT);
CREATE TABLE syslogins(name TEXT COLLATE NOCASE PRIMARY KEY, password TEXT, dbname TEXT, language TEXT, createdate TEXT);
CREATE TABLE srvroles(name TEXT COLLATE NOCASE PRIMARY KEY, description TEXT);
CREATE TABLE srvrolemembers(role TEXT COLLATE NOCASE, member TEXT COLLATE NOCASE, PRIMARY KEY(role, member));
CREATE TABLE systypes(name TEXT, xtype INT, length INT, xprec INT, xscale INT, allownulls BIT);
CREATE TABLE syslanguages(langid INT, dateformat TEXT, datefirst INT, name TEXT COLLATE NOCASE, alias TEXT COLLATE NOCASE, months TEXT, shortmonths TEXT, days TEXT, lcid INT);
INSERT INTO sysdatabases VALUES (1, 'master', @login, datetime('now'));
INSERT INTO sysaltfiles VALUES (1, 1, 'master', 'master.mdf', 4096, 'Unlimited', '10%', 'data only'), (1, 2, 'mastlog', 'mastlog.ldf', 1024, 'Unlimited', '10%', 'log only');
INSERT INTO syslogins VALUES (@login, @password, 'master', 'us_english', datetime('now'));
INSERT INTO srvroles VALUES ('sysadmin', 'System Administrators'), ('securityadmin', 'Security Administrators'), ('serveradmin', 'Server Administrators'),
 ('setupadmin', 'Setup Administrators'), ('processadmin', 'Process Administrators'), ('diskadmin', 'Disk Administrators'),
 ('dbcreator', 'Database Creators'), ('bulkadmin', 'Bulk Insert Administrators');
INSERT INTO srvrolemembers VALUES ('sysadmin', @login);
INSERT INTO systypes VALUES ('image', 34, 16, 0, 0, 1), ('text', 35, 16, 0, 0, 1), ('uniqueidentifier', 36, 16, 0, 0, 1), ('tinyint', 48, 1, 3, 0, 1),
 ('smallint', 52, 2, 5, 0, 1), ('int', 56, 4, 10, 0, 1), ('smalldatetime', 58, 4, 16, 0, 1), ('real', 59, 4, 7, 0, 1), ('money', 60, 8, 19, 4, 1),
 ('datetime', 61, 8, 23, 3, 1), ('float', 62, 8, 15, 0, 1), ('ntext', 99, 16, 0, 0, 1), ('bit', 104, 1, 1, 0, 1), ('decimal', 106, 17, 38, 38, 1),
 ('numeric', 108, 17, 38, 38, 1), ('smallmoney', 122, 4, 10, 4, 1), ('bigint', 127, 8, 19, 0, 1), ('varbinary', 165, 8000, 0, 0, 1),
 ('varchar', 167, 8000, 0, 0, 1), ('binary', 173, 8000, 0, 0, 1), ('char', 175, 8000, 0, 0, 1), ('timestamp', 189, 8, 0, 0, 0),
 ('nvarchar', 231, 8000, 4000, 0, 1), ('nchar', 239, 8000, 4000, 0, 1), ('sysname', 231, 256, 128, 0, 0);
INSERT INTO syslanguages VALUES (0, 'mdy', 7, 'us_english', 'English', 'January,February,March,April,May,June,July,August,September,October,November,December', 'Jan,Feb,Mar,Apr,May,Jun,Jul,Aug,Sep,Oct,Nov,Dec', 'Monday,Tuesday,Wednesday,Thursday,Friday,Saturday,Sunday', 1033),
 (1, 'dmy', 1, 'Deutsch', 'German', 'Januar,Februar,März,April,Mai,Juni,Juli,August,September,Oktober,November,Dezember', 'Jan,Feb,Mär,Apr,Mai,Jun,Jul,Aug,Sep,Okt,Nov,Dez', 'Montag,Dienstag,Mittwoch,Donnerstag,Freitag,Samstag,Sonntag', 1031),
 (23, 'dmy', 1, 'British', 'British English', 'January,February,March,April,May,June,July,August,September,October,November,December', 'Jan,Feb,Mar,Apr,May,Jun,Jul,Aug,Sep,Oct,Nov,Dec', 'Monday,Tuesday,Wednesday,Thursday,Friday,Saturday,Sunday', 2057);";

    public Engine(string dataDir, string saPassword)
    {
        this.dataDir = dataDir;
        Directory.CreateDirectory(dataDir);
        if (!File.Exists(FileOf("master")))
            using (var c = OpenFile("master"))
                Schema(c, MasterSchema + DatabaseSchema, "sa", saPassword);
        // Unlike SQL Server, sp_stored_procedures here lists only procedures created in the
        // current database, never system ones, and always with owner dbo. sp_help needs an object
        // name and gives one result set, while SQL Server lists all objects when it has no name
        // and returns several sets for a table. sp_pkeys gives three columns instead of SQL
        // Server's six. Every SID column here is the hex of the login or user name, not a real
        // SID.
        procedures = new(StringComparer.OrdinalIgnoreCase)
        {
            ["sp_helpdb"] = HelpDb, ["sp_databases"] = (c, a) => One(Query(c, "SELECT d.name AS DATABASE_NAME, (SELECT SUM(size) FROM master.sysaltfiles f WHERE f.dbid = d.dbid) AS DATABASE_SIZE, NULL AS REMARKS FROM master.sysdatabases d ORDER BY d.name")),
            ["sp_helplogins"] = HelpLogins, ["sp_addlogin"] = AddLogin, ["sp_password"] = Password,
            ["sp_defaultdb"] = (c, a) => SetLogin(c, a, "dbname", Database(c, Arg(a, 1)) ?? throw new SqlError(15010, $"The database '{Arg(a, 1)}' does not exist. Supply a valid database name.")),
            ["sp_defaultlanguage"] = (c, a) => SetLogin(c, a, "language", Language(c, Arg(a, 1))),
            ["sp_helplanguage"] = (c, a) => One(Query(c, "SELECT langid, dateformat, datefirst, 0 AS upgrade, name, alias, months, shortmonths, days, lcid, 0 AS msglangid FROM master.syslanguages" + (Arg(a, 0) != null ? " WHERE name = @p0 OR alias = @p0" : "") + " ORDER BY langid", Arg(a, 0))),
            ["sp_helpsrvrole"] = (c, a) => One(Query(c, "SELECT name AS ServerRole, description AS Description FROM master.srvroles" + (Arg(a, 0) != null ? " WHERE name = @p0" : ""), Arg(a, 0))),
            ["sp_helpsrvrolemember"] = (c, a) => One(Query(c, "SELECT role AS ServerRole, member AS MemberName, hex(member) AS MemberSID FROM master.srvrolemembers" + (Arg(a, 0) != null ? " WHERE role = @p0" : "") + " ORDER BY role, member", Arg(a, 0))),
            ["sp_addsrvrolemember"] = (c, a) => ServerRoleMember(c, a, "INSERT OR IGNORE INTO master.srvrolemembers VALUES (@p1, @p0)"),
            ["sp_dropsrvrolemember"] = (c, a) => ServerRoleMember(c, a, "DELETE FROM master.srvrolemembers WHERE role = @p1 AND member = @p0"),
            ["sp_columns"] = Columns,
            ["sp_help"] = (c, a) => One(Query(c, "SELECT name AS Name, 'dbo' AS Owner, CASE xtype WHEN 'U' THEN 'user table' WHEN 'V' THEN 'view' ELSE 'stored procedure' END AS Type, crdate AS Created_datetime FROM sysobjects WHERE id = @p0", ObjectId(c, Arg(a, 0), null))),
            ["sp_pkeys"] = (c, a) => One(Query(c, "SELECT @p0 AS TABLE_NAME, name AS COLUMN_NAME, pk AS KEY_SEQ FROM pragma_table_info(@p0) WHERE pk > 0 ORDER BY pk", Arg(a, 0))),
            ["sp_helptext"] = HelpText,
            ["sp_stored_procedures"] = (c, a) => One(Query(c, "SELECT @p0 AS PROCEDURE_QUALIFIER, 'dbo' AS PROCEDURE_OWNER, name || ';1' AS PROCEDURE_NAME, -1 AS NUM_INPUT_PARAMS, -1 AS NUM_OUTPUT_PARAMS, -1 AS NUM_RESULT_SETS, NULL AS REMARKS, 2 AS PROCEDURE_TYPE FROM sysobjects WHERE xtype = 'P' ORDER BY name", c.Db)),
            ["sp_helpuser"] = HelpUser,
            ["sp_helprole"] = (c, a) => One(Query(c, "SELECT name AS RoleName, uid AS RoleId, 0 AS IsAppRole FROM sysusers WHERE issqlrole = 1 ORDER BY uid")),
            ["sp_helprolemember"] = (c, a) =>
            {
                if (Arg(a, 0) != null) Role(c, Arg(a, 0));
                return One(Query(c, "SELECT g.name AS DbRole, u.name AS MemberName, hex(u.name) AS MemberSID FROM sysmembers m JOIN sysusers g ON g.uid = m.groupuid JOIN sysusers u ON u.uid = m.memberuid" + (Arg(a, 0) != null ? " WHERE g.name = @p0" : "") + " ORDER BY g.uid, u.name", Arg(a, 0)));
            },
            ["sp_addrolemember"] = (c, a) => RoleMember(c, a, "INSERT OR IGNORE INTO sysmembers VALUES (@p1, @p0)"),
            ["sp_droprolemember"] = (c, a) => RoleMember(c, a, "DELETE FROM sysmembers WHERE groupuid = @p0 AND memberuid = @p1"),
            ["sp_grantdbaccess"] = GrantDbAccess,
        };
    }

    string FileOf(string db) => Path.Combine(dataDir, db + ".db");

    SqliteConnection OpenFile(string db)
    {
        var c = new SqliteConnection("Data Source=" + FileOf(db) + ";Pooling=False");
        c.Open();
        c.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
        Run(c, null, "PRAGMA journal_mode=WAL");
        if (db != "master") Run(c, null, "ATTACH DATABASE @p0 AS master", FileOf("master"));
        return c;
    }

    static SqliteCommand Command(SqliteConnection c, Conn conn, string sql, object[] args, IDictionary<string, object> named = null)
    {
        if (conn?.Db.Equals("master", StringComparison.OrdinalIgnoreCase) == true) sql = Regex.Replace(sql, @"\bmaster\.", "main.", RegexOptions.IgnoreCase);
        var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
        if (named != null) foreach (var p in named) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
        return cmd;
    }

    static int Run(SqliteConnection c, Conn conn, string sql, params object[] args)
    {
        using var cmd = Command(c, conn, sql, args);
        return cmd.ExecuteNonQuery();
    }

    /* The system tables of a new master or database, owned by the login given. */
    static void Schema(SqliteConnection c, string sql, string login, string password = "") =>
        Run(c, null, sql.Replace("@login", "@p0").Replace("@password", "@p1"), login, password);

    int Exec(Conn c, string sql, params object[] args) => Run(c.Sql, c, sql, args);
    object Scalar(Conn c, string sql, params object[] args) { using var cmd = Command(c.Sql, c, sql, args); return cmd.ExecuteScalar(); }
    Result Query(Conn c, string sql, params object[] args) => Read(Command(c.Sql, c, sql, args)).First();

    /* Every statement's result set or row count. */
    static List<Result> Read(SqliteCommand cmd)
    {
        var results = new List<Result>();
        using (cmd)
        using (var r = cmd.ExecuteReader())
            do
            {
                if (r.FieldCount == 0) { results.Add(new Result { Count = r.RecordsAffected }); continue; }
                var res = new Result { Names = new string[r.FieldCount], Types = new string[r.FieldCount] };
                for (int i = 0; i < r.FieldCount; i++) { res.Names[i] = r.GetName(i); res.Types[i] = r.GetDataTypeName(i); }
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    r.GetValues(row);
                    res.Rows.Add(row);
                }
                results.Add(res);
            } while (r.NextResult());
        return results;
    }

    static List<Result> One(Result r) => new() { r };
    static List<Result> None() => new() { new Result() };
    static string Arg(List<string> a, int i) => i < a.Count ? a[i] : null;

    public Conn Login(string login, string password, string db)
    {
        using var master = OpenFile("master");
        var m = new Conn { Db = "master", Sql = master };
        var row = Query(m, "SELECT name, password, dbname FROM syslogins WHERE name = @p0", login).Rows.FirstOrDefault();
        // Passwords are stored and compared as plain text in syslogins, whereas SQL Server stores
        // only a hash.
        if (row == null || (string)row[1] != password) throw new SqlError(18456, $"Login failed for user '{login}'.");
        if (string.IsNullOrEmpty(db)) db = (string)row[2];
        string name = Database(m, db) ?? throw new SqlError(4060, $"Cannot open database \"{db}\" requested by the login. The login failed.");
        return new Conn { Login = (string)row[0], Db = name, Sql = OpenFile(name) };
    }

    string Database(Conn c, string name) => (string)Scalar(c, "SELECT name FROM master.sysdatabases WHERE name = @p0", name);

    public void Begin(Conn c) { if (!c.InTransaction) Exec(c, "BEGIN"); c.InTransaction = true; }
    public void Commit(Conn c) { if (c.InTransaction) Exec(c, "COMMIT"); c.InTransaction = false; }
    public void Rollback(Conn c) { if (c.InTransaction) Exec(c, "ROLLBACK"); c.InTransaction = false; }

    const string Name = @"(?:\[?\w+\]?\.)?(\[(?:[^\]]|\]\])+\]|[\w#@$]+)";
    static string Unquote(string n) => n.StartsWith("[") ? n.Substring(1, n.Length - 2).Replace("]]", "]") : n;
    static string Quote(string n) => "[" + n.Replace("]", "]]") + "]";

    /* T-SQL literals and names read the SQLite way. */
    static string Translate(string sql) => Regex.Replace(Regex.Replace(sql, @"\bN'", "'"), @"\b(\w+)\.\.", "$1.");

    public List<Result> Execute(Conn c, string sql, IDictionary<string, object> parameters)
    {
        try
        {
            return Dispatch(c, sql.Trim().TrimEnd(';').Trim(), parameters);
        }
        catch (SqliteException e)
        {
            var missing = Regex.Match(e.Message, @"no such (?:table|view): (?:\w+\.)?([^'\s]+)");
            var syntax = Regex.Match(e.Message, "near \"(.*?)\": syntax error");
            var column = Regex.Match(e.Message, @"no such column: (?:\w+\.)?([^'\s]+)");
            throw missing.Success ? new SqlError(208, $"Invalid object name '{missing.Groups[1].Value}'.")
                : column.Success ? new SqlError(207, $"Invalid column name '{column.Groups[1].Value}'.")
                : syntax.Success ? new SqlError(102, $"Incorrect syntax near '{syntax.Groups[1].Value}'.") : new SqlError(50000, e.Message.Replace("SQLite Error", "Error"));
        }
    }

    List<Result> Dispatch(Conn c, string sql, IDictionary<string, object> parameters)
    {
        Match m;
        // Only names in the procedures table are run, so EXEC of a procedure made with CREATE
        // PROCEDURE goes to SQLite as plain text and fails, unlike SQL Server, which runs it.
        if ((m = Regex.Match(sql, @"^(?:exec(?:ute)?\s+)?(?:\[?dbo\]?\.)?\[?(sp_\w+)\]?(?:\s+(.*))?$", IC)).Success && procedures.TryGetValue(m.Groups[1].Value, out var proc))
            return proc(c, Arguments(m.Groups[2].Value));
        if ((m = Regex.Match(sql, @"^CREATE\s+DATABASE\s+" + Name + @"(.*)$", IC)).Success) return CreateDatabase(c, Unquote(m.Groups[1].Value), m.Groups[2].Value);
        if ((m = Regex.Match(sql, @"^DROP\s+DATABASE\s+" + Name + "$", IC)).Success) return DropDatabase(c, Unquote(m.Groups[1].Value));
        if ((m = Regex.Match(sql, @"^CREATE\s+TABLE\s+" + Name + @"\s*\((.*)\)(?:\s*ON\s+\[?\w+\]?)?(?:\s*TEXTIMAGE_ON\s+\[?\w+\]?)?$", IC)).Success) return CreateTable(c, Unquote(m.Groups[1].Value), m.Groups[2].Value);
        if ((m = Regex.Match(sql, @"^CREATE\s+(VIEW|PROC|PROCEDURE)\s+" + Name + @"\s*(.*?)$", IC)).Success) return CreateModule(c, m.Groups[1].Value.ToUpperInvariant() == "VIEW" ? "V" : "P", Unquote(m.Groups[2].Value), m.Groups[3].Value, sql);
        if ((m = Regex.Match(sql, @"^DROP\s+(TABLE|VIEW|PROC|PROCEDURE)\s+" + Name + "$", IC)).Success) return Drop(c, m.Groups[1].Value.ToLowerInvariant(), Unquote(m.Groups[2].Value));
        if ((m = Regex.Match(sql, @"^(GRANT|DENY|REVOKE)\s+(\w+)\s+ON\s+" + Name + @"\s+(?:TO|FROM)\s+" + Name + "$", IC)).Success)
            return Permission(c, m.Groups[1].Value.ToUpperInvariant(), m.Groups[2].Value, Unquote(m.Groups[3].Value), Unquote(m.Groups[4].Value));
        return Read(Command(c.Sql, c, Translate(sql), Array.Empty<object>(), parameters));
    }

    /* The literal arguments of a procedure call: 'text', N'text', numbers, null. */
    static List<string> Arguments(string text)
    {
        var args = new List<string>();
        foreach (Match m in Regex.Matches(text, @"\s*(?:N?'((?:[^']|'')*)'|(null)|([^,\s]+))\s*(?:,|$)", IC))
            args.Add(m.Groups[1].Success ? m.Groups[1].Value.Replace("''", "'") : m.Groups[2].Success ? null : m.Groups[3].Value);
        return args;
    }

    bool IsSysAdmin(Conn c) => Scalar(c, "SELECT 1 FROM master.srvrolemembers WHERE role = 'sysadmin' AND member = @p0", c.Login) != null;

    /// <summary>
    /// No caller permission is checked here for creating or dropping a database, adding logins or
    /// changing role members, unlike SQL Server, which requires the matching server or database
    /// permission.
    /// </summary>
    List<Result> CreateDatabase(Conn c, string name, string rest)
    {
        if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) throw new SqlError(102, $"Incorrect syntax near '{name}'.");
        if (Database(c, name) != null) throw new SqlError(1801, $"Database '{name}' already exists.");
        var log = Regex.Match(rest, @"\bLOG\s+ON\b", IC);
        var files = Regex.Matches(rest, @"\(([^()]*)\)").Select(f => (Spec: f.Groups[1].Value, Log: log.Success && f.Index > log.Index)).ToList();
        if (files.All(f => f.Log)) files.Insert(0, (name, false));
        if (!files.Any(f => f.Log)) files.Add((name + "_log", true));
        using (var db = new SqliteConnection("Data Source=" + FileOf(name) + ";Pooling=False"))
        {
            db.Open();
            Schema(db, DatabaseSchema, c.Login);
        }
        long dbid = (long)Scalar(c, "SELECT MAX(dbid) + 1 FROM master.sysdatabases");
        Exec(c, "INSERT INTO master.sysdatabases VALUES (@p0, @p1, @p2, datetime('now'))", dbid, name, c.Login);
        int fileid = 1;
        foreach (var (spec, isLog) in files)
        {
            string Option(string key) { var o = Regex.Match(spec, key + @"\s*=\s*(?:N?'((?:[^']|'')*)'|([\w.%]+))", IC); return !o.Success ? null : o.Groups[1].Success ? o.Groups[1].Value.Replace("''", "'") : o.Groups[2].Value; }
            string Size(string s, string unlimited) => s == null ? unlimited : s.EndsWith("%") ? s : Kb(s) + " KB";
            Exec(c, "INSERT INTO master.sysaltfiles VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", dbid, fileid++, Option("NAME") ?? name + (isLog ? "_log" : ""),
                Option("FILENAME") ?? name + (isLog ? "_log.ldf" : ".mdf"), Option("SIZE") == null ? 1024 : Kb(Option("SIZE")),
                Size(Option("MAXSIZE"), "Unlimited"), Size(Option("FILEGROWTH"), "10%"), isLog ? "log only" : "data only");
        }
        return None();
    }

    /* A size in KB; SQL Server reads a plain number as MB. */
    static long Kb(string s)
    {
        var m = Regex.Match(s, @"^(\d+(?:\.\d+)?)\s*(KB|MB|GB|TB)?$", IC);
        if (!m.Success) throw new SqlError(102, $"Incorrect syntax near '{s}'.");
        double v = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
        return (long)(v * (m.Groups[2].Value.ToUpperInvariant() switch { "KB" => 1, "GB" => 1024 * 1024, "TB" => 1024.0 * 1024 * 1024, _ => 1024 }));
    }

    List<Result> DropDatabase(Conn c, string name)
    {
        string db = Database(c, name);
        // Only the caller's own current database is refused; SQL Server also refuses to drop a
        // database that any other session is using.
        if (db == null || db.Equals("master", StringComparison.OrdinalIgnoreCase) || db.Equals(c.Db, StringComparison.OrdinalIgnoreCase))
            throw new SqlError(3701, $"Cannot drop the database '{name}', because it does not exist or you do not have permission.");
        Exec(c, "DELETE FROM master.sysaltfiles WHERE dbid = (SELECT dbid FROM master.sysdatabases WHERE name = @p0)", db);
        Exec(c, "DELETE FROM master.sysdatabases WHERE name = @p0", db);
        foreach (var suffix in new[] { "", "-wal", "-shm" }) File.Delete(FileOf(db) + suffix);
        return None();
    }

    List<Result> HelpDb(Conn c, List<string> a)
    {
        string name = Arg(a, 0);
        // compatibility_level is always 80 and status always ONLINE here, whereas SQL Server
        // reports each database's own values.
        var dbs = Query(c, "SELECT d.name, printf('%9.2f MB', (SELECT SUM(size) FROM master.sysaltfiles f WHERE f.dbid = d.dbid) / 1024.0) AS db_size, d.owner, d.dbid, d.crdate AS created, 'Status=ONLINE' AS status, 80 AS compatibility_level FROM master.sysdatabases d" + (name != null ? " WHERE d.name = @p0" : "") + " ORDER BY d.name", name);
        if (name == null) return One(dbs);
        if (dbs.Rows.Count == 0) throw new SqlError(15010, $"The database '{name}' does not exist. Supply a valid database name.");
        return new() { dbs, Query(c, "SELECT name, fileid, filename, CASE usage WHEN 'data only' THEN 'PRIMARY' END AS filegroup, size || ' KB' AS size, maxsize, growth, usage FROM master.sysaltfiles WHERE dbid = @p0 ORDER BY fileid", dbs.Rows[0][3]) };
    }

    string Login(Conn c, string name) => (string)Scalar(c, "SELECT name FROM master.syslogins WHERE name = @p0", name ?? c.Login) ?? throw new SqlError(15007, $"'{name}' is not a valid login or you do not have permission.");

    string Language(Conn c, string name) => (string)Scalar(c, "SELECT name FROM master.syslanguages WHERE name = @p0 OR alias = @p0", name) ?? throw new SqlError(15033, $"'{name}' is not a valid official language name.");

    List<Result> HelpLogins(Conn c, List<string> a)
    {
        if (Arg(a, 0) != null) Login(c, Arg(a, 0));
        // This gives a single result set, whereas SQL Server's sp_helplogins returns two.
        return One(Query(c, "SELECT name AS LoginName, hex(name) AS SID, dbname AS DefDBName, language AS DefLangName, 'yes' AS AUser, 'no' AS ARemote FROM master.syslogins" + (Arg(a, 0) != null ? " WHERE name = @p0" : "") + " ORDER BY name", Arg(a, 0)));
    }

    List<Result> AddLogin(Conn c, List<string> a)
    {
        string name = Arg(a, 0);
        if (string.IsNullOrEmpty(name)) throw new SqlError(15007, "'' is not a valid login or you do not have permission.");
        if (Scalar(c, "SELECT 1 FROM master.syslogins WHERE name = @p0", name) != null) throw new SqlError(15025, $"The server principal '{name}' already exists.");
        string db = Database(c, Arg(a, 2) ?? "master") ?? throw new SqlError(15010, $"The database '{Arg(a, 2)}' does not exist. Supply a valid database name.");
        Exec(c, "INSERT INTO master.syslogins VALUES (@p0, @p1, @p2, @p3, datetime('now'))", name, Arg(a, 1) ?? "", db, Language(c, Arg(a, 3) ?? "us_english"));
        return None();
    }

    List<Result> Password(Conn c, List<string> a)
    {
        string login = Login(c, Arg(a, 2));
        if (!IsSysAdmin(c) && (!login.Equals(c.Login, StringComparison.OrdinalIgnoreCase) || (string)Scalar(c, "SELECT password FROM master.syslogins WHERE name = @p0", login) != (Arg(a, 0) ?? "")))
            throw new SqlError(15211, "Old (current) password incorrect for user. The password was not changed.");
        Exec(c, "UPDATE master.syslogins SET password = @p1 WHERE name = @p0", login, Arg(a, 1) ?? "");
        return None();
    }

    List<Result> SetLogin(Conn c, List<string> a, string column, string value)
    {
        Exec(c, $"UPDATE master.syslogins SET {column} = @p1 WHERE name = @p0", Login(c, Arg(a, 0)), value);
        return None();
    }

    List<Result> ServerRoleMember(Conn c, List<string> a, string sql)
    {
        string login = Login(c, Arg(a, 0));
        string role = (string)Scalar(c, "SELECT name FROM master.srvroles WHERE name = @p0", Arg(a, 1)) ?? throw new SqlError(15402, $"'{Arg(a, 1)}' is not a fixed server role.");
        Exec(c, sql, login, role);
        return None();
    }

    long ObjectId(Conn c, string name, string types) =>
        (long?)Scalar(c, "SELECT id FROM sysobjects WHERE name = @p0" + (types != null ? " AND xtype IN (" + types + ")" : ""), name)
        ?? throw new SqlError(15009, $"The object '{name}' does not exist in database '{c.Db}'.");

    void NewObjectName(Conn c, string name)
    {
        if (Scalar(c, "SELECT 1 FROM sysobjects WHERE name = @p0", name) != null) throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
    }

    /* CREATE TABLE as SQL Server takes it: one trailing comma, the types unbracketed, IDENTITY kept in the declared type and numbered by a trigger. */
    List<Result> CreateTable(Conn c, string name, string body)
    {
        NewObjectName(c, name);
        body = Regex.Replace(Regex.Replace(Translate(body), @",\s*$", ""), @"(\[[^\]]+\]\s*)\[(\w+)\]", "$1$2");
        var identities = Regex.Matches(body, @"(\[[^\]]+\])\s*\w+\s*(?:\(\s*\d+\s*(?:,\s*\d+\s*)?\))?\s*IDENTITY\s*\(\s*(-?\d+)\s*,\s*(-?\d+)\s*\)", IC).ToList();
        body = Regex.Replace(body, @"IDENTITY\s*\(\s*(-?\d+)\s*,\s*(-?\d+)\s*\)(\s*NOT\s+NULL)?", "identity($1,$2)", IC);
        Exec(c, $"CREATE TABLE {Quote(name)} ({body})");
        foreach (var id in identities)
        {
            string col = id.Groups[1].Value, seed = id.Groups[2].Value, step = id.Groups[3].Value;
            // The trigger numbers a row as the column's MAX plus the step, so after the highest
            // rows are deleted their values are issued again, which SQL Server's IDENTITY does not
            // do on its own.
            Exec(c, $"CREATE TRIGGER {Quote(name + "_identity")} AFTER INSERT ON {Quote(name)} WHEN NEW.{col} IS NULL BEGIN " +
                $"UPDATE {Quote(name)} SET {col} = (SELECT IFNULL(MAX({col}) + ({step}), {seed}) FROM {Quote(name)}) WHERE rowid = NEW.rowid; END");
        }
        Exec(c, "INSERT INTO sysobjects (name, xtype, uid, crdate) VALUES (@p0, 'U', 1, datetime('now'))", name);
        return None();
    }

    /* A view is read once, for no rows, so that a missing table or column refuses it as SQL Server does. */
    List<Result> CreateModule(Conn c, string type, string name, string rest, string text)
    {
        NewObjectName(c, name);
        // A procedure's text is only stored here, never parsed or run, unlike SQL Server, which
        // parses it on CREATE.
        if (type == "V")
        {
            var select = Regex.Match(rest, @"^(?:\([^)]*\)\s*)?AS\s+(.*)$", IC);
            if (!select.Success) throw new SqlError(156, "Incorrect syntax near the keyword 'AS'.");
            Exec(c, $"CREATE VIEW {Quote(name)} AS {Translate(select.Groups[1].Value)}");
            try { Query(c, $"SELECT * FROM {Quote(name)} WHERE 0"); }
            catch (SqliteException) { Exec(c, $"DROP VIEW {Quote(name)}"); throw; }
        }
        Exec(c, "INSERT INTO sysobjects (name, xtype, uid, crdate) VALUES (@p0, @p1, 1, datetime('now'))", name, type);
        Exec(c, "INSERT INTO syscomments VALUES (last_insert_rowid(), @p0)", text);
        return None();
    }

    List<Result> Drop(Conn c, string kind, string name)
    {
        string type = kind == "table" ? "U" : kind == "view" ? "V" : "P";
        var id = Scalar(c, "SELECT id FROM sysobjects WHERE name = @p0 AND xtype = @p1", name, type)
            ?? throw new SqlError(3701, $"Cannot drop the {(type == "P" ? "procedure" : kind)} '{name}', because it does not exist or you do not have permission.");
        if (type != "P") Exec(c, $"DROP {(type == "U" ? "TABLE" : "VIEW")} {Quote(name)}");
        foreach (var table in new[] { "sysobjects", "syscomments", "sysprotects" }) Exec(c, $"DELETE FROM {table} WHERE id = @p0", id);
        return None();
    }

    List<Result> HelpText(Conn c, List<string> a)
    {
        var text = (string)Scalar(c, "SELECT text FROM syscomments WHERE id = (SELECT id FROM sysobjects WHERE name = @p0)", Arg(a, 0))
            ?? throw new SqlError(15197, $"There is no text for object '{Arg(a, 0)}'.");
        var r = new Result { Names = new[] { "Text" }, Types = new[] { "nvarchar" } };
        foreach (Match line in Regex.Matches(text, @"[^\n]*\n|[^\n]+$")) r.Rows.Add(new object[] { line.Value });
        return One(r);
    }

    /* The columns as SQL Server describes them, from the declared types and master's systypes. */
    List<Result> Columns(Conn c, List<string> a)
    {
        var r = new Result
        {
            Names = new[] { "TABLE_QUALIFIER", "TABLE_OWNER", "TABLE_NAME", "COLUMN_NAME", "TYPE_NAME", "PRECISION", "LENGTH", "SCALE", "NULLABLE", "COLUMN_DEF", "ORDINAL_POSITION" },
            Types = new[] { "nvarchar", "nvarchar", "nvarchar", "nvarchar", "nvarchar", "int", "int", "int", "int", "nvarchar", "int" }
        };
        if (Scalar(c, "SELECT 1 FROM sysobjects WHERE name = @p0 AND xtype IN ('U', 'V')", Arg(a, 0)) == null) return One(r);
        foreach (var col in Query(c, "SELECT cid, name, type, [notnull], dflt_value FROM pragma_table_info(@p0) ORDER BY cid", Arg(a, 0)).Rows)
        {
            var t = Regex.Match((string)col[2], @"^(\w+)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?\s*(identity)?", IC);
            string type = t.Groups[1].Value.ToLowerInvariant();
            var sys = Query(c, "SELECT length, xprec, xscale FROM master.systypes WHERE name = @p0", type).Rows.FirstOrDefault() ?? new object[] { 0L, 0L, 0L };
            long length = (long)sys[0], precision = (long)sys[1], scale = (long)sys[2];
            if (t.Groups[2].Success && type.Contains("char") || type.Contains("binary")) { precision = long.Parse(t.Groups[2].Success ? t.Groups[2].Value : "1"); length = precision * (type.StartsWith("n") ? 2 : 1); }
            else if (t.Groups[2].Success) { precision = long.Parse(t.Groups[2].Value); scale = t.Groups[3].Success ? long.Parse(t.Groups[3].Value) : 0; }
            string def = col[4] as string;
            if (def != null && !(def.StartsWith("(") && def.EndsWith(")"))) def = "(" + def + ")";
            bool identity = t.Groups[4].Success;
            r.Rows.Add(new object[] { c.Db, "dbo", Arg(a, 0), col[1], type + (identity ? " identity" : ""), precision, length, scale, identity || (long)col[3] != 0 ? 0 : 1, def, (long)col[0] + 1 });
        }
        return One(r);
    }

    List<Result> HelpUser(Conn c, List<string> a)
    {
        string name = Arg(a, 0);
        var r = Query(c, "SELECT u.name AS UserName, COALESCE((SELECT g.name FROM sysmembers m JOIN sysusers g ON g.uid = m.groupuid WHERE m.memberuid = u.uid ORDER BY g.uid LIMIT 1), 'public') AS GroupName, " +
            "u.loginname AS LoginName, l.dbname AS DefDBName, u.uid AS UserID, hex(u.name) AS SID FROM sysusers u LEFT JOIN master.syslogins l ON l.name = u.loginname WHERE u.issqlrole = 0" +
            (name != null ? " AND u.name = @p0" : "") + " ORDER BY u.name", name);
        if (name != null && r.Rows.Count == 0) throw new SqlError(15198, $"The name supplied ({name}) is not a user, role, or aliased login.");
        return One(r);
    }

    long Role(Conn c, string name) => (long?)Scalar(c, "SELECT uid FROM sysusers WHERE name = @p0 AND issqlrole = 1", name) ?? throw new SqlError(15014, $"The role '{name}' does not exist in the current database.");
    long User(Conn c, string name) => (long?)Scalar(c, "SELECT uid FROM sysusers WHERE name = @p0", name) ?? throw new SqlError(15410, $"User or role '{name}' does not exist in this database.");

    List<Result> RoleMember(Conn c, List<string> a, string sql)
    {
        Exec(c, sql, Role(c, Arg(a, 0)), User(c, Arg(a, 1)));
        return None();
    }

    List<Result> GrantDbAccess(Conn c, List<string> a)
    {
        string login = Login(c, Arg(a, 0) ?? ""), name = Arg(a, 1) ?? login;
        if (Scalar(c, "SELECT 1 FROM sysusers WHERE name = @p0", name) != null) throw new SqlError(15023, $"User, group, or role '{name}' already exists in the current database.");
        Exec(c, "INSERT INTO sysusers VALUES ((SELECT MAX(uid) + 1 FROM sysusers WHERE uid < 16384), @p0, 0, @p1)", name, login);
        return None();
    }

    static readonly Dictionary<string, int> Actions = new(StringComparer.OrdinalIgnoreCase)
    { ["SELECT"] = 193, ["INSERT"] = 195, ["DELETE"] = 196, ["UPDATE"] = 197, ["REFERENCES"] = 26, ["EXECUTE"] = 224, ["EXEC"] = 224 };

    /* GRANT and DENY keep a row in sysprotects (205 grant, 206 deny); REVOKE removes it. */
    List<Result> Permission(Conn c, string verb, string right, string objectName, string userName)
    {
        if (!Actions.TryGetValue(right, out int action)) throw new SqlError(102, $"Incorrect syntax near '{right}'.");
        var id = Scalar(c, "SELECT id FROM sysobjects WHERE name = @p0", objectName) ?? throw new SqlError(15151, $"Cannot find the object '{objectName}', because it does not exist or you do not have permission.");
        var uid = Scalar(c, "SELECT uid FROM sysusers WHERE name = @p0", userName) ?? throw new SqlError(15151, $"Cannot find the user '{userName}', because it does not exist or you do not have permission.");
        if (verb == "REVOKE") Exec(c, "DELETE FROM sysprotects WHERE id = @p0 AND uid = @p1 AND action = @p2", id, uid, action);
        else Exec(c, "INSERT OR REPLACE INTO sysprotects VALUES (@p0, @p1, @p2, @p3)", id, uid, action, verb == "GRANT" ? 205 : 206);
        return None();
    }
}

// Stand-in for Microsoft SQL Server, so that the console runs and is tested where no SQL Server can.
// It speaks TDS 7.4 on 127.0.0.1 to a real SqlClient and keeps its databases in SQLite files (Engine.cs).
// Start: dotnet run -- --port 1433 --data <folder> --sa-password <password>
using System.Net;
using System.Net.Sockets;
using System.Text;

int port = 1433;
string data = "data", saPassword = "sa";
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--data") data = args[i + 1];
    else if (args[i] == "--sa-password") saPassword = args[i + 1];
}
var engine = new Engine(Path.GetFullPath(data), saPassword);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port);
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new TdsSession(client, engine).Run());
}

/* Builds the tokens of a TDS answer. */
class TdsWriter
{
    public MemoryStream Buffer = new MemoryStream();
    public void U8(int v) => Buffer.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) => Buffer.Write(BitConverter.GetBytes(v));
    public void I64(long v) => Buffer.Write(BitConverter.GetBytes(v));
    public void Bytes(byte[] b) => Buffer.Write(b);
    public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /* A token whose body follows its USHORT length. */
    public void Token(int token, Action<TdsWriter> body)
    {
        var w = new TdsWriter();
        body(w);
        U8(token);
        U16((int)w.Buffer.Length);
        Bytes(w.Buffer.ToArray());
    }

    public void EnvChange(int type, byte[] newValue, byte[] oldValue) => Token(0xE3, w =>
    {
        w.U8(type);
        w.U8(newValue.Length); w.Bytes(newValue);
        w.U8(oldValue.Length); w.Bytes(oldValue);
    });

    public void EnvChange(int type, string newValue, string oldValue) => Token(0xE3, w =>
    {
        w.U8(type); w.BVarChar(newValue); w.BVarChar(oldValue);
    });

    public void Error(SqlError e) => Token(0xAA, w =>
    {
        w.I32(e.Number); w.U8(1); w.U8(16);
        w.UsVarChar(e.Message); w.BVarChar("SQLSTANDIN"); w.BVarChar(""); w.I32(1);
    });

    public void Done(int token, int status, long rows)
    {
        U8(token); U16(status); U16(0xC1); I64(rows);
    }

    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    /* COLMETADATA and ROW tokens of a result set; a column is int, bit, float or nvarchar. */
    public void Result(Result r)
    {
        int n = r.Names.Length;
        var kinds = new char[n];
        var plp = new bool[n];
        U8(0x81); U16(n);
        for (int c = 0; c < n; c++)
        {
            var values = r.Rows.Select(row => row[c]).Where(v => v != null && v is not DBNull).ToList();
            string decl = (r.Types[c] ?? "").ToLowerInvariant();
            // Columns go out only as bit, int, bigint, float or nvarchar, so decimal, money or
            // datetime values reach the client as float or text, unlike SQL Server, which sends
            // each column's own type.
            kinds[c] = decl.Contains("bit") ? 'b'
                : decl.Contains("int") ? (values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue)) ? 'l' : 'i')
                : decl.Contains("real") || decl.Contains("floa") || decl.Contains("doub") || decl.Contains("dec") || decl.Contains("numeric") || decl.Contains("money") ? 'f'
                : decl != "" ? 's'
                : values.Count > 0 && values.All(v => v is long) ? 'l'
                : values.Count > 0 && values.All(v => v is double || v is long) ? 'f' : 's';
            I32(0); U16(1);
            switch (kinds[c])
            {
                case 'b': U8(0x68); U8(1); break;
                case 'i': U8(0x26); U8(4); break;
                case 'l': U8(0x26); U8(8); break;
                case 'f': U8(0x6D); U8(8); break;
                default:
                    plp[c] = values.Any(v => Text(v).Length > 4000);
                    U8(0xE7); U16(plp[c] ? 0xFFFF : 8000); Bytes(Collation); break;
            }
            BVarChar(r.Names[c]);
        }
        foreach (var row in r.Rows)
        {
            U8(0xD1);
            for (int c = 0; c < n; c++)
            {
                object v = row[c];
                bool isNull = v == null || v is DBNull;
                switch (kinds[c])
                {
                    case 'b': if (isNull) U8(0); else { U8(1); U8(Convert.ToDouble(v) != 0 ? 1 : 0); } break;
                    case 'i': if (isNull) U8(0); else { U8(4); I32(Convert.ToInt32(v)); } break;
                    case 'l': if (isNull) U8(0); else { U8(8); I64(Convert.ToInt64(v)); } break;
                    case 'f': if (isNull) U8(0); else { U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); } break;
                    default:
                        byte[] b = isNull ? null : Encoding.Unicode.GetBytes(Text(v));
                        if (!plp[c]) { if (isNull) U16(0xFFFF); else { U16(b.Length); Bytes(b); } }
                        else if (isNull) I64(-1);
                        else { I64(b.Length); if (b.Length > 0) { I32(b.Length); Bytes(b); } I32(0); }
                        break;
                }
            }
        }
    }

    static string Text(object v) => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
}

/* One client connection: reads its requests and answers them. */
class TdsSession
{
    readonly TcpClient client;
    readonly Stream stream;
    readonly Engine engine;
    Conn conn;
    long transactionId;

    public TdsSession(TcpClient client, Engine engine)
    {
        this.client = client;
        this.stream = client.GetStream();
        this.engine = engine;
    }

    byte[] ReadExact(int count)
    {
        var b = new byte[count];
        for (int got = 0; got < count;)
        {
            int n = stream.Read(b, got, count - got);
            if (n <= 0) return null;
            got += n;
        }
        return b;
    }

    /* Reads one message, which may span several packets. */
    (int Type, int Status, byte[] Data)? ReadMessage()
    {
        var ms = new MemoryStream();
        int type = -1, status = 0;
        while (true)
        {
            var header = ReadExact(8);
            if (header == null) return null;
            if (type < 0) { type = header[0]; status = header[1]; }
            var body = ReadExact(((header[2] << 8) | header[3]) - 8);
            if (body == null) return null;
            ms.Write(body);
            if ((header[1] & 1) != 0) return (type, status, ms.ToArray());
        }
    }

    void Send(int type, byte[] payload)
    {
        const int size = 4096 - 8;
        int packet = 1;
        for (int off = 0; off == 0 || off < payload.Length; off += size, packet++)
        {
            int len = Math.Min(size, payload.Length - off);
            bool last = off + len >= payload.Length;
            stream.Write(new byte[] { (byte)type, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, (byte)packet, 0 });
            stream.Write(payload, off, len);
        }
    }

    public void Run()
    {
        try
        {
            using (client)
                while (ReadMessage() is var (type, status, data))
                {
                    var w = new TdsWriter();
                    // A reset here only rolls back the open transaction, where SQL Server's reset
                    // also clears the rest of the session's state.
                    if ((status & 0x08) != 0 && conn != null)
                    {
                        engine.Rollback(conn);
                        w.EnvChange(18, Array.Empty<byte>(), Array.Empty<byte>());
                    }
                    switch (type)
                    {
                        case 0x12: Send(0x04, PreLogin()); continue;
                        case 0x10: Login(w, data); break;
                        case 0x01: Batch(w, data); break;
                        case 0x03: Rpc(w, data); break;
                        case 0x0E: Transaction(w, data); break;
                        // Attention and other message types get no reply at all, whereas SQL
                        // Server acknowledges an attention with a DONE token.
                        default: continue;
                    }
                    Send(0x04, w.Buffer.ToArray());
                }
        }
        catch (IOException) { }
        finally
        {
            conn?.Sql.Dispose();
        }
    }

    /* Version 15.0, no encryption. */
    static byte[] PreLogin()
    {
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        var w = new TdsWriter();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.U8(i); w.U8(offset >> 8); w.U8(offset); w.U8(0); w.U8(options[i].Length);
            offset += options[i].Length;
        }
        w.U8(0xFF);
        foreach (var o in options) w.Bytes(o);
        return w.Buffer.ToArray();
    }

    static string Field(byte[] d, int at, bool password = false)
    {
        int offset = BitConverter.ToUInt16(d, at), chars = BitConverter.ToUInt16(d, at + 2);
        var b = d.Skip(offset).Take(chars * 2).ToArray();
        if (password)
            for (int i = 0; i < b.Length; i++)
            {
                int x = b[i] ^ 0xA5;
                b[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
            }
        return Encoding.Unicode.GetString(b);
    }

    void Login(TdsWriter w, byte[] d)
    {
        try
        {
            conn = engine.Login(Field(d, 40), Field(d, 44, true), Field(d, 68));
        }
        catch (SqlError e)
        {
            w.Error(e);
            w.Done(0xFD, 2, 0);
            return;
        }
        w.EnvChange(1, conn.Db, "master");
        w.EnvChange(7, TdsWriter.Collation, Array.Empty<byte>());
        // The packet size and TDS version in the login are ignored, and the reply always names
        // 4096 and TDS 7.4, unlike SQL Server, which takes the packet size the client asks for.
        w.EnvChange(4, "4096", "4096");
        w.Token(0xAD, t =>
        {
            t.U8(1); t.Bytes(new byte[] { 0x74, 0, 0, 4 }); t.BVarChar("Microsoft SQL Server"); t.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        });
        w.Done(0xFD, 0, 0);
    }

    /* Answers the result sets of one request, ending with the DONE token given (and its error, if any). */
    void Answer(TdsWriter w, Func<List<Result>> run, bool inProc)
    {
        int final = inProc ? 0xFE : 0xFD;
        try
        {
            foreach (var r in run())
            {
                if (r.Names != null) w.Result(r);
                w.Done(inProc ? 0xFF : 0xFD, 0x11, r.Names != null ? r.Rows.Count : Math.Max(r.Count, 0));
            }
            if (inProc) { w.U8(0x79); w.I32(0); }
            w.Done(final, 0, 0);
        }
        catch (Exception e)
        {
            w.Error(e as SqlError ?? new SqlError(50000, e.Message));
            w.Done(final, 2, 0);
        }
    }

    void Batch(TdsWriter w, byte[] d)
    {
        int headers = BitConverter.ToInt32(d, 0);
        string sql = Encoding.Unicode.GetString(d, headers, d.Length - headers);
        Answer(w, () => engine.Execute(conn, sql, null), false);
    }

    /* sp_executesql: the statement, the parameter declarations, then the values. */
    void Rpc(TdsWriter w, byte[] d)
    {
        int p = BitConverter.ToInt32(d, 0);
        int nameLength = BitConverter.ToUInt16(d, p); p += 2;
        // The procedure name or id is skipped and every call runs as sp_executesql, where SQL
        // Server runs whatever procedure the request names.
        if (nameLength == 0xFFFF) p += 2; else p += nameLength * 2;
        p += 2;
        var values = new List<(string Name, object Value)>();
        while (p < d.Length)
        {
            int n = d[p++];
            string name = Encoding.Unicode.GetString(d, p, n * 2); p += n * 2 + 1;
            int type = d[p++];
            object value;
            if (type == 0x26 || type == 0x68 || type == 0x6D)
            {
                int len = d[++p]; p++;
                value = len == 0 ? null : type == 0x6D ? BitConverter.ToDouble(d, p) : len == 8 ? BitConverter.ToInt64(d, p) : len == 4 ? BitConverter.ToInt32(d, p) : d[p];
                p += len;
            }
            else
            {
                bool unicode = type == 0xE7 || type == 0xEF;
                int max = BitConverter.ToUInt16(d, p); p += 7;
                var bytes = new MemoryStream();
                bool isNull;
                if (max == 0xFFFF)
                {
                    isNull = BitConverter.ToInt64(d, p) == -1; p += 8;
                    for (int chunk; !isNull && (chunk = BitConverter.ToInt32(d, p)) != 0; p += 4 + chunk) bytes.Write(d, p + 4, chunk);
                    if (!isNull) p += 4;
                }
                else
                {
                    int len = BitConverter.ToUInt16(d, p); p += 2;
                    isNull = len == 0xFFFF;
                    if (!isNull) { bytes.Write(d, p, len); p += len; }
                }
                value = isNull ? null : unicode ? Encoding.Unicode.GetString(bytes.ToArray()) : Encoding.Latin1.GetString(bytes.ToArray());
            }
            values.Add((name, value));
        }
        var parameters = values.Skip(2).ToDictionary(v => v.Name, v => v.Value);
        Answer(w, () => engine.Execute(conn, (string)values[0].Value, parameters), true);
    }

    /* Begin, commit and rollback as SqlTransaction asks for them. */
    void Transaction(TdsWriter w, byte[] d)
    {
        int request = BitConverter.ToUInt16(d, BitConverter.ToInt32(d, 0));
        byte[] descriptor = BitConverter.GetBytes(transactionId);
        if (request == 5)
        {
            engine.Begin(conn);
            descriptor = BitConverter.GetBytes(++transactionId);
            w.EnvChange(8, descriptor, Array.Empty<byte>());
        }
        else if (request == 7)
        {
            try
            {
                engine.Commit(conn);
            }
            catch (SqlError e)
            {
                w.Error(e);
            }
            w.EnvChange(9, Array.Empty<byte>(), descriptor);
        }
        else if (request == 8)
        {
            engine.Rollback(conn);
            w.EnvChange(10, Array.Empty<byte>(), descriptor);
        }
        w.Done(0xFD, 0, 0);
    }
}

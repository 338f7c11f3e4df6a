// Stand-in for Microsoft SQL Server (test and development only). It listens on 127.0.0.1, speaks
// the part of TDS 7.4 that Mono's System.Data.SqlClient uses (PRELOGIN without encryption, LOGIN7,
// SQL batches, RPC for sp_executesql and stored procedures) and hands the statements to SQLite.
// Usage: SqlServer <port> <database file> <schema.sql>
using System.Net;
using System.Net.Sockets;
using System.Text;
using SqlServerStandIn;

int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
string file = args.Length > 1 ? args[1] : "standin.db";
string schema = args.Length > 2 ? args[2] : null;
bool fresh = !File.Exists(file);
var engine = new Engine(file);
if (schema != null) engine.LoadSchema(File.ReadAllText(schema));
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, database {file}{(fresh ? " (new)" : "")}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Session(client, engine).Serve());
}

sealed class Session
{
    readonly TcpClient client; readonly NetworkStream net; readonly Engine engine;
    int packetSize = 4096; string database = "master";

    public Session(TcpClient c, Engine e) { client = c; net = c.GetStream(); engine = e; }

    public void Serve()
    {
        try
        {
            while (true)
            {
                var (type, data) = ReadMessage();
                if (data == null) break;
                var w = new TdsWriter();
                switch (type)
                {
                    case 0x12: PreLogin(w); Send(0x04, w); break;
                    case 0x10: Login(data, w); Send(0x04, w); break;
                    case 0x01: Batch(data, w); Send(0x04, w); break;
                    case 0x03: Rpc(data, w); Send(0x04, w); break;
                    case 0x06: w.Done(0xFD, 0x20, 0, 0); Send(0x04, w); break;
                    // Any other packet type ends the session and closes the socket, whereas SQL
                    // Server answers further types, such as transaction manager requests (0x0E),
                    // without disconnecting.
                    default: return;
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { client.Close(); }
    }

    (int, byte[]) ReadMessage()
    {
        var body = new MemoryStream(); int type = 0;
        var head = new byte[8];
        while (true)
        {
            if (!Fill(head)) return (0, null);
            type = head[0];
            int len = (head[2] << 8) | head[3];
            var part = new byte[len - 8];
            if (!Fill(part)) return (0, null);
            body.Write(part);
            if ((head[1] & 0x01) != 0) return (type, body.ToArray());
        }
    }

    bool Fill(byte[] b)
    {
        int got = 0;
        while (got < b.Length) { int n = net.Read(b, got, b.Length - got); if (n <= 0) return false; got += n; }
        return true;
    }

    void Send(byte type, TdsWriter w)
    {
        var data = w.ToArray(); int max = packetSize - 8, off = 0; byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            var head = new byte[] { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)((n + 8) & 0xFF), 0, 0, id++, 0 };
            net.Write(head); net.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        net.Flush();
    }

    static void PreLogin(TdsWriter w)
    {
        // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS
        byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        int off = values.Length * 5 + 1;
        for (int i = 0; i < values.Length; i++)
        {
            w.B((byte)i); w.B((byte)(off >> 8)); w.B((byte)off); w.B((byte)(values[i].Length >> 8)); w.B((byte)values[i].Length);
            off += values[i].Length;
        }
        w.B(0xFF);
        foreach (var v in values) w.Bytes(v);
    }

    void Login(byte[] d, TdsWriter w)
    {
        // Only the packet size and database name are read from LOGIN7. The user name and password
        // are not checked and any database name is accepted, whereas SQL Server refuses bad
        // credentials with error 18456 and an unknown database with error 4060.
        int requested = BitConverter.ToInt32(d, 8);
        if (requested >= 512 && requested <= 32767) packetSize = requested;
        int dbOff = BitConverter.ToUInt16(d, 68), dbLen = BitConverter.ToUInt16(d, 70);
        if (dbLen > 0) database = Encoding.Unicode.GetString(d, dbOff, dbLen * 2);
        w.EnvChange(1, database, "master");
        w.EnvCollation();
        w.EnvChange(4, packetSize.ToString(), "4096");
        var ack = new TdsWriter();
        ack.B(1); ack.Bytes(new byte[] { 0x74, 0, 0, 4 }); ack.BVarChar("Microsoft SQL Server"); ack.Bytes(new byte[] { 15, 0, 7, 0xD0 });
        w.B(0xAD); w.U16(ack.Length); w.Bytes(ack.ToArray());
        w.Done(0xFD, 0, 0, 0);
    }

    static int SkipHeaders(byte[] d) => d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;

    void Batch(byte[] d, TdsWriter w)
    {
        int off = SkipHeaders(d);
        string sql = Encoding.Unicode.GetString(d, off, d.Length - off);
        Respond(w, () => engine.Run(sql, new()), false);
    }

    void Rpc(byte[] d, TdsWriter w)
    {
        var r = new TdsReader(d, SkipHeaders(d));
        int nameLen = r.U16();
        string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Str(nameLen);
        r.U16();
        var pars = new List<(string, object)>();
        while (r.Pos < d.Length && d[r.Pos] != 0xFF && d[r.Pos] != 0x80)
        {
            string name = r.Str(r.B()); r.B();
            pars.Add((name.ToLowerInvariant(), r.Value()));
        }
        if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            string sql = Convert.ToString(pars[0].Item2);
            var values = new Dictionary<string, object>();
            foreach (var (n, v) in pars.Skip(2)) values[n] = v;
            Respond(w, () => engine.Run(sql, values), true);
        }
        else
        {
            var values = new Dictionary<string, object>();
            foreach (var (n, v) in pars) values[n] = v;
            Respond(w, () => engine.RunProc(proc, values), true);
        }
    }

    void Respond(TdsWriter w, Func<List<Result>> work, bool rpc)
    {
        List<Result> results;
        // All requests from all sessions run under one lock, so batches run one at a time, whereas
        // SQL Server runs sessions concurrently.
        try { lock (engine.Gate) results = work(); }
        catch (TdsError e) { w.Error(e.Number, e.Message); FinishError(w, rpc); return; }
        catch (Exception e) { w.Error(50000, e.Message); FinishError(w, rpc); return; }
        byte doneToken = rpc ? (byte)0xFF : (byte)0xFD;
        for (int i = 0; i < results.Count; i++)
        {
            var res = results[i];
            bool more = rpc || i < results.Count - 1;
            if (res.IsQuery) { w.ResultSet(res); w.Done(doneToken, (ushort)((more ? 1 : 0) | 0x10), 0xC1, res.Rows.Count); }
            else w.Done(doneToken, (ushort)((more ? 1 : 0) | (res.Affected >= 0 ? 0x10 : 0)), 0, Math.Max(res.Affected, 0));
        }
        // The return status sent here is always 0, whereas SQL Server sends the value of the
        // procedure's RETURN.
        if (rpc) { w.B(0x79); w.I32(0); w.Done(0xFE, 0, 0, 0); }
        else if (results.Count == 0) w.Done(0xFD, 0, 0, 0);
    }

    static void FinishError(TdsWriter w, bool rpc)
    {
        if (rpc) { w.B(0x79); w.I32(0); w.Done(0xFE, 0x02, 0, 0); } else w.Done(0xFD, 0x02, 0, 0);
    }
}

// Stands in for SQL Server: the TDS 7.4 side (PRELOGIN with TLS, LOGIN7, SQL batches, RPC sp_executesql,
// transaction requests, attention, MARS/SMP) as far as System.Data.SqlClient needs it. Engine.cs runs the T-SQL.
// Start: dotnet SqlServer.dll --port 1433 --data <folder>
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

static class Program
{
    public static X509Certificate2 Cert;

    static void Main(string[] args)
    {
        int port = 1433; string data = "data";
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--data") data = args[++i];
        Engine.Init(Path.GetFullPath(data));
        using (var rsa = RSA.Create(2048))
        {
            var req = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var c = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            Cert = X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pfx), null);
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {Path.GetFullPath(data)}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new Conn().Run(client)) { IsBackground = true }.Start();
        }
    }
}

/// <summary>One client connection: transport (TLS, SMP) and TDS messages.</summary>
class Conn
{
    Stream s;
    readonly Session sess = new Session();
    readonly Dictionary<ushort, Smp> smp = new();
    class Smp { public uint SeqOut, Recv; public MemoryStream Buf = new(); }

    public void Run(TcpClient client)
    {
        try
        {
            var ns = client.GetStream(); s = ns;
            var (_, _, pre) = ReadMessage();
            int enc = 2, mars = 0;
            for (int i = 0; pre[i] != 0xFF; i += 5)
            {
                int off = pre[i + 1] << 8 | pre[i + 2];
                if (pre[i] == 1) enc = pre[off];
                if (pre[i] == 4) mars = pre[off];
            }
            bool tls = enc == 1 || enc == 3;
            var p = new MemoryStream();
            byte[][] opts = { new byte[] { 16, 0, 7, 208, 0, 0 }, new[] { (byte)(tls ? 1 : 2) }, new byte[] { 0 }, new byte[0], new[] { (byte)mars } };
            int dataOff = opts.Length * 5 + 1;
            for (int i = 0; i < opts.Length; i++)
            {
                p.Write(new[] { (byte)i, (byte)(dataOff >> 8), (byte)dataOff, (byte)0, (byte)opts[i].Length });
                dataOff += opts[i].Length;
            }
            p.WriteByte(0xFF);
            foreach (var o in opts) p.Write(o);
            SendPackets(4, p.ToArray(), null);
            if (tls)
            {
                var hs = new HandshakeStream(ns);
                var ssl = new SslStream(hs);
                ssl.AuthenticateAsServer(Program.Cert, false, SslProtocols.Tls12 | SslProtocols.Tls13, false);
                hs.Wrap = false; s = ssl;
            }
            // Only the database name at offset 68 is read from LOGIN7. The user name and password
            // are never checked, while SQL Server rejects a login it cannot authenticate.
            var (_, _, login) = ReadMessage();
            string Str(int at) => Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * 2);
            string db = Str(68);
            // An empty database name selects master here, while SQL Server uses the login's
            // default database.
            sess.Use(db.Length == 0 ? "master" : db);
            var w = new Tok();
            w.EnvChange(1, Encoding.Unicode.GetBytes(sess.Db.Name), Encoding.Unicode.GetBytes("master"), true);
            w.EnvChange(7, new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[0], false);
            var name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
            w.B(0xAD); w.U16(10 + name.Length); w.B(1); w.Bytes(new byte[] { 0x74, 0, 0, 4 }); w.B(name.Length / 2); w.Bytes(name); w.Bytes(new byte[] { 16, 0, 7, 208 });
            w.Done(0xFD, 0, 0, 0);
            SendPackets(4, w.ToArray(), null);
            if (mars == 1) SmpLoop(); else while (true) { var (t, st, m) = ReadMessage(); Handle(t, st, m, null); }
        }
        catch (Exception e) when (e is IOException || e is SocketException || e is EndOfStreamException || e is ObjectDisposedException || e is AuthenticationException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { try { sess.End(false); } catch { } client.Close(); }
    }

    byte[] ReadExact(int n)
    {
        var b = new byte[n];
        for (int got = 0; got < n;)
        {
            int r = s.Read(b, got, n - got);
            if (r == 0) throw new EndOfStreamException();
            got += r;
        }
        return b;
    }

    (byte type, byte status, byte[] data) ReadMessage()
    {
        var m = new MemoryStream(); byte type = 0, status = 0;
        while (true)
        {
            var h = ReadExact(8);
            if (m.Length == 0) { type = h[0]; status = h[1]; }
            m.Write(ReadExact((h[2] << 8 | h[3]) - 8));
            if ((h[1] & 1) != 0) return (type, status, m.ToArray());
        }
    }

    void SmpLoop()
    {
        while (true)
        {
            var h = ReadExact(16);
            ushort sid = BitConverter.ToUInt16(h, 2);
            int len = BitConverter.ToInt32(h, 4);
            if ((h[1] & 1) != 0) smp[sid] = new Smp();
            if ((h[1] & 8) == 0) continue;
            var pkt = ReadExact(len - 16);
            var ss = smp[sid]; ss.Recv++;
            SmpHeader(2, sid, ss);
            ss.Buf.Write(pkt, 8, pkt.Length - 8);
            if ((pkt[1] & 1) == 0) continue;
            var msg = ss.Buf.ToArray(); ss.Buf = new MemoryStream();
            Handle(pkt[0], pkt[1], msg, sid);
        }
    }

    void SmpHeader(byte flags, ushort sid, Smp ss, int payload = 0)
    {
        var h = new byte[16];
        h[0] = 0x53; h[1] = flags;
        BitConverter.TryWriteBytes(h.AsSpan(2), sid);
        BitConverter.TryWriteBytes(h.AsSpan(4), 16 + payload);
        BitConverter.TryWriteBytes(h.AsSpan(8), ss.SeqOut);
        BitConverter.TryWriteBytes(h.AsSpan(12), ss.Recv + 4);
        s.Write(h);
    }

    void SendPackets(byte type, byte[] data, ushort? sid)
    {
        // Packets here are at most 4096 bytes whatever packet size the client asked for in LOGIN7,
        // while SQL Server uses the negotiated size.
        const int max = 4096 - 8;
        int id = 1;
        for (int at = 0; at == 0 || at < data.Length; at += max, id++)
        {
            int n = Math.Min(max, data.Length - at);
            var h = new byte[] { type, (byte)(at + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, (byte)id, 0 };
            if (sid is ushort x) { var ss = smp[x]; ss.SeqOut++; SmpHeader(8, x, ss, n + 8); }
            s.Write(h); s.Write(data, at, n);
            if (n == 0) break;
        }
        s.Flush();
    }

    void Handle(byte type, byte status, byte[] m, ushort? sid)
    {
        if ((status & 0x08) != 0) sess.End(false);
        var w = new Tok();
        if (type == 6) { w.Done(0xFD, 0x20, 0, 0); SendPackets(4, w.ToArray(), sid); return; }
        int pos = BitConverter.ToInt32(m, 0); // skip ALL_HEADERS
        if (type == 1)
            Reply(w, false, o => { sess.Run(Encoding.Unicode.GetString(m, pos, m.Length - pos), null, o); return null; });
        else if (type == 3)
        {
            var r = new BinaryReader(new MemoryStream(m, pos, m.Length - pos));
            int nameLen = r.ReadUInt16();
            // Of the well-known procedure IDs, only 10 (sp_executesql) is recognised. SQL Server
            // also serves the others, such as sp_prepare and sp_execute, which here become the
            // name "?".
            string proc = nameLen == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
            r.ReadUInt16();
            var ps = new List<(string, object)>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string pn = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                // The parameter status byte is skipped, so output parameters are never sent back,
                // while SQL Server returns a RETURNVALUE token for each of them.
                r.ReadByte();
                ps.Add((pn, ReadValue(r)));
            }
            if (proc == "sp_executesql")
            {
                var vars = new Dictionary<string, object>();
                for (int i = 2; i < ps.Count; i++) vars[Render.VarName(ps[i].Item1)] = ps[i].Item2;
                Reply(w, true, o => { sess.Run((string)ps[0].Item2, vars, o); return null; });
            }
            else Reply(w, true, o => sess.Call(proc, ps, o));
        }
        else if (type == 14)
        {
            // Only begin (5), commit (7) and rollback (8) take effect. The isolation level and
            // transaction name in the request are ignored, and other requests such as save get a
            // bare DONE, while SQL Server honours them.
            int req = BitConverter.ToUInt16(m, pos);
            var desc = BitConverter.GetBytes((long)sess.Id);
            if (req == 5) { sess.Begin(); w.EnvChange(8, desc, new byte[0], false); }
            else if (req == 7 || req == 8) { sess.End(req == 7); w.EnvChange((byte)(req == 7 ? 9 : 10), new byte[0], desc, false); }
            w.Done(0xFD, 0, 0, 0);
        }
        else w.Done(0xFD, 0, 0, 0);
        SendPackets(4, w.ToArray(), sid);
    }

    static void Reply(Tok w, bool rpc, Func<List<Result>, object> run)
    {
        var outs = new List<Result>(); TsqlError err = null; int ret = 0;
        try { ret = Convert.ToInt32(run(outs) ?? 0L); }
        catch (TsqlError e) { err = e; }
        byte done = (byte)(rpc ? 0xFF : 0xFD);
        for (int i = 0; i < outs.Count; i++)
        {
            var r = outs[i];
            if (r.Names != null) w.Results(r);
            bool last = i == outs.Count - 1 && err == null && !rpc;
            w.Done(done, (last ? 0 : 1) | 0x10, r.Names != null ? 0xC1 : 0xC3, r.Count);
        }
        if (err != null)
        {
            w.Error(err.Number, err.Message);
            w.Done(done, rpc ? 3 : 2, 0, 0);
        }
        if (rpc) { w.B(0x79); w.I32(ret); w.Done(0xFE, err != null ? 2 : 0, 0, 0); }
        else if (outs.Count == 0 && err == null) w.Done(0xFD, 0, 0, 0);
    }

    static object ReadValue(BinaryReader r)
    {
        byte t = r.ReadByte();
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    r.ReadByte(); int l = r.ReadByte();
                    if (l == 0) return null;
                    var b = r.ReadBytes(l);
                    if (t == 0x26) return l == 1 ? b[0] : l == 2 ? BitConverter.ToInt16(b) : l == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b);
                    if (t == 0x68) return b[0] != 0;
                    if (t == 0x6D) return l == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                    if (t == 0x6E) return (l == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4))) / 10000m;
                    if (t == 0x24) return new Guid(b);
                    return l == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                }
            case 0x6A: case 0x6C:
                {
                    r.ReadByte(); r.ReadByte(); int scale = r.ReadByte(); int l = r.ReadByte();
                    if (l == 0) return null;
                    int sign = r.ReadByte();
                    var v = (decimal)new BigInteger(r.ReadBytes(l - 1), true) / (decimal)Math.Pow(10, scale);
                    return sign == 1 ? v : -v;
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = r.ReadUInt16();
                    // The five collation bytes are skipped and char/varchar data is always decoded
                    // as Latin-1, while SQL Server uses the collation's code page.
                    if (t != 0xA5 && t != 0xAD) r.ReadBytes(5);
                    byte[] b;
                    if (max == 0xFFFF)
                    {
                        if (r.ReadUInt64() == ulong.MaxValue) return null;
                        var ms = new MemoryStream();
                        for (uint n; (n = r.ReadUInt32()) != 0;) ms.Write(r.ReadBytes((int)n));
                        b = ms.ToArray();
                    }
                    else
                    {
                        int l = r.ReadUInt16();
                        if (l == 0xFFFF) return null;
                        b = r.ReadBytes(l);
                    }
                    return t == 0xA5 || t == 0xAD ? b : t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
            // Types outside this list, such as date, time, datetime2 or xml, are refused here with
            // error 8016, though SQL Server accepts them.
            default: throw new TsqlError(8016, $"The incoming RPC protocol stream is incorrect: type 0x{t:X2} is not supported.");
        }
    }
}

/// <summary>Writes TDS tokens.</summary>
class Tok
{
    readonly MemoryStream m = new();
    public byte[] ToArray() => m.ToArray();
    public void B(int b) => m.WriteByte((byte)b);
    public void Bytes(byte[] b) => m.Write(b);
    public void U16(int v) => Bytes(BitConverter.GetBytes((ushort)v));
    public void I32(int v) => Bytes(BitConverter.GetBytes(v));
    void UsStr(string v) { U16(v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }
    void BStr(string v) { v = v.Length > 255 ? v[..255] : v; B(v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }

    public void EnvChange(byte type, byte[] nv, byte[] ov, bool chars)
    {
        int d = chars ? 2 : 1;
        B(0xE3); U16(3 + nv.Length + ov.Length); B(type);
        B(nv.Length / d); Bytes(nv); B(ov.Length / d); Bytes(ov);
    }

    public void Done(byte token, int status, int cmd, long count)
    {
        B(token); U16(status); U16(cmd); Bytes(BitConverter.GetBytes(Math.Max(count, 0)));
    }

    public void Error(int number, string msg)
    {
        var t = new Tok();
        t.I32(number); t.B(1); t.B(16); t.UsStr(msg); t.BStr("localhost"); t.BStr(""); t.I32(1);
        var b = t.ToArray();
        B(0xAA); U16(b.Length); Bytes(b);
    }

    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void Results(Result r)
    {
        int n = r.Names.Length;
        var kinds = new char[n]; var scales = new int[n];
        for (int c = 0; c < n; c++) (kinds[c], scales[c]) = Types.Pick(r, c);
        B(0x81); U16(n);
        for (int c = 0; c < n; c++)
        {
            I32(0); U16(1);
            // Columns go out as one of a few types: every string as nvarchar(max) with one fixed
            // collation and every decimal with precision 38. SQL Server describes each column by
            // its declared type and length.
            switch (kinds[c])
            {
                case 't': B(0x26); B(1); break;
                case 's': B(0x26); B(2); break;
                case 'i': B(0x26); B(4); break;
                case 'b': B(0x26); B(8); break;
                case 'x': B(0x68); B(1); break;
                case 'f': B(0x6D); B(8); break;
                case 'D': B(0x6F); B(8); break;
                case 'd': B(0x6A); B(17); B(38); B(scales[c]); break;
                case 'B': B(0xA5); U16(0xFFFF); break;
                default: B(0xE7); U16(0xFFFF); Bytes(Collation); break;
            }
            BStr(r.Names[c]);
        }
        foreach (var row in r.Rows)
        {
            B(0xD1);
            for (int c = 0; c < n; c++)
            {
                object v = Types.Conv(kinds[c], row[c]);
                if (kinds[c] == 'S' || kinds[c] == 'B')
                {
                    if (v == null) { Bytes(BitConverter.GetBytes(ulong.MaxValue)); continue; }
                    var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                    Bytes(BitConverter.GetBytes((ulong)b.Length));
                    if (b.Length > 0) { I32(b.Length); Bytes(b); }
                    I32(0);
                    continue;
                }
                if (v == null) { B(0); continue; }
                switch (kinds[c])
                {
                    case 't': B(1); B((byte)(long)v); break;
                    case 's': B(2); Bytes(BitConverter.GetBytes((short)(long)v)); break;
                    case 'i': B(4); I32((int)(long)v); break;
                    case 'b': B(8); Bytes(BitConverter.GetBytes((long)v)); break;
                    case 'x': B(1); B((long)v != 0 ? 1 : 0); break;
                    case 'f': B(8); Bytes(BitConverter.GetBytes((double)v)); break;
                    case 'D':
                        var dt = (DateTime)v;
                        B(8); I32((dt.Date - new DateTime(1900, 1, 1)).Days);
                        Bytes(BitConverter.GetBytes((uint)Math.Min(Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3), 25919999)));
                        break;
                    case 'd':
                        var d = Math.Round((decimal)v, scales[c]);
                        var mag = new BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, scales[c])).ToByteArray(true);
                        B(17); B(d < 0 ? 0 : 1); Bytes(mag); Bytes(new byte[16 - mag.Length]);
                        break;
                }
            }
        }
    }
}

/// <summary>During the TLS handshake, wraps and unwraps TLS records in TDS PRELOGIN packets.</summary>
class HandshakeStream : Stream
{
    readonly Stream inner; int left;
    public bool Wrap = true;
    public HandshakeStream(Stream inner) => this.inner = inner;
    public override int Read(byte[] b, int o, int n)
    {
        if (!Wrap) return inner.Read(b, o, n);
        while (left == 0)
        {
            var h = new byte[8];
            for (int got = 0; got < 8;) { int r = inner.Read(h, got, 8 - got); if (r == 0) return 0; got += r; }
            left = (h[2] << 8 | h[3]) - 8;
        }
        int k = inner.Read(b, o, Math.Min(n, left));
        left -= k;
        return k;
    }
    public override void Write(byte[] b, int o, int n)
    {
        if (Wrap) inner.Write(new byte[] { 0x12, 1, (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 0, 0 });
        inner.Write(b, o, n);
    }
    public override void Flush() => inner.Flush();
    public override bool CanRead => true;
    public override bool CanWrite => true;
    public override bool CanSeek => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override long Seek(long o, SeekOrigin s) => throw new NotSupportedException();
    public override void SetLength(long v) => throw new NotSupportedException();
}

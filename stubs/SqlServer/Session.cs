// A stand-in for SQL Server written for this project: it speaks the part of TDS that Mono's
// System.Data.SqlClient uses and executes the SQL on SQLite.
// Session.cs: one client connection - packets in, PRELOGIN/LOGIN7 handshake, then batches, RPCs,
// transaction-manager requests, bulk loads and attentions handed to its Engine.
using System.Net.Sockets;
using System.Text;

sealed class Session
{
    readonly TcpClient C; readonly NetworkStream S; readonly string Path;
    int PacketSize = 4096; Engine E; long TranId;

    public Session(TcpClient c, string path) { C = c; S = c.GetStream(); Path = path; }

    bool Fill(byte[] b)
    {
        for (int n = 0, r; n < b.Length; n += r) if ((r = S.Read(b, n, b.Length - n)) <= 0) return false;
        return true;
    }

    public void Run()
    {
        try
        {
            var h = new byte[8];
            while (true)
            {
                var ms = new MemoryStream(); byte type = 0, status = 0;
                for (bool first = true; ; first = false)
                {
                    if (!Fill(h)) return;
                    var body = new byte[(h[2] << 8 | h[3]) - 8];
                    if (!Fill(body)) return;
                    if (first) { type = h[0]; status = h[1]; }
                    ms.Write(body);
                    if ((h[1] & 1) != 0) break;
                }
                Handle(type, status, ms.ToArray());
            }
        }
        catch (IOException) { }
        finally { E?.Dispose(); C.Dispose(); }
    }

    void Handle(byte type, byte status, byte[] d)
    {
        var o = new TdsOut(); int size = PacketSize;
        if ((status & 0x18) != 0) E?.Reset((status & 0x10) != 0);
        try
        {
            switch (type)
            {
                case 0x12: Prelogin(o); break;
                case 0x10:
                    // Only the database name and packet size are read from LOGIN7; user name and
                    // password are never checked, unlike SQL Server, which rejects a failed login.
                    var bd = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
                    E = new Engine(Path, bd);
                    size = BitConverter.ToInt32(d, 8); if (size < 512) size = 4096;
                    o.EnvChange(1, bd, "master");
                    o.EnvChange(7, TdsOut.Collation, Array.Empty<byte>());
                    o.LoginAck();
                    o.EnvChange(4, size.ToString(), PacketSize.ToString());
                    o.Done(0, 0, 0);
                    break;
                case 0x01:
                    var r = new TdsIn(d); r.SkipAllHeaders();
                    E.Batch(Encoding.Unicode.GetString(d, r.P, d.Length - r.P), o);
                    break;
                case 0x03: E.Rpc(d, o); break;
                case 0x07: E.BulkLoad(new TdsIn(d), o); break;
                case 0x0E: Transaction(d, o); break;
                case 0x06: o.Done(0x20, 0, 0); break;
            }
        }
        catch (Exception e) when (e is not IOException)
        {
            o = new TdsOut(); o.Error(e is SqlErr x ? x.Number : 50000, 16, e.Message); o.Done(2, 0, 0);
        }
        o.Send(S, PacketSize);
        PacketSize = size;
    }

    static void Prelogin(TdsOut o)
    {
        // VERSION, ENCRYPTION = not supported, INSTOPT, THREADID, MARS off
        byte[][] data = { new byte[] { 13, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        int off = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++) { o.U8(i); o.U8(off >> 8); o.U8(off); o.U8(0); o.U8(data[i].Length); off += data[i].Length; }
        o.U8(0xFF);
        foreach (var b in data) o.Raw(b);
    }

    // Transaction-manager requests: 5 begin, 7 commit, 8 rollback.
    void Transaction(byte[] d, TdsOut o)
    {
        var r = new TdsIn(d); r.SkipAllHeaders();
        int req = r.U16();
        var id = BitConverter.GetBytes(TranId);
        if (req == 5) { E.Begin(); id = BitConverter.GetBytes(++TranId); o.EnvChange(8, id, Array.Empty<byte>()); }
        else if (req == 7) { E.Commit(); o.EnvChange(9, Array.Empty<byte>(), id); }
        else if (req == 8) { E.Rollback(); o.EnvChange(10, Array.Empty<byte>(), id); }
        // A request other than 5, 7 or 8, such as a save point, gets only this DONE here, while
        // SQL Server acts on it.
        o.Done(0, 0, 0);
    }
}

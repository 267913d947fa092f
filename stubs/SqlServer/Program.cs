// A stand-in for SQL Server written for this project: it speaks the part of TDS that Mono's
// System.Data.SqlClient uses and executes the SQL on SQLite.
// Program.cs: SqlServer <port> <sqlite-file> <script-or-folder>... - (re)creates the SQLite file, runs the
// T-SQL scripts (split on GO lines), then serves clients on 127.0.0.1:<port> until killed.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

if (args.Length < 2) { Console.Error.WriteLine("usage: SqlServer <port> <sqlite-file> <script-or-folder>..."); return 2; }
int port = int.Parse(args[0]); string db = Path.GetFullPath(args[1]);
foreach (var f in new[] { db, db + "-wal", db + "-shm" }) File.Delete(f);
using (var e = new Engine(db))
{
    using (var c = e.Db.CreateCommand()) { c.CommandText = "PRAGMA journal_mode=WAL"; c.ExecuteNonQuery(); }
    foreach (var a in args.Skip(2))
        foreach (var file in Directory.Exists(a) ? Directory.GetFiles(a, "*.sql").OrderBy(x => x, StringComparer.Ordinal).ToArray() : new[] { a })
        {
            var bytes = File.ReadAllBytes(file); string text;
            if (bytes.Length > 1 && bytes[0] == 0xFF && bytes[1] == 0xFE) text = Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
            else try { text = new UTF8Encoding(false, true).GetString(bytes).TrimStart('\uFEFF'); } catch (DecoderFallbackException) { text = TdsIn.Ansi.GetString(bytes); }
            var lines = text.Split('\n'); var sb = new StringBuilder(); int start = 1;
            for (int i = 0; i <= lines.Length; i++)
            {
                if (i < lines.Length && !Regex.IsMatch(lines[i], @"^\s*GO\s*(--.*)?$", RegexOptions.IgnoreCase)) { sb.Append(lines[i]).Append('\n'); continue; }
                if (sb.ToString().Trim().Length > 0) e.Batch(sb.ToString(), new TdsOut(), start, file);
                sb.Clear(); start = i + 2;
            }
        }
}
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"listening on 127.0.0.1:{port}");
Console.Out.Flush();
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new Session(client, db).Run()) { IsBackground = true }.Start();
}

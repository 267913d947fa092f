// A stand-in for SQL Server written for this project: it speaks the part of TDS that Mono's
// System.Data.SqlClient uses and executes the SQL on SQLite.
// Engine.cs: one session's T-SQL runner - batches and scripts split into statements, DECLARE/SET/IF/WHILE/RETURN,
// CREATE TABLE/TYPE/VIEW/PROCEDURE/FUNCTION, stored procedures with table-valued and output parameters,
// scalar functions registered with SQLite, transactions, bulk load, and the results as TDS tokens.
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;
using SQLitePCL;

sealed class Var { public SqlType T; public object V; public string Tab; }
sealed class Scope : Dictionary<string, Var> { public Scope() : base(StringComparer.OrdinalIgnoreCase) { } public object Ret; }
sealed class Stmt { public string K; public List<Tok> T; public List<Stmt> B; public Stmt Else; }
sealed class Arg { public string Name; public object V; public TypeInfo Ti; public bool Out; public Var OutVar; }

partial class Engine : IDisposable
{
    public readonly SqliteConnection Db;
    public readonly Dictionary<string, Table> Temp = new(StringComparer.OrdinalIgnoreCase);
    Scope Sc;
    public int TranCount; long LastCount; bool NoCount, FmtOnly, Browse, InProc; byte[] Ctx;
    TdsOut Out = new(); int FuncVer = -1, Depth; SqlErr FuncErr; string PendingBulk, Bd;

    public Engine(string path, string bd = null)
    {
        Bd = bd;
        Db = new SqliteConnection($"Data Source={path};Default Timeout=30;Pooling=False");
        Db.Open();
        Raw("PRAGMA foreign_keys=ON; PRAGMA trusted_schema=ON");
        Db.CreateCollation("CI", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.InvariantCultureIgnoreCase));
        Db.CreateFunction("getdate", () => SqlType.ToDb(DateTime.Now));
        Db.CreateFunction("newid", () => SqlType.ToDb(Guid.NewGuid()));
        Db.CreateFunction<object>("context_info", () => (object)Ctx ?? DBNull.Value);
        Db.CreateFunction("__rows", (string t) => { using var c = Cmd($"SELECT COUNT(*) FROM [{t}]"); return (long)c.ExecuteScalar(); });
        Db.CreateFunction("object_name", (long id) => ObjectName(id));
        Db.CreateFunction("db_name", () => Bd);
        Raw(Views);
    }

    // SQL Server's catalog views, as far as the project reads them, over SQLite's schema.
    const string Views = @"
CREATE TEMP VIEW sysobjects AS SELECT name, rowid AS id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS xtype, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type
  FROM (SELECT name COLLATE CI AS name, rowid, type FROM main.sqlite_master) WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%';
CREATE TEMP VIEW sys_objects AS SELECT name, id AS object_id, xtype AS type FROM sysobjects;
CREATE TEMP VIEW sysindexes AS SELECT id, 1 AS IndId, __rows(name) AS Rows FROM sysobjects WHERE xtype = 'U';
CREATE TEMP VIEW syscolumns AS SELECT o.id, p.cid + 1 AS colid, p.name FROM sysobjects o, pragma_table_info(o.name) p;
CREATE TEMP VIEW sysforeignkeys AS SELECT o.id * 1000 + f.id + 1 AS constid, o.id AS fkeyid, r.id AS rkeyid,
  (SELECT cid + 1 FROM pragma_table_info(o.name) WHERE name = f.""from"") AS fkey, (SELECT cid + 1 FROM pragma_table_info(r.name) WHERE name = f.""to"") AS rkey, f.seq + 1 AS keyno
  FROM sysobjects o, pragma_foreign_key_list(o.name) f JOIN sysobjects r ON r.name = f.""table"";
CREATE TEMP VIEW information_schema_columns AS SELECT db_name() AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, o.name AS TABLE_NAME, p.name COLLATE CI AS COLUMN_NAME,
  p.cid + 1 AS ORDINAL_POSITION, CASE WHEN p.""notnull"" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE,
  lower(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END) AS DATA_TYPE,
  CASE WHEN p.type LIKE '%char%' THEN CASE WHEN instr(p.type, '(') > 0 THEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) ELSE -1 END END AS CHARACTER_MAXIMUM_LENGTH
  FROM sysobjects o, pragma_table_info(o.name) p;";

    // Table and view ids are sqlite_master row ids; a foreign key's id is its table's id * 1000 + its number + 1.
    string ObjectName(long id)
    {
        using var c = Cmd("SELECT name FROM main.sqlite_master WHERE rowid = " + id / (id >= 1000 ? 1000 : 1));
        var tab = c.ExecuteScalar() as string;
        if (id < 1000 || tab == null) return tab;
        var fks = Catalog.Fks.GetValueOrDefault(tab); int n = (int)(id % 1000) - 1;
        return fks != null && n < fks.Count ? fks[fks.Count - 1 - n] : $"FK_{tab}_{n}";
    }
    public void Dispose() => Db.Dispose();

    void Raw(string sql) { using var c = Db.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }
    SqliteCommand Cmd(string sql, List<(string, object)> binds = null)
    {
        var c = Db.CreateCommand(); c.CommandText = sql;
        if (binds != null) foreach (var (n, v) in binds) if (!c.Parameters.Contains(n)) c.Parameters.AddWithValue(n, v);
        return c;
    }

    // Scalar functions are SQLite functions that run their T-SQL body on this connection.
    void Sync()
    {
        if (FuncVer == Catalog.Version) return;
        FuncVer = Catalog.Version;
        foreach (var f in Catalog.Funcs.Values.Where(f => f.Returns != null).ToList())
            Db.CreateFunction<object>(f.Name, args => CallFunc(f, args), false);
    }

    object CallFunc(Routine f, object[] args)
    {
        var sc = new Scope();
        try
        {
            for (int k = 0; k < f.Params.Count; k++) sc[f.Params[k].Name] = new Var { T = f.Params[k].Type, V = f.Params[k].Type.FromDb(k < args.Length ? args[k] : null) };
            foreach (var s in f.Body) if (Exec(s, sc)) break;
            return SqlType.ToDb(f.Returns.FromDb(sc.Ret));
        }
        catch (Exception e) { FuncErr = Map(e); throw; }
        finally { Cleanup(sc); }
    }

    // ---- statements ----
    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase) {
        "SELECT","INSERT","UPDATE","DELETE","SET","DECLARE","IF","ELSE","BEGIN","END","RETURN","EXEC","EXECUTE","PRINT",
        "CREATE","DROP","ALTER","TRUNCATE","COMMIT","ROLLBACK","WHILE","USE","RAISERROR","THROW" };

    // The end of the statement that starts at i (T-SQL needs no semicolons: the next statement keyword ends it).
    static int End(List<Tok> t, int i, string kind)
    {
        bool sel = kind == "INSERT", set = kind == "UPDATE", main = kind == "WITH";
        int d = 0, cs = 0;
        for (int j = i + 1; j < t.Count; j++)
        {
            var k = t[j];
            if (k.P("(")) { d++; continue; }
            if (k.P(")")) { if (d == 0) return j; d--; continue; }
            if (d > 0) continue;
            if (k.P(";")) return j;
            if (k.T != TT.W) continue;
            if (k.Is("CASE")) { cs++; continue; }
            if (k.Is("END") && cs > 0) { cs--; continue; }
            if (cs > 0) continue;
            if (k.Is("VALUES")) sel = false;
            if (!Starts.Contains(k.S)) continue;
            var p = t[j - 1];
            if (k.Is("SELECT") && (p.Is("UNION") || p.Is("ALL") || p.Is("EXCEPT") || p.Is("INTERSECT"))) continue;
            if ((k.Is("DELETE") || k.Is("UPDATE")) && p.Is("ON")) continue;
            if (k.Is("SET") && (p.Is("DELETE") || p.Is("UPDATE")) || k.Is("DROP") && kind == "ALTER") continue;
            if (k.Is("SELECT") && sel) { sel = false; continue; }
            if (k.Is("SET") && set) { set = false; continue; }
            if (main && (k.Is("SELECT") || k.Is("INSERT") || k.Is("UPDATE") || k.Is("DELETE"))) { main = false; sel = k.Is("INSERT"); set = k.Is("UPDATE"); continue; }
            return j;
        }
        return t.Count;
    }

    static List<Stmt> Parse(List<Tok> t, ref int i, bool block)
    {
        var r = new List<Stmt>();
        while (i < t.Count)
        {
            if (t[i].P(";")) { i++; continue; }
            if (block && t[i].Is("END")) { i++; return r; }
            r.Add(One(t, ref i));
        }
        if (block) throw new SqlErr(102, "Incorrect syntax: BEGIN without END.", 15) { Line = t[^1].L };
        return r;
    }

    static Stmt One(List<Tok> t, ref int i)
    {
        var k = t[i]; int at = i, e = 0;
        string u = k.T == TT.W ? k.S.ToUpperInvariant() : "";
        Tok Next(int n) => at + n < t.Count ? t[at + n] : new Tok(TT.O, "");
        Stmt Take(string kind, string endKind = "") { e = End(t, at, endKind); return new Stmt { K = kind, T = t.GetRange(at, e - at) }; }
        Stmt s = null;
        switch (u)
        {
            case "BEGIN":
                if (Next(1).Is("TRAN") || Next(1).Is("TRANSACTION")) { s = Take("tran"); break; }
                i++;
                return new Stmt { K = "block", B = Parse(t, ref i, true), T = new List<Tok> { k } };
            case "IF": case "WHILE":
                e = End(t, at, "");
                if (e == at + 1) break;
                s = new Stmt { K = u.ToLowerInvariant(), T = t.GetRange(at + 1, e - at - 1) };
                i = e; s.B = new List<Stmt> { One(t, ref i) };
                int j = i; while (j < t.Count && t[j].P(";")) j++;
                if (u == "IF" && j < t.Count && t[j].Is("ELSE")) { i = j + 1; s.Else = One(t, ref i); }
                return s;
            case "CREATE": case "ALTER":
                var w = Next(1).Is("OR") ? Next(3) : Next(1);
                // A procedure, function, view or trigger body takes every token to the end of the
                // batch wherever the CREATE appears. SQL Server instead requires such a CREATE to
                // be the first statement in its batch and reports an error otherwise.
                if (w.Is("PROC") || w.Is("PROCEDURE") || w.Is("FUNCTION") || w.Is("VIEW") || w.Is("TRIGGER")) { e = t.Count; s = new Stmt { K = "create", T = t.GetRange(at, e - at) }; }
                else s = u == "CREATE" ? Take("create") : Take("alter", "ALTER");
                break;
            case "INSERT": s = Next(1).Is("BULK") ? Take("bulk") : Take("sql", "INSERT"); break;
            case "UPDATE": s = Take("sql", "UPDATE"); break;
            case "WITH": s = Take("sql", "WITH"); break;
            case "SELECT":
                int p = at + 1;
                if (Next(1).Is("TOP")) p = Next(2).P("(") ? Lex.Close(t, at + 2) + 1 : at + 3;
                s = Take(p + 1 < t.Count && t[p].T == TT.V && t[p + 1].P("=") ? "selassign" : "sql", "SELECT");
                break;
            case "DELETE": case "TRUNCATE": s = Take("sql"); break;
            case "DECLARE": case "SET": case "RETURN": case "DROP": s = Take(u.ToLowerInvariant()); break;
            case "EXEC": case "EXECUTE": s = Take("exec"); break;
            case "COMMIT": case "ROLLBACK": s = Take("tran"); break;
            case "RAISERROR": case "THROW": s = Take("raise"); break;
            case "PRINT": case "USE": s = Take("nop"); break;
        }
        if (s == null) throw new SqlErr(102, $"Incorrect syntax near '{k.S}'.", 15) { Line = k.L };
        i = e;
        return s;
    }

    // Runs one statement; true when it was a RETURN.
    bool Exec(Stmt s, Scope sc)
    {
        try
        {
            switch (s.K)
            {
                case "block": foreach (var x in s.B) if (Exec(x, sc)) return true; return false;
                case "if": return Truth(s.T, sc) ? Exec(s.B[0], sc) : s.Else != null && Exec(s.Else, sc);
                case "while": while (Truth(s.T, sc)) if (Exec(s.B[0], sc)) return true; return false;
                case "return": if (s.T.Count > 1) sc.Ret = Eval(s.T.GetRange(1, s.T.Count - 1), sc); return true;
                case "declare": Declare(s.T, sc); break;
                case "set": Set(s.T, sc); break;
                case "selassign": SelAssign(s.T, sc); break;
                case "sql": RunSql(s.T, sc); break;
                case "exec": ExecStmt(s.T, sc); break;
                case "create": Create(s.T); break;
                case "alter": Alter(s.T); break;
                case "drop": Drop(s.T); break;
                case "tran": if (s.T[0].Is("BEGIN")) Begin(); else if (s.T[0].Is("COMMIT")) Commit(); else Rollback(); break;
                case "bulk": PendingBulk = Norm(s.T.GetRange(2, s.T.Count - 2))[0].Name; break;
                case "raise": Raise(s.T, sc); break;
            }
            return false;
        }
        catch (Exception e)
        {
            var x = Map(e);
            if (x.Line == 0 && s.T?.Count > 0) x.Line = s.T[0].L;
            if (x == e) throw;
            throw x;
        }
    }

    object Eval(List<Tok> e, Scope sc)
    {
        var t = new List<Tok> { W("SELECT") }; t.AddRange(e);
        var binds = new List<(string, object)>();
        var sql = Rewrite(t, sc, binds, out _);
        using var c = Cmd(sql, binds);
        return c.ExecuteScalar();
    }

    bool Truth(List<Tok> cond, Scope sc)
    {
        var t = new List<Tok> { W("CASE"), W("WHEN") }; t.AddRange(cond);
        t.AddRange(new[] { W("THEN"), new Tok(TT.N, "1"), W("ELSE"), new Tok(TT.N, "0"), W("END") });
        return Convert.ToInt64(Eval(t, sc)) == 1;
    }

    void Declare(List<Tok> t, Scope sc)
    {
        foreach (var (a, b) in Lex.Split(t, 1, t.Count))
        {
            var name = t[a].S; int j = a + 1;
            if (j < b && t[j].Is("AS")) j++;
            if (t[j].Is("TABLE")) { MakeTemp(sc, name, ParseCols(t, j + 1, null, name), null); continue; }
            int eq = j; while (eq < b && !t[eq].P("=")) eq++;
            var ty = SqlType.Parse(Lex.Text(t.GetRange(j, eq - j)));
            if (ty == null && Catalog.Types.TryGetValue(t[eq - 1].Name, out var tt)) { MakeTemp(sc, name, tt, null); continue; }
            if (ty == null) throw new SqlErr(2715, $"Cannot find data type {t[j].S}.");
            sc[name] = new Var { T = ty, V = eq < b ? ty.FromDb(Eval(t.GetRange(eq + 1, b - eq - 1), sc)) : null };
        }
    }

    void Set(List<Tok> t, Scope sc)
    {
        if (t[1].T == TT.V)
        {
            if (!sc.TryGetValue(t[1].S, out var v)) throw new SqlErr(137, $"Must declare the scalar variable \"{t[1].S}\".", 15);
            var e = t.GetRange(3, t.Count - 3);
            if (t[2].S is "+=" or "-=") { e.Insert(0, O("(")); e.Add(O(")")); e.Insert(0, O(t[2].S[..1])); e.Insert(0, t[1]); }
            v.V = v.T.FromDb(Eval(e, sc));
            return;
        }
        var opt = t[1].S.ToUpperInvariant();
        if (opt == "CONTEXT_INFO") { var x = Eval(t.GetRange(2, t.Count - 2), sc); Ctx = x as byte[] ?? (x is string s ? Encoding.ASCII.GetBytes(s) : null); return; }
        bool on = t[^1].Is("ON");
        // Any other SET option, such as XACT_ABORT or ANSI_NULLS, is accepted and has no effect
        // here, whereas SQL Server applies it to the session.
        if (opt == "NOCOUNT") NoCount = on; else if (opt == "FMTONLY") FmtOnly = on; else if (opt == "NO_BROWSETABLE") Browse = on;
    }

    // SELECT @a = x, @b = y FROM ...: the last row's values go to the variables.
    void SelAssign(List<Tok> t, Scope sc)
    {
        int p = 1;
        if (t[1].Is("TOP")) p = t[2].P("(") ? Lex.Close(t, 2) + 1 : 3;
        int q = p, d = 0;
        for (; q < t.Count; q++) { if (t[q].P("(")) d++; else if (t[q].P(")")) d--; else if (d == 0 && t[q].T == TT.W && Array.Exists(ListEnd, w => t[q].Is(w))) break; }
        var nt = t.GetRange(0, p); var vars = new List<Var>();
        foreach (var (a, b) in Lex.Split(t, p, q))
        {
            if (!sc.TryGetValue(t[a].S, out var v)) throw new SqlErr(137, $"Must declare the scalar variable \"{t[a].S}\".", 15);
            vars.Add(v); if (nt.Count > p) nt.Add(O(","));
            nt.AddRange(t.GetRange(a + 2, b - a - 2));
        }
        nt.AddRange(t.GetRange(q, t.Count - q));
        var binds = new List<(string, object)>();
        using var c = Cmd(Rewrite(nt, sc, binds, out _), binds);
        using var r = c.ExecuteReader();
        while (r.Read()) for (int i = 0; i < vars.Count; i++) vars[i].V = vars[i].T.FromDb(r.GetValue(i));
    }

    void Done(int status, int cmd, long count) => Out.Done(status, cmd, count, InProc ? (byte)0xFF : (byte)0xFD);

    void RunSql(List<Tok> t, Scope sc)
    {
        var binds = new List<(string, object)>();
        var sql = Rewrite(t, sc, binds, out var inf);
        if (FmtOnly && inf == null) return;
        using var c = Cmd(sql, binds);
        using var r = c.ExecuteReader();
        if (r.FieldCount > 0) { Result(r, inf); return; }
        LastCount = Math.Max(0, r.RecordsAffected);
        if (t[0].Is("INSERT") || t[0].Is("UPDATE") || t[0].Is("DELETE") || t[0].Is("WITH"))
            Done(NoCount ? 1 : 0x11, t[0].Is("INSERT") ? 0xC3 : t[0].Is("DELETE") ? 0xC4 : 0xC5, LastCount);
    }

    void Result(SqliteDataReader r, List<RCol> inf)
    {
        var cols = Describe(r, inf, true, out var rows);
        Out.ColMetadata(cols);
        if (Browse) Out.BrowseInfo(cols);
        foreach (var row in rows)
        {
            var v = new object[cols.Count];
            for (int i = 0; i < v.Length; i++) v[i] = cols[i].Type.FromDb(row[i]);
            Out.Row(cols, v);
        }
        LastCount = rows.Count;
        Done(NoCount ? 1 : 0x11, 0xC1, rows.Count);
    }

    static readonly FieldInfo RecField = typeof(SqliteDataReader).GetField("_record", BindingFlags.NonPublic | BindingFlags.Instance);

    // Result columns: the declared type SQLite knows for table columns, else the inferred type, else the first value's storage class.
    List<OutCol> Describe(SqliteDataReader r, List<RCol> inf, bool guess, out List<object[]> rows)
    {
        var rec = RecField.GetValue(r);
        var st = (sqlite3_stmt)rec.GetType().GetProperty("Handle").GetValue(rec);
        int n = r.FieldCount; bool al = inf != null && inf.Count == n;
        var cols = new List<OutCol>();
        for (int i = 0; i < n; i++)
        {
            string tab = raw.sqlite3_column_table_name(st, i).utf8_to_string(), org = raw.sqlite3_column_origin_name(st, i).utf8_to_string();
            var c = new OutCol { Name = al && inf[i].N == "" ? "" : r.GetName(i), Type = SqlType.Parse(raw.sqlite3_column_decltype(st, i).utf8_to_string()) ?? (al ? inf[i].T : null) };
            if (tab != null)
            {
                c.Expr = false; c.BaseTable = tab; c.BaseCol = org;
                // Outside FMTONLY, every table column is described as nullable whatever its
                // definition, while SQL Server reports the column's declared nullability.
                if (Catalog.Tables.TryGetValue(tab, out var tb) && tb[org] is Col bc) { c.Identity = bc.Identity; c.Null = bc.Null || !FmtOnly; c.Key = bc.Key; }
            }
            cols.Add(c);
        }
        rows = new List<object[]>();
        if (!FmtOnly) while (r.Read()) { var a = new object[n]; r.GetValues(a); rows.Add(a); }
        // A computed column with no declared or inferred type takes its type from its first
        // non-null value. A column whose values are all null, or a query that returns no rows, is
        // described as int. SQL Server knows each expression's type whatever the data.
        for (int i = 0; i < n && guess; i++)
            if (cols[i].Type == null)
                cols[i].Type = rows.Select(x => x[i]).FirstOrDefault(x => x is not DBNull) switch
                {
                    long l => l is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt,
                    double => SqlType.Float, string => SqlType.Str, byte[] => SqlType.Bin, _ => SqlType.Int
                };
        return cols;
    }

    // ---- batches, RPC, bulk load ----
    public void Batch(string text, TdsOut o, int line = 1, string file = null)
    {
        Out = o; InProc = false; Sync();
        var sc = new Scope();
        try
        {
            var t = Lex.Tokens(text, line); int i = 0;
            foreach (var s in Parse(t, ref i, false))
            {
                try { if (Exec(s, sc)) break; }
                catch (Exception e) when (file != null) { var x = Map(e); Console.Error.WriteLine($"{file}:{x.Line}: {x.Message}"); }
            }
        }
        catch (Exception e)
        {
            // Outside script mode, the first failing statement ends the whole batch with one error
            // and status 2. In SQL Server, many errors, such as a key violation, end only the
            // statement, and the batch goes on.
            if (file != null) { var x = Map(e); Console.Error.WriteLine($"{file}:{(x.Line > 0 ? x.Line : line)}: {x.Message}"); }
            else { Fail(e); o.Done(2, 0, 0); return; }
        }
        finally { Cleanup(sc); }
        o.Done(0, 0, 0);
    }

    void Fail(Exception e) { var x = Map(e); Out.Error(x.Number, x.Class, x.Message, Math.Max(1, x.Line)); }

    public void Rpc(byte[] d, TdsOut o)
    {
        Out = o; Sync();
        var r = new TdsIn(d); r.SkipAllHeaders();
        while (r.More)
        {
            int nl = r.U16();
            // Of the numbered RPC procedures, only id 10 (sp_executesql) is recognised. Any other
            // id becomes "?" and fails as an unknown procedure, whereas SQL Server also runs
            // sp_prepare, sp_execute and the other numbered procedures.
            string name = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Chars(nl);
            r.U16();
            var args = new List<Arg>();
            while (r.More && r.B[r.P] != 0xFF && r.B[r.P] != 0x80 && r.B[r.P] != 0xFE)
            {
                var a = new Arg { Name = r.BStr() }; a.Out = (r.U8() & 1) != 0; a.Ti = r.Type(); a.V = r.Value(a.Ti); args.Add(a);
            }
            if (r.More) r.P++;
            InProc = true; int status = 0;
            try
            {
                if (Eq(name, "sp_executesql"))
                {
                    var sc = new Scope();
                    foreach (var a in args.Skip(2)) sc[a.Name] = new Var { T = TypeOf(a.Ti), V = a.V };
                    var t = Lex.Tokens((string)args[0].V); int i = 0;
                    try { foreach (var s in Parse(t, ref i, false)) if (Exec(s, sc)) break; } finally { Cleanup(sc); }
                    o.U8(0x79); o.I32(0);
                }
                else
                {
                    var pn = Norm(Lex.Tokens(name)).Last(x => x.Id).Name;
                    if (!Catalog.Procs.TryGetValue(pn, out var p)) throw new SqlErr(2812, $"Could not find stored procedure '{name}'.");
                    var sc = CallProc(p, args);
                    // The return status is always sent as 0, even when the procedure's RETURN gave
                    // another value; SQL Server sends that value.
                    o.U8(0x79); o.I32(0);
                    for (int k = 0; k < args.Count; k++)
                    {
                        var pp = args[k].Out ? p.Params.Find(x => NameEq(x.Name, args[k].Name)) : null;
                        if (pp != null) o.ReturnValue(k, args[k].Name, pp.Type, sc[pp.Name].V);
                    }
                }
            }
            catch (Exception e) { Fail(e); status = 2; }
            InProc = false;
            o.Done(status | (r.More ? 1 : 0), 0, 0, 0xFE);
        }
    }

    static bool NameEq(string a, string b) => Eq(a?.TrimStart('@'), b?.TrimStart('@'));

    static SqlType TypeOf(TypeInfo ti) => ti.T switch
    {
        0x26 or 0x30 or 0x34 or 0x38 or 0x7F => ti.Len switch { 1 => SqlType.Of(K.TinyInt), 2 => SqlType.Of(K.SmallInt), 8 => SqlType.BigInt, _ => SqlType.Int },
        0x68 or 0x32 => SqlType.Bit,
        0x6A or 0x6C => SqlType.Of(K.Dec, -1, ti.Prec, ti.Scale),
        0x6E => SqlType.Of(K.Dec, -1, 19, 4),
        0x6D or 0x3E or 0x3B => SqlType.Float,
        0x6F or 0x3D or 0x28 or 0x2A => SqlType.Date,
        0x24 => SqlType.Of(K.Guid),
        0xE7 or 0xEF => SqlType.Of(K.Str, ti.Len == 0xFFFF ? -1 : ti.Len / 2),
        0xA7 or 0xAF => SqlType.Of(K.Str, ti.Len == 0xFFFF ? -1 : ti.Len),
        _ => SqlType.Of(K.Bin, ti.Len == 0xFFFF ? -1 : ti.Len)
    };

    Scope CallProc(Routine p, List<Arg> args)
    {
        var sc = new Scope(); Depth++;
        bool nocount = NoCount;
        try
        {
            for (int k = 0; k < p.Params.Count; k++)
            {
                var pp = p.Params[k];
                var a = args.Find(x => NameEq(x.Name, pp.Name)) ?? (k < args.Count && string.IsNullOrEmpty(args[k].Name) ? args[k] : null);
                if (pp.TableType != null) { MakeTemp(sc, pp.Name, Catalog.Types[pp.TableType], a?.V as List<object[]>); continue; }
                // A parameter that is neither supplied nor defaulted silently becomes null, where
                // SQL Server refuses the call with error 201 because the parameter was not
                // supplied.
                var v = a != null ? a.V : pp.Default != null ? Eval(pp.Default, sc) : null;
                sc[pp.Name] = new Var { T = pp.Type, V = pp.Type.FromDb(v) };
            }
            foreach (var s in p.Body) if (Exec(s, sc)) break;
            return sc;
        }
        finally { Cleanup(sc); Depth--; NoCount = nocount; }
    }

    // A table variable or table-valued parameter: a temporary table that the statements name instead of @var.
    void MakeTemp(Scope sc, string var, Table type, List<object[]> rows)
    {
        var tab = "tv_" + var.TrimStart('@') + "_" + Depth;
        Raw($"DROP TABLE IF EXISTS temp.[{tab}]");
        Raw($"CREATE TEMP TABLE [{tab}] (" + string.Join(", ", type.Cols.Select(c => $"[{c.Name}] {c.Type.Decl}" + (c.Type.Kind is K.Str or K.Guid ? " COLLATE CI" : ""))) + ")");
        Temp[tab] = type; sc[var] = new Var { Tab = tab };
        if (rows == null) return;
        using var c = Cmd($"INSERT INTO [{tab}] VALUES (" + string.Join(",", type.Cols.Select((_, i) => "@p" + i)) + ")");
        foreach (var row in rows)
        {
            c.Parameters.Clear();
            for (int i = 0; i < type.Cols.Count; i++) c.Parameters.AddWithValue("@p" + i, SqlType.ToDb(i < row.Length ? type.Cols[i].Type.FromDb(row[i]) : null));
            c.ExecuteNonQuery();
        }
    }

    void Cleanup(Scope sc)
    {
        foreach (var v in sc.Values) if (v.Tab != null && Temp.Remove(v.Tab)) Raw($"DROP TABLE IF EXISTS temp.[{v.Tab}]");
    }

    List<object[]> ReadRows(string tab)
    {
        using var c = Cmd($"SELECT * FROM [{tab}]"); using var r = c.ExecuteReader();
        var l = new List<object[]>();
        while (r.Read()) { var a = new object[r.FieldCount]; r.GetValues(a); l.Add(a); }
        return l;
    }

    // EXEC proc [@p =] value [OUTPUT], ... inside T-SQL; and SqlBulkCopy's sp_tablecollations_100.
    void ExecStmt(List<Tok> t0, Scope sc)
    {
        int i = 1; Var ret = null;
        if (t0[i].T == TT.V && t0[i + 1].P("=")) { ret = sc[t0[i].S]; i += 2; }
        var t = Norm(t0.GetRange(i, t0.Count - i));
        var name = t[0].Name;
        if (name.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase)) { Collations(Convert.ToString(Eval(t.GetRange(1, t.Count - 1), sc))); return; }
        if (!Catalog.Procs.TryGetValue(name, out var p)) throw new SqlErr(2812, $"Could not find stored procedure '{name}'.");
        var args = new List<Arg>();
        foreach (var (a, b) in Lex.Split(t, 1, t.Count))
        {
            int x = a; string pn = null;
            if (t[a].T == TT.V && a + 1 < b && t[a + 1].P("=")) { pn = t[a].S; x = a + 2; }
            bool outp = t[b - 1].Is("OUTPUT") || t[b - 1].Is("OUT");
            var e = t.GetRange(x, (outp ? b - 1 : b) - x);
            var v = e.Count == 1 && e[0].T == TT.V && sc.TryGetValue(e[0].S, out var vv) ? vv : null;
            args.Add(new Arg { Name = pn, V = v?.Tab != null ? ReadRows(v.Tab) : v != null ? v.V : Eval(e, sc), OutVar = outp ? v : null });
        }
        bool inProc = InProc; InProc = true;
        try
        {
            var psc = CallProc(p, args);
            for (int k = 0; k < args.Count; k++)
            {
                if (args[k].OutVar == null) continue;
                var pp = args[k].Name != null ? p.Params.Find(x => NameEq(x.Name, args[k].Name)) : k < p.Params.Count ? p.Params[k] : null;
                if (pp != null) args[k].OutVar.V = args[k].OutVar.T.FromDb(psc[pp.Name].V);
            }
            // EXEC @r = proc always stores 0 rather than the value from the procedure's RETURN
            // statement, unlike SQL Server.
            if (ret != null) ret.V = 0;
        }
        finally { InProc = inProc; }
    }

    void Collations(string table)
    {
        var name = Norm(Lex.Tokens(table)).Last(x => x.Id).Name;
        if (!Catalog.Tables.TryGetValue(name, out var tb)) throw new SqlErr(208, $"Invalid object name '{table}'.");
        var cols = new List<OutCol> {
            new() { Name = "colid", Type = SqlType.Int }, new() { Name = "name", Type = SqlType.Of(K.Str, 128) },
            new() { Name = "tds_collation", Type = SqlType.Of(K.Bin, 5) }, new() { Name = "collation_name", Type = SqlType.Of(K.Str, 128) } };
        Out.ColMetadata(cols);
        int i = 0;
        foreach (var c in tb.Cols) { bool s = c.Type.Kind == K.Str; Out.Row(cols, new object[] { ++i, c.Name, s ? TdsOut.Collation : null, s ? "SQL_Latin1_General_CP1_CI_AS" : null }); }
        Done(0x11, 0xC1, i);
    }

    void Raise(List<Tok> t, Scope sc)
    {
        var a = t.Count > 1 && t[1].P("(") ? Lex.Split(t, 2, Lex.Close(t, 1)) : Lex.Split(t, 1, t.Count);
        object V(int i) => i < a.Count ? Eval(t.GetRange(a[i].a, a[i].b - a[i].a), sc) : null;
        if (t[0].Is("THROW")) throw new SqlErr(Convert.ToInt32(V(0)), Convert.ToString(V(1)));
        // Only the message text and severity are used: any substitution arguments after the state
        // are not filled into %s or %d placeholders, and a severity of 10 or less is dropped
        // silently. SQL Server formats the message and sends low-severity ones as informational
        // messages.
        var cls = Convert.ToInt32(V(1) ?? 16L);
        if (cls > 10) throw new SqlErr(50000, Convert.ToString(V(0)), (byte)cls);
    }

    public void Begin() { if (TranCount++ == 0) Raw("BEGIN"); }
    public void Commit() { if (TranCount > 0 && --TranCount == 0) Raw("COMMIT"); }
    public void Rollback() { if (TranCount == 0) return; TranCount = 0; try { Raw("ROLLBACK"); } catch (SqliteException) { } }
    public void Reset(bool keepTran) { Ctx = null; NoCount = FmtOnly = Browse = false; if (!keepTran) Rollback(); }

    // The rows of a BulkLoad message (after INSERT BULK): COLMETADATA, ROW tokens, DONE.
    public void BulkLoad(TdsIn r, TdsOut o)
    {
        Out = o; InProc = false;
        try
        {
            if (r.U8() != 0x81 || PendingBulk == null) throw new SqlErr(4804, "Bulk load without INSERT BULK metadata.");
            int n = r.U16(); var tis = new List<TypeInfo>(); var names = new List<string>();
            for (int i = 0; i < n; i++) { r.I32(); r.U16(); tis.Add(r.Type()); names.Add(r.BStr()); }
            if (!Catalog.Tables.TryGetValue(PendingBulk, out var tab)) throw new SqlErr(208, $"Invalid object name '{PendingBulk}'.");
            var cols = names.Select(x => tab[x] ?? throw new SqlErr(207, $"Invalid column name '{x}'.")).ToList();
            using var c = Cmd($"INSERT INTO [{tab.Name}] ({string.Join(",", names.Select(x => $"[{x}]"))}) VALUES ({string.Join(",", names.Select((_, i) => "@p" + i))})");
            long count = 0;
            Raw("SAVEPOINT bulk");
            try
            {
                while (r.More && r.U8() == 0xD1)
                {
                    c.Parameters.Clear();
                    for (int i = 0; i < n; i++) c.Parameters.AddWithValue("@p" + i, SqlType.ToDb(cols[i].Type.FromDb(r.Value(tis[i]))));
                    c.ExecuteNonQuery(); count++;
                }
                Raw("RELEASE bulk");
            }
            catch { Raw("ROLLBACK TO bulk"); Raw("RELEASE bulk"); throw; }
            o.Done(0x10, 0xC3, count);
        }
        catch (Exception e) { Fail(e); o.Done(2, 0, 0); }
        PendingBulk = null;
    }

    SqlErr Map(Exception e)
    {
        if (e is SqlErr s) return s;
        if (FuncErr != null) { var f = FuncErr; FuncErr = null; return f; }
        if (e is not SqliteException q) return new SqlErr(50000, e.Message);
        var m = q.Message; int p = m.IndexOf('\''); if (p >= 0) m = m[(p + 1)..].TrimEnd('.', '\'');
        string After(string w) => m.Contains(w) ? m[(m.IndexOf(w) + w.Length)..].Trim() : "";
        switch (q.SqliteExtendedErrorCode)
        {
            // A UNIQUE violation (2067) is reported the same as a primary-key violation, and the
            // constraint name is always made up as PK_ plus the table name. SQL Server names the
            // real constraint and reports unique indexes as error 2601 and UNIQUE KEY constraints
            // by their own text.
            case 1555: case 2067:
                var tb = After("failed:").Split('.')[0];
                return new SqlErr(2627, $"Violation of PRIMARY KEY constraint 'PK_{tb}'. Cannot insert duplicate key in object 'dbo.{tb}'.", 14);
            case 787: return new SqlErr(547, $"The statement conflicted with a FOREIGN KEY constraint. The conflict occurred in database \"{Bd}\".");
            case 1299: return new SqlErr(515, $"Cannot insert the value NULL into column '{After("failed:")}'; column does not allow nulls.");
        }
        if (m.Contains("no such table:")) return new SqlErr(208, $"Invalid object name '{After("no such table:")}'.");
        if (m.Contains("no such column:")) return new SqlErr(207, $"Invalid column name '{After("no such column:")}'.");
        if (m.Contains("no such function:")) return new SqlErr(195, $"'{After("no such function:")}' is not a recognized built-in function name.", 15);
        if (m.Contains("syntax error")) return new SqlErr(102, "Incorrect syntax: " + m, 15);
        return new SqlErr(50000, m);
    }

    // ---- DDL ----
    void Create(List<Tok> t)
    {
        int i = 1; if (t[i].Is("OR")) i += 2;
        if (t[i].Is("UNIQUE") || t[i].Is("CLUSTERED") || t[i].Is("NONCLUSTERED") || t[i].Is("INDEX")) { CreateIndex(t); return; }
        var what = t[i].S.ToUpperInvariant();
        int j = i + 1;
        if (t[j + 1].P(".")) j += 2;
        var name = t[j++].Name;
        switch (what)
        {
            case "TABLE":
                var defs = new List<string>();
                var tab = ParseCols(t, j, defs, name);
                Raw($"CREATE TABLE [{name}] ({string.Join(", ", defs)})");
                Catalog.Tables[name] = tab;
                break;
            case "TYPE":
                while (!t[j].P("(")) j++;
                Catalog.Types[name] = ParseCols(t, j, null, name);
                break;
            case "VIEW": CreateView(name, t, j); break;
            case "PROC": case "PROCEDURE": case "FUNCTION": CreateRoutine(name, t, j, what != "FUNCTION"); break;
            default: throw new SqlErr(50000, $"CREATE {what} is not supported by the stand-in.");
        }
        Catalog.Version++;
    }

    static bool IsAttr(Tok x) => x.Is("NOT") || x.Is("NULL") || x.Is("CONSTRAINT") || x.Is("PRIMARY") || x.Is("UNIQUE") || x.Is("DEFAULT") ||
                                 x.Is("CHECK") || x.Is("REFERENCES") || x.Is("FOREIGN") || x.Is("IDENTITY") || x.Is("COLLATE");

    // The column list of CREATE TABLE / CREATE TYPE / DECLARE @t TABLE; defs gets SQLite column and constraint definitions.
    Table ParseCols(List<Tok> t, int open, List<string> defs, string name)
    {
        var tab = new Table { Name = name };
        var cons = new List<List<Tok>>(); var tails = new List<List<string>>();
        foreach (var (a, b) in Lex.Split(t, open + 1, Lex.Close(t, open)))
        {
            if (t[a].Is("CONSTRAINT") || t[a].Is("PRIMARY") || t[a].Is("FOREIGN") || t[a].Is("UNIQUE") || t[a].Is("CHECK") || t[a].Is("INDEX"))
            {
                if (!t[a].Is("INDEX")) cons.Add(Norm(t.GetRange(a, b - a).Where(x => !x.Is("CLUSTERED") && !x.Is("NONCLUSTERED")).ToList()));
                continue;
            }
            var col = new Col { Name = t[a].Name };
            int te = a + 2;
            if (te < b && t[te].P("(")) te = Lex.Close(t, te) + 1;
            col.Type = SqlType.Parse(Lex.Text(t.GetRange(a + 1, te - a - 1))) ?? throw new SqlErr(2715, $"Cannot find data type {t[a + 1].S}.") { Line = t[a + 1].L };
            var tail = new List<string>();
            for (int k = te; k < b; k++)
            {
                var x = t[k];
                // The seed and increment are skipped. The column only gets generated values when
                // it becomes SQLite's integer AUTOINCREMENT rowid, which starts at 1 and steps by
                // 1. Otherwise it stays a plain column, while SQL Server generates values from the
                // given seed and increment.
                if (x.Is("IDENTITY")) { col.Identity = true; if (k + 1 < b && t[k + 1].P("(")) k = Lex.Close(t, k + 1); }
                else if (x.Is("NOT")) { col.Null = false; k++; }
                else if (x.Is("CONSTRAINT") || x.Is("COLLATE")) k++;
                else if (x.Is("PRIMARY")) { col.Key = true; col.Null = false; k++; tail.Add("PRIMARY KEY"); }
                else if (x.Is("UNIQUE")) tail.Add("UNIQUE");
                else if (x.Is("DEFAULT") || x.Is("CHECK") || x.Is("REFERENCES"))
                {
                    int e = k + 1;
                    while (e < b && !IsAttr(t[e])) e = t[e].P("(") ? Lex.Close(t, e) + 1 : e + 1;
                    var cl = Norm(t.GetRange(k + 1, e - k - 1));
                    tail.Add(x.Is("DEFAULT") ? "DEFAULT (" + Lex.Text(cl) + ")" : x.S + " " + Lex.Text(cl));
                    k = e - 1;
                }
            }
            tab.Cols.Add(col); tails.Add(tail);
        }
        List<Tok> pkCon = null; List<(int a, int b)> pk = null;
        foreach (var c in cons)
        {
            if (!c.Exists(x => x.Is("PRIMARY"))) continue;
            int po = c.FindIndex(x => x.P("(")); pkCon = c; pk = Lex.Split(c, po + 1, Lex.Close(c, po));
            foreach (var (x, _) in pk) if (tab[c[x].Name] is Col kc) { kc.Key = true; kc.Null = false; }
        }
        if (defs == null) return tab;
        if (cons.Exists(c => c.Exists(x => x.Is("FOREIGN")))) Catalog.Fks[name] = cons.Where(c => c.Exists(x => x.Is("FOREIGN"))).Select(c => c[0].Is("CONSTRAINT") ? c[1].Name : null).ToList();
        var ident = tab.Cols.Find(c => c.Identity);
        bool rowid = ident != null && (pk == null ? !tab.Cols.Exists(c => c.Key && c != ident) : pk.Count == 1 && Eq(pkCon[pk[0].a].Name, ident.Name));
        if (rowid) { ident.Key = true; ident.Null = false; }
        for (int i = 0; i < tab.Cols.Count; i++)
        {
            var col = tab.Cols[i];
            defs.Add(rowid && col == ident ? $"[{col.Name}] integer PRIMARY KEY AUTOINCREMENT" :
                $"[{col.Name}] {col.Type.Decl}" + (col.Type.Kind is K.Str or K.Guid ? " COLLATE CI" : "") + (col.Null ? "" : " NOT NULL") +
                (tails[i].Count > 0 ? " " + string.Join(" ", tails[i]) : ""));
        }
        foreach (var c in cons) if (!(rowid && c == pkCon)) defs.Add(Lex.Text(c));
        return tab;
    }

    void CreateIndex(List<Tok> t)
    {
        int on = t.FindIndex(x => x.Is("ON")), op = t.FindIndex(on, x => x.P("("));
        var nt = Norm(t.GetRange(on + 1, op - on - 1));
        // Only the parenthesised key list is kept: CLUSTERED, INCLUDE, WHERE and WITH options have
        // no effect, unlike SQL Server.
        Raw($"CREATE {(t[1].Is("UNIQUE") ? "UNIQUE " : "")}INDEX [{t[on - 1].Name}] ON [{nt.Last(x => x.Id).Name}] {Lex.Text(t.GetRange(op, Lex.Close(t, op) - op + 1))}");
    }

    void CreateView(string name, List<Tok> t, int j)
    {
        List<string> names = null;
        if (t[j].P("(")) { int c = Lex.Close(t, j); names = Lex.Split(t, j + 1, c).Select(s => t[s.a].Name).ToList(); j = c + 1; }
        while (t[j].Is("AS") || t[j].Is("WITH") || t[j].Is("SCHEMABINDING")) j++;
        int e = t.Count; while (e > j && t[e - 1].P(";")) e--;
        var binds = new List<(string, object)>();
        var sql = Rewrite(t.GetRange(j, e - j), new Scope(), binds, out var inf);
        Raw($"CREATE VIEW [{name}] AS {sql}");
        using var c2 = Cmd($"SELECT * FROM [{name}]");
        using var r = c2.ExecuteReader();
        bool f = FmtOnly; FmtOnly = true;
        try
        {
            var cols = Describe(r, inf, false, out _);
            Catalog.Tables[name] = new Table { Name = name, Cols = cols.Select((x, i) => new Col { Name = names != null && i < names.Count ? names[i] : x.Name, Type = x.Type }).ToList() };
        }
        finally { FmtOnly = f; }
    }

    void CreateRoutine(string name, List<Tok> t, int j, bool proc)
    {
        var r = new Routine { Name = name };
        bool paren = t[j].P("("); if (paren) j++;
        while (j < t.Count && t[j].T == TT.V)
        {
            var p = new Param { Name = t[j++].S };
            if (t[j].Is("AS")) j++;
            int s = j;
            if (j + 1 < t.Count && t[j + 1].P(".")) { s = j + 2; j += 2; }
            j++;
            if (j < t.Count && t[j].P("(")) j = Lex.Close(t, j) + 1;
            p.Type = SqlType.Parse(Lex.Text(t.GetRange(s, j - s)));
            if (p.Type == null)
            {
                if (!Catalog.Types.ContainsKey(t[s].Name)) throw new SqlErr(2715, $"Cannot find data type {t[s].S}.") { Line = t[s].L };
                p.TableType = t[s].Name;
            }
            if (t[j].P("="))
            {
                int e = j + 1;
                while (e < t.Count && !(t[e].P(",") || t[e].P(")") || t[e].Is("OUTPUT") || t[e].Is("OUT") || t[e].Is("READONLY") || t[e].Is("AS"))) e++;
                p.Default = t.GetRange(j + 1, e - j - 1); j = e;
            }
            while (t[j].Is("OUTPUT") || t[j].Is("OUT") || t[j].Is("READONLY")) { if (!t[j].Is("READONLY")) p.Out = true; j++; }
            r.Params.Add(p);
            if (t[j].P(",")) j++;
        }
        if (paren && t[j].P(")")) j++;
        void SkipWith() { if (t[j].Is("WITH")) while (!(t[j].Is("AS") && !t[j - 1].Is("EXECUTE"))) j++; }
        if (proc)
        {
            SkipWith(); j++;
            r.Body = Parse(t, ref j, false);
            Catalog.Procs[name] = r;
            return;
        }
        if (!t[j].Is("RETURNS")) throw new SqlErr(102, $"Incorrect syntax near '{t[j].S}'.", 15) { Line = t[j].L };
        j++;
        if (t[j].Is("TABLE"))
        {
            while (!t[j].Is("RETURN")) j++;
            j++;
            int e = t.Count; while (e > j && t[e - 1].P(";")) e--;
            r.Inline = t[j].P("(") && Lex.Close(t, j) == e - 1 ? t.GetRange(j + 1, e - j - 2) : t.GetRange(j, e - j);
        }
        else
        {
            if (t[j].T == TT.V) throw new SqlErr(50000, "Multi-statement table-valued functions are not supported by the stand-in.") { Line = t[j].L };
            int s = j++;
            if (t[j].P("(")) j = Lex.Close(t, j) + 1;
            r.Returns = SqlType.Parse(Lex.Text(t.GetRange(s, j - s)));
            SkipWith();
            if (t[j].Is("AS")) j++;
            r.Body = Parse(t, ref j, false);
        }
        Catalog.Funcs[name] = r;
    }

    void Drop(List<Tok> t)
    {
        var what = t[1].S.ToUpperInvariant(); int j = 2; bool ifx = false;
        if (t[j].Is("IF")) { j += 2; ifx = true; }
        var nt = Norm(t.GetRange(j, t.Count - j));
        foreach (var (_, b) in Lex.Split(nt, 0, nt.Count))
        {
            var name = nt[b - 1].Name;
            switch (what)
            {
                case "TABLE": case "VIEW": Raw($"DROP {what} {(ifx ? "IF EXISTS " : "")}[{name}]"); Catalog.Tables.Remove(name); break;
                case "PROC": case "PROCEDURE": Catalog.Procs.Remove(name); break;
                case "FUNCTION": Catalog.Funcs.Remove(name); break;
                case "TYPE": Catalog.Types.Remove(name); break;
            }
        }
        Catalog.Version++;
    }

    // ALTER TABLE: NOCHECK / CHECK CONSTRAINT switch foreign-key checking; ADD column; other constraint changes are accepted as no-ops.
    void Alter(List<Tok> t)
    {
        if (!t[1].Is("TABLE") || t.Count < 4) return;
        var nt = Norm(t.GetRange(2, t.Count - 2));
        int k = nt[1].P(".") ? 2 : 0;
        var name = nt[k].Name; var rest = nt.Skip(k + 1).ToList();
        // NOCHECK turns foreign-key checking off for the whole connection, or only defers it
        // inside a transaction, not just for the named table or constraint as SQL Server does.
        if (rest.Exists(x => x.Is("NOCHECK"))) { Raw(TranCount == 0 ? "PRAGMA foreign_keys=OFF" : "PRAGMA defer_foreign_keys=ON"); return; }
        if (rest.Count > 1 && rest.Exists(x => x.Is("CHECK")) && rest.Exists(x => x.Is("CONSTRAINT")))
        {
            if (TranCount == 0) Raw("PRAGMA foreign_keys=ON");
            using var c = Cmd($"PRAGMA foreign_key_check([{name}])"); using var r = c.ExecuteReader();
            if (rest[0].Is("WITH") && r.Read()) throw new SqlErr(547, $"The ALTER TABLE statement conflicted with the FOREIGN KEY constraint on table \"dbo.{name}\".");
            return;
        }
        // ALTER COLUMN, DROP COLUMN and ADD CONSTRAINT also fall through here and change nothing,
        // whereas SQL Server would change the table.
        if (rest[0].Is("ADD") && !rest[1].Is("CONSTRAINT") && Catalog.Tables.TryGetValue(name, out var tab))
        {
            var tmp = new List<Tok> { O("(") }; tmp.AddRange(rest.Skip(1)); tmp.Add(O(")"));
            var defs = new List<string>();
            var added = ParseCols(tmp, 0, defs, name);
            foreach (var d in defs) Raw($"ALTER TABLE [{name}] ADD COLUMN {d}");
            tab.Cols.AddRange(added.Cols);
        }
    }
}

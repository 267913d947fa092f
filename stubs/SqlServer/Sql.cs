// A stand-in for SQL Server written for this project: it speaks the part of TDS that Mono's
// System.Data.SqlClient uses and executes the SQL on SQLite.
// Sql.cs: T-SQL tokens, the rewriting of T-SQL into SQL that SQLite runs, and the inference of the
// SQL Server type of each result column.
using System.Text;

enum TT { W, Q, S, N, V, O } // word, [quoted name], 'string', number, @variable, operator

sealed class Tok
{
    public TT T; public string S; public int L;
    public Tok(TT t, string s, int l = 0) { T = t; S = s; L = l; }
    public bool Is(string w) => (T == TT.W || T == TT.O) && string.Equals(S, w, StringComparison.OrdinalIgnoreCase);
    public bool Id => T == TT.W || T == TT.Q;
    public string Name => T == TT.Q ? S[1..^1] : S;
    public string Lit => S[1..^1].Replace("''", "'");
    public override string ToString() => S;
}

static class Lex
{
    static bool IdChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
    static readonly string[] Ops2 = { "<>", "!=", "<=", ">=", "||", "+=", "-=" };

    public static List<Tok> Tokens(string s, int line = 1)
    {
        var r = new List<Tok>(); int i = 0, n = s.Length;
        int Lines(int a, int b) { int c = 0; for (int k = a; k < b && k < n; k++) if (s[k] == '\n') c++; return c; }
        while (i < n)
        {
            char c = s[i]; int st = i;
            if (c == '\n') { line++; i++; continue; }
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); e = e < 0 ? n : e + 2; line += Lines(i, e); i = e; continue; }
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                // The N prefix is dropped, so N'x' and 'x' give the same token, while SQL Server
                // types the first as nvarchar and the second as varchar.
                if (c != '\'') i++;
                int b = i++;
                while (i < n && !(s[i] == '\'' && (i + 1 >= n || s[i + 1] != '\''))) i += s[i] == '\'' ? 2 : 1;
                // An unclosed string runs to the end of the text without error here, where SQL
                // Server reports an unclosed quotation mark.
                i = Math.Min(i + 1, n);
                r.Add(new Tok(TT.S, s[b..i], line)); line += Lines(b, i); continue;
            }
            if (c == '[' || c == '"')
            {
                int e = s.IndexOf(c == '[' ? ']' : '"', i + 1); if (e < 0) e = n - 1;
                r.Add(new Tok(TT.Q, "[" + s[(i + 1)..e] + "]", line)); i = e + 1; continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                    var hex = s[(st + 2)..i];
                    r.Add(new Tok(TT.N, "X'" + (hex.Length % 2 == 1 ? "0" : "") + hex + "'", line)); continue;
                }
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i + 1 < n && (s[i] == 'e' || s[i] == 'E') && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')) { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                r.Add(new Tok(TT.N, s[st..i], line)); continue;
            }
            if (c == '@') { i++; while (i < n && (IdChar(s[i]) || s[i] == '@')) i++; r.Add(new Tok(TT.V, s[st..i], line)); continue; }
            if (char.IsLetter(c) || c == '_' || c == '#') { while (i < n && IdChar(s[i])) i++; r.Add(new Tok(TT.W, s[st..i], line)); continue; }
            var two = i + 1 < n ? s.Substring(i, 2) : "";
            if (Array.IndexOf(Ops2, two) >= 0) { r.Add(new Tok(TT.O, two, line)); i += 2; continue; }
            r.Add(new Tok(TT.O, c.ToString(), line)); i++;
        }
        return r;
    }

    public static string Text(IEnumerable<Tok> ts)
    {
        var sb = new StringBuilder(); Tok p = null;
        foreach (var t in ts) { if (p != null && t.S != "." && p.S != ".") sb.Append(' '); sb.Append(t.S); p = t; }
        return sb.ToString();
    }

    public static readonly HashSet<string> Kw = new(StringComparer.OrdinalIgnoreCase) {
        "SELECT","FROM","WHERE","AND","OR","NOT","ON","AS","WHEN","THEN","ELSE","END","CASE","IN","IS","LIKE","BETWEEN","SET","VALUES",
        "RETURN","BY","ORDER","GROUP","HAVING","UNION","ALL","DISTINCT","JOIN","INNER","LEFT","RIGHT","OUTER","CROSS","FULL","INTO","TOP",
        "EXISTS","LIMIT","IF","WHILE","BEGIN","DECLARE","INSERT","UPDATE","DELETE","ESCAPE","ASC","DESC","OVER","PARTITION","WITH",
        "COLLATE","EXCEPT","INTERSECT","APPLY","OPTION","NULL","USING","EXEC","EXECUTE" };
    public static bool IsKw(Tok t) => t.T == TT.W && Kw.Contains(t.S);

    public static int Close(List<Tok> t, int a) { int d = 0; for (int i = a; i < t.Count; i++) { if (t[i].S == "(" && t[i].T == TT.O) d++; else if (t[i].S == ")" && t[i].T == TT.O && --d == 0) return i; } return t.Count - 1; }
    static int Open(List<Tok> t, int b) { int d = 0; for (int i = b; i >= 0; i--) { if (t[i].S == ")" && t[i].T == TT.O) d++; else if (t[i].S == "(" && t[i].T == TT.O && --d == 0) return i; } return 0; }
    public static int CaseEnd(List<Tok> t, int a) { int c = 0; for (int i = a; i < t.Count; i++) { if (t[i].Is("CASE")) c++; else if (t[i].Is("END") && --c == 0) return i; } return t.Count - 1; }
    static int CaseStart(List<Tok> t, int b) { int c = 0; for (int i = b; i >= 0; i--) { if (t[i].Is("END")) c++; else if (t[i].Is("CASE") && --c == 0) return i; } return 0; }
    public static bool P(this Tok t, string s) => t.T == TT.O && t.S == s;

    // Splits [a,b) at top-level commas.
    public static List<(int a, int b)> Split(List<Tok> t, int a, int b)
    {
        var r = new List<(int, int)>(); int d = 0, s = a;
        for (int i = a; i < b; i++)
        {
            if (t[i].P("(")) d++; else if (t[i].P(")")) d--;
            else if (d == 0 && t[i].P(",")) { r.Add((s, i)); s = i + 1; }
        }
        if (b > s) r.Add((s, b));
        return r;
    }

    // The operand to the left of the operator at k: back over names, literals, calls, CASE..END and * / %.
    public static int LeftOperand(List<Tok> t, int k)
    {
        int j = k - 1; bool need = true;
        while (j >= 0)
        {
            var x = t[j];
            if (x.P(")")) { if (!need) break; j = Open(t, j) - 1; if (j >= 0 && t[j].Id && !IsKw(t[j])) j--; need = false; continue; }
            if (x.Is("END")) { if (!need) break; j = CaseStart(t, j) - 1; need = false; continue; }
            if (x.P(".") || x.P("*") || x.P("/") || x.P("%")) { need = true; j--; continue; }
            if (x.T is TT.N or TT.S or TT.V or TT.Q || x.Is("NULL") || (x.T == TT.W && !IsKw(x))) { if (!need) break; need = false; j--; continue; }
            break;
        }
        return j + 1;
    }

    public static int RightOperand(List<Tok> t, int k)
    {
        int j = k + 1; bool need = true;
        if (j < t.Count && (t[j].P("-") || t[j].P("+"))) j++;
        while (j < t.Count)
        {
            var x = t[j];
            if (x.P("(")) { j = Close(t, j) + 1; need = false; continue; }
            if (x.Is("CASE")) { if (!need) break; j = CaseEnd(t, j) + 1; need = false; continue; }
            if (x.P(".") || x.P("*") || x.P("/") || x.P("%")) { need = true; j++; continue; }
            if (x.T is TT.N or TT.S or TT.V or TT.Q || x.Is("NULL") || (x.T == TT.W && !IsKw(x))) { if (!need) break; need = false; j++; continue; }
            break;
        }
        return j;
    }
}

sealed class Src { public string Alias, Name; public List<RCol> Cols; }
sealed class RCol { public string N; public SqlType T; public bool E; }

partial class Engine
{
    readonly Dictionary<string, List<RCol>> Ctes = new(StringComparer.OrdinalIgnoreCase);
    List<Src> StmtSrc = new();
    static Tok W(string s) => new Tok(TT.W, s);
    static Tok O(string s) => new Tok(TT.O, s);

    // T-SQL statement tokens to SQLite text; the variables it reads go to binds; inf gets the result columns'
    // inferred names and types when it is a query.
    string Rewrite(List<Tok> t0, Scope sc, List<(string, object)> binds, out List<RCol> inf)
    {
        Ctes.Clear(); Sc = sc;
        var t = Norm(t0);
        t = Structure(t);
        if (t.Count > 0 && t[0].Is("WITH")) CteScan(t, 0);
        StmtSrc = Sources(t, 0, t.Count, true);
        for (int k = 0; k < t.Count; k++)
        {
            if (!t[k].P("+")) continue;
            int l = Lex.LeftOperand(t, k), r = Lex.RightOperand(t, k);
            if (l == k || r == k + 1) continue;
            // SQL Server concatenates with + only when both sides are strings, and otherwise
            // converts the string to the number's type ('1' + 1 is 2); here one side inferred as a
            // string is enough, so '1' + 1 becomes '1' || 1.
            if (Infer(t, l, k, StmtSrc)?.Kind == K.Str || Infer(t, k + 1, r, StmtSrc)?.Kind == K.Str) t[k] = O("||");
        }
        inf = t.Count > 0 && (t[0].Is("SELECT") || t[0].Is("WITH")) ? SelectCols(t, 0, t.Count) : null;
        var co = Coercions(t);
        var r2 = new List<Tok>();
        foreach (var k in t)
        {
            if (k.T != TT.V) { r2.Add(k); continue; }
            if (k.S.StartsWith("@@"))
            {
                switch (k.S.ToUpperInvariant())
                {
                    case "@@TRANCOUNT": r2.Add(new Tok(TT.N, TranCount.ToString())); break;
                    case "@@ROWCOUNT": r2.Add(new Tok(TT.N, LastCount.ToString())); break;
                    // @@IDENTITY and SCOPE_IDENTITY() both become last_insert_rowid(), while SQL
                    // Server gives @@IDENTITY the last identity value of any scope, triggers
                    // included, and SCOPE_IDENTITY() only that of the current scope.
                    case "@@IDENTITY": r2.Add(W("last_insert_rowid")); r2.Add(O("(")); r2.Add(O(")")); break;
                    // Any other global variable reads as 0, unlike SQL Server, where for example
                    // @@VERSION is a string and @@SPID the session id.
                    default: r2.Add(new Tok(TT.N, "0")); break;
                }
                continue;
            }
            if (!sc.TryGetValue(k.S, out var v)) throw new SqlErr(137, $"Must declare the scalar variable \"{k.S}\".", 15);
            if (v.Tab != null) { r2.Add(new Tok(TT.Q, "[" + v.Tab + "]")); continue; }
            var name = "@" + k.S[1..].ToLowerInvariant();
            r2.Add(new Tok(TT.V, name));
            object val = v.V;
            if (val is string && co.TryGetValue(name, out var ct) && ct.Kind != K.Str)
                try { val = ct.FromDb(val); } catch (SqlErr) { }
            binds.Add((name, SqlType.ToDb(val)));
        }
        return Lex.Text(r2);
    }

    // Token-level renames: dbo. prefixes, ISNULL, CONVERT, SCOPE_IDENTITY, LEN, and inline table-valued functions.
    List<Tok> Norm(List<Tok> t)
    {
        var r = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            // sys.objects becomes the single table name [sys_objects] here, in place of SQL
            // Server's catalog view in the sys schema.
            if (k.Id && i + 2 < t.Count && t[i + 1].P(".") && (k.Name.Equals("sys", StringComparison.OrdinalIgnoreCase) || k.Name.Equals("information_schema", StringComparison.OrdinalIgnoreCase)))
            { r.Add(new Tok(TT.Q, $"[{k.Name}_{t[i + 2].Name}]")); i += 2; continue; }
            if (k.Id && i + 1 < t.Count && t[i + 1].P("."))
            {
                // A dbo. schema, and the database and schema of a three-part name, are dropped so
                // that only the object name remains, while SQL Server resolves such names by
                // database and schema.
                if (k.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && (r.Count == 0 || !r[^1].P("."))) { i++; continue; }
                if (i + 3 < t.Count && t[i + 2].Id && t[i + 2].Name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && t[i + 3].P(".")) { i += 3; continue; }
                if (i + 2 < t.Count && t[i + 2].P(".")) { i += 2; continue; }
            }
            if (k.P(".") && i + 1 < t.Count && t[i + 1].P(".") && (r.Count == 0 || !r[^1].Id || Lex.IsKw(r[^1]))) { i++; continue; }
            if (k.Id && i + 1 < t.Count && t[i + 1].P("("))
            {
                int c = Lex.Close(t, i + 1);
                switch (k.Name.ToUpperInvariant())
                {
                    case "ISNULL": r.Add(W("ifnull")); continue;
                    // SQLite's length() counts trailing spaces, while SQL Server's LEN leaves them
                    // out, so LEN('a ') is 1 there and 2 here.
                    case "LEN": r.Add(W("length")); continue;
                    case "SCOPE_IDENTITY": r.Add(W("last_insert_rowid")); continue;
                    case "CONVERT":
                        // Only the type and the value of CONVERT are kept; a third style argument
                        // is dropped, while SQL Server uses it to choose a date or number format.
                        var ps = Lex.Split(t, i + 2, c);
                        r.Add(W("CAST")); r.Add(O("("));
                        r.AddRange(Norm(t.GetRange(ps[1].a, ps[1].b - ps[1].a)));
                        r.Add(W("AS")); r.AddRange(t.GetRange(ps[0].a, ps[0].b - ps[0].a)); r.Add(O(")"));
                        i = c; continue;
                }
                if (Catalog.Funcs.TryGetValue(k.Name, out var f) && f.Inline != null)
                {
                    var args = Lex.Split(t, i + 2, c);
                    var body = new List<Tok>();
                    foreach (var b in f.Inline)
                    {
                        int pi = b.T == TT.V ? f.Params.FindIndex(p => p.Name.Equals(b.S, StringComparison.OrdinalIgnoreCase)) : -1;
                        if (pi < 0) { body.Add(b); continue; }
                        body.Add(O("("));
                        if (pi < args.Count) body.AddRange(t.GetRange(args[pi].a, args[pi].b - args[pi].a)); else body.Add(W("NULL"));
                        body.Add(O(")"));
                    }
                    r.Add(O("(")); r.AddRange(Norm(body)); r.Add(O(")"));
                    i = c;
                    if (!(i + 1 < t.Count && (t[i + 1].Is("AS") || (t[i + 1].Id && !Lex.IsKw(t[i + 1]))))) { r.Add(W("AS")); r.Add(new Tok(TT.Q, "[" + f.Name + "]")); }
                    continue;
                }
            }
            r.Add(k);
        }
        return r;
    }

    // Statement-shape rewrites: (VALUES ..) AS v(c), TOP n, UPDATE .. FROM, TRUNCATE TABLE, SELECT .. INTO.
    static List<Tok> Structure(List<Tok> t)
    {
        for (int i = 0; i + 1 < t.Count; i++)
        {
            if (t[i].P("(") && t[i + 1].Is("VALUES"))
            {
                int c = Lex.Close(t, i), j = c + 1;
                if (j < t.Count && t[j].Is("AS")) j++;
                if (j + 1 < t.Count && t[j].Id && t[j + 1].P("("))
                {
                    int cc = Lex.Close(t, j + 1);
                    var names = Lex.Split(t, j + 2, cc);
                    var n = new List<Tok> { O("("), W("SELECT") };
                    for (int q = 0; q < names.Count; q++) { if (q > 0) n.Add(O(",")); n.Add(W("column" + (q + 1))); n.Add(W("AS")); n.Add(t[names[q].a]); }
                    n.Add(W("FROM")); n.AddRange(t.GetRange(i, c - i + 1)); n.Add(O(")")); n.Add(W("AS")); n.Add(t[j]);
                    t.RemoveRange(i, cc - i + 1); t.InsertRange(i, n);
                }
            }
            if (t[i].Is("TOP") && i > 0 && (t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT")))
            {
                int e = i + 1 < t.Count && t[i + 1].P("(") ? Lex.Close(t, i + 1) : i + 1;
                var n = t.GetRange(i + 1, e - i);
                int d = 0, end = e + 1;
                for (; end < t.Count; end++) { if (t[end].P("(")) d++; else if (t[end].P(")") && d-- == 0) break; else if (d == 0 && t[end].P(";")) break; }
                t.InsertRange(end, new[] { W("LIMIT") }.Concat(n));
                t.RemoveRange(i, e - i + 1);
            }
        }
        if (t.Count > 2 && t[0].Is("TRUNCATE")) { t[0] = W("DELETE"); t[1] = W("FROM"); }
        // t.col items get "AS col", so that ORDER BY col names the result column as in SQL Server.
        for (int i = t.Count - 1; i >= 0; i--)
        {
            if (!t[i].Is("SELECT")) continue;
            int q = i + 1, d = 0;
            for (; q < t.Count; q++) { if (t[q].P("(")) d++; else if (t[q].P(")") && --d < 0) break; else if (d == 0 && t[q].T == TT.W && Array.Exists(ListEnd, w => t[q].Is(w))) break; }
            var items = Lex.Split(t, i + 1 < q && t[i + 1].Is("DISTINCT") ? i + 2 : i + 1, q);
            for (int k = items.Count - 1; k >= 0; k--)
            {
                var (x, y) = items[k];
                if (y - x == 3 && t[x].Id && t[x + 1].P(".") && t[x + 2].Id) t.InsertRange(y, new[] { W("AS"), t[x + 2] });
            }
        }
        if (t.Count > 3 && t[0].Is("UPDATE"))
        {
            int f = -1, w = t.Count, d = 0;
            for (int i = 2; i < t.Count; i++)
            {
                if (t[i].P("(")) d++; else if (t[i].P(")")) d--;
                else if (d == 0 && t[i].Is("FROM") && f < 0) f = i;
                else if (d == 0 && t[i].Is("WHERE") && f >= 0) { w = i; break; }
            }
            if (f > 0 && w - f <= 4 && w - f >= 2)
            {
                var tab = t[f + 1]; var alias = t[w - 1];
                if (tab.Name.Equals(t[1].Name, StringComparison.OrdinalIgnoreCase) || alias.Name.Equals(t[1].Name, StringComparison.OrdinalIgnoreCase))
                {
                    t.RemoveRange(f, w - f);
                    t[1] = tab;
                    if (alias != tab) for (int i = t.Count - 2; i > 1; i--) if (t[i].Id && t[i].Name == alias.Name && t[i + 1].P(".")) t.RemoveRange(i, 2);
                }
            }
        }
        if (t.Count > 0 && t[0].Is("SELECT"))
        {
            int d = 0;
            for (int i = 1; i + 1 < t.Count; i++)
            {
                if (t[i].P("(")) d++; else if (t[i].P(")")) d--;
                else if (d == 0 && t[i].Is("INTO"))
                {
                    var name = t[i + 1]; t.RemoveRange(i, 2);
                    // SELECT .. INTO becomes CREATE TABLE .. AS SELECT, and SQLite gives such a
                    // table no primary key or constraints, while SQL Server's SELECT INTO keeps
                    // the IDENTITY property of an identity column.
                    t.InsertRange(0, new[] { W("CREATE"), W("TABLE"), name, W("AS") });
                    break;
                }
                else if (d == 0 && t[i].Is("FROM")) break;
            }
        }
        return t;
    }

    // Parameters compared with or assigned to a column take the column's type (as SQL Server converts them).
    Dictionary<string, SqlType> Coercions(List<Tok> t)
    {
        var r = new Dictionary<string, SqlType>();
        void Add(Tok v, SqlType ty) { if (ty != null) r["@" + v.S[1..].ToLowerInvariant()] = ty; }
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].T != TT.V) continue;
            if (i >= 2 && t[i - 1].P("=") && t[i - 2].Id) Add(t[i], ColType(i >= 4 && t[i - 3].P(".") ? t[i - 4].Name : null, t[i - 2].Name, StmtSrc));
            else if (i + 2 < t.Count && t[i + 1].P("=") && t[i + 2].Id)
            {
                bool q = i + 4 < t.Count && t[i + 3].P(".");
                Add(t[i], q ? ColType(t[i + 2].Name, t[i + 4].Name, StmtSrc) : ColType(null, t[i + 2].Name, StmtSrc));
            }
        }
        if (t.Count > 4 && t[0].Is("INSERT"))
        {
            int j = t[1].Is("INTO") ? 2 : 1;
            var cols = TableCols(t[j].Name);
            if (cols == null || j + 1 >= t.Count) return r;
            var names = new List<string>();
            int v = j + 1;
            if (t[v].P("(")) { int c = Lex.Close(t, v); foreach (var s in Lex.Split(t, v + 1, c)) names.Add(t[s.a].Name); v = c + 1; }
            else names = cols.Select(c => c.N).ToList();
            if (v >= t.Count || !t[v].Is("VALUES")) return r;
            for (int i = v + 1; i < t.Count && t[i].P("("); )
            {
                int c = Lex.Close(t, i); var items = Lex.Split(t, i + 1, c);
                for (int q = 0; q < items.Count && q < names.Count; q++)
                    if (items[q].b - items[q].a == 1 && t[items[q].a].T == TT.V) Add(t[items[q].a], cols.Find(x => x.N.Equals(names[q], StringComparison.OrdinalIgnoreCase))?.T);
                i = c + 1; if (i < t.Count && t[i].P(",")) i++;
            }
        }
        return r;
    }

    List<RCol> TableCols(string name)
    {
        if (Ctes.TryGetValue(name, out var c)) return c;
        if (Temp.TryGetValue(name, out var tb) || Catalog.Tables.TryGetValue(name, out tb)) return tb.Cols.Select(x => new RCol { N = x.Name, T = x.Type }).ToList();
        return null;
    }

    // WITH a(cols) AS (...), b AS (...): registers each CTE's columns; returns the index of the main statement.
    int CteScan(List<Tok> t, int i)
    {
        i++;
        if (i < t.Count && t[i].Is("RECURSIVE")) i++;
        while (i < t.Count && t[i].Id)
        {
            var name = t[i++].Name; List<string> names = null;
            if (t[i].P("(")) { int c = Lex.Close(t, i); names = Lex.Split(t, i + 1, c).Select(s => t[s.a].Name).ToList(); i = c + 1; }
            if (t[i].Is("AS")) i++;
            int e = Lex.Close(t, i);
            var cols = SelectCols(t, i + 1, e) ?? new List<RCol>();
            if (names != null) for (int q = 0; q < names.Count; q++) { if (q < cols.Count) cols[q].N = names[q]; else cols.Add(new RCol { N = names[q] }); }
            Ctes[name] = cols;
            i = e + 1;
            if (i < t.Count && t[i].P(",")) i++; else break;
        }
        return i;
    }

    // The tables, views, subqueries and CTEs named after FROM / JOIN / UPDATE / INTO in [a,b).
    List<Src> Sources(List<Tok> t, int a, int b, bool deep)
    {
        var r = new List<Src>(); int d = 0;
        for (int i = a; i < b; i++)
        {
            var k = t[i];
            if (k.P("(")) { d++; continue; }
            if (k.P(")")) { d--; continue; }
            if (d > 0 && !deep) continue;
            if (!(k.Is("FROM") || k.Is("JOIN") || k.Is("INTO") || k.Is("UPDATE") || k.Is("APPLY"))) continue;
            int j = i + 1;
            while (j < b)
            {
                var s = new Src();
                if (t[j].P("("))
                {
                    int c = Lex.Close(t, j);
                    if (j + 1 < b && (t[j + 1].Is("SELECT") || t[j + 1].Is("WITH"))) s.Cols = SelectCols(t, j + 1, c);
                    j = c + 1;
                }
                else if (t[j].Id)
                {
                    while (j + 2 < b && t[j + 1].P(".")) j += 2;
                    s.Name = t[j].Name; s.Cols = TableCols(s.Name); j++;
                    if (j < b && t[j].P("(") && !k.Is("INTO")) j = Lex.Close(t, j) + 1;
                }
                else break;
                if (j < b && t[j].Is("AS")) j++;
                s.Alias = j < b && t[j].Id && !Lex.IsKw(t[j]) ? t[j++].Name : s.Name;
                r.Add(s);
                if (j < b && t[j].P(",") && k.Is("FROM")) { j++; continue; }
                break;
            }
        }
        return r;
    }

    static readonly string[] ListEnd = { "FROM", "INTO", "WHERE", "GROUP", "ORDER", "HAVING", "LIMIT", "UNION", "EXCEPT", "INTERSECT", "OPTION" };

    // The result columns of the query in [a,b): names (empty for an expression without alias) and types.
    List<RCol> SelectCols(List<Tok> t, int a, int b)
    {
        if (a < b && t[a].Is("WITH")) a = CteScan(t, a);
        List<RCol> res = null;
        int s = a, d = 0;
        for (int i = a; i <= b; i++)
        {
            if (i < b) { if (t[i].P("(")) d++; else if (t[i].P(")")) d--; }
            if (i < b && !(d == 0 && (t[i].Is("UNION") || t[i].Is("EXCEPT") || t[i].Is("INTERSECT")))) continue;
            var cols = ArmCols(t, s, i);
            if (cols == null) return res;
            if (res == null) res = cols;
            else if (res.Count == cols.Count) for (int q = 0; q < res.Count; q++) res[q].T = SqlType.Max(res[q].T, cols[q].T);
            s = i + 1; if (s < b && t[s].Is("ALL")) s++;
        }
        return res;
    }

    List<RCol> ArmCols(List<Tok> t, int s, int e)
    {
        if (s >= e) return null;
        if (t[s].P("(")) return SelectCols(t, s + 1, Lex.Close(t, s));
        if (!t[s].Is("SELECT")) return null;
        int p = s + 1, d = 0, q;
        if (p < e && (t[p].Is("DISTINCT") || t[p].Is("ALL"))) p++;
        for (q = p; q < e; q++)
        {
            if (t[q].P("(")) d++; else if (t[q].P(")")) d--;
            else if (d == 0 && t[q].T == TT.W && Array.Exists(ListEnd, w => t[q].Is(w))) break;
        }
        var src = Sources(t, q, e, false);
        var all = src.Concat(StmtSrc).ToList();
        var cols = new List<RCol>();
        foreach (var (x0, y0) in Lex.Split(t, p, q))
        {
            int x = x0, y = y0;
            while (y - x > 2 && t[x].P("(") && !t[x + 1].Is("SELECT") && Lex.Close(t, x) == y - 1) { x++; y--; }
            if (y - x == 1 && t[x].P("*")) { foreach (var sr in src) { if (sr.Cols == null) return null; cols.AddRange(sr.Cols.Select(c => new RCol { N = c.N, T = c.T })); } continue; }
            if (y - x == 3 && t[x + 2].P("*")) { var sr = src.Find(z => Eq(z.Alias, t[x].Name)); if (sr?.Cols == null) return null; cols.AddRange(sr.Cols.Select(c => new RCol { N = c.N, T = c.T })); continue; }
            string alias = null; int ey = y;
            if (y - x >= 3 && t[y - 2].Is("AS")) { alias = t[y - 1].Name; ey = y - 2; if (t[y - 1].T == TT.S) alias = t[y - 1].Lit; }
            else if (y - x >= 2 && (t[y - 1].Id && !Lex.IsKw(t[y - 1]) || t[y - 1].T == TT.S) && !t[y - 2].P(".") &&
                     (t[y - 2].P(")") || t[y - 2].Is("END") || t[y - 2].T is TT.N or TT.S or TT.V or TT.Q || t[y - 2].T == TT.W && !Lex.IsKw(t[y - 2])))
            { alias = t[y - 1].T == TT.S ? t[y - 1].Lit : t[y - 1].Name; ey = y - 1; }
            bool colRef = (ey - x == 1 && t[x].Id && !Lex.IsKw(t[x])) || (ey - x == 3 && t[x].Id && t[x + 1].P(".") && t[x + 2].Id);
            cols.Add(new RCol { N = alias ?? (colRef ? t[ey - 1].Name : ""), T = Infer(t, x, ey, all), E = !colRef });
        }
        return cols;
    }

    static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    SqlType ColType(string q, string c, List<Src> src)
    {
        foreach (var s in src.Concat(StmtSrc))
            if ((q == null || Eq(s.Alias, q) || Eq(s.Name, q)) && s.Cols?.Find(x => Eq(x.N, c)) is RCol rc) return rc.T;
        if (q == null) foreach (var tb in Catalog.Tables.Values) if (tb[c] is Col col) return col.Type;
        return null;
    }

    // The SQL Server type of the expression in [a,b), or null when nothing tells.
    SqlType Infer(List<Tok> t, int a, int b, List<Src> src)
    {
        if (a >= b) return null;
        if (t[a].P("(") && Lex.Close(t, a) == b - 1)
            return t[a + 1].Is("SELECT") || t[a + 1].Is("WITH") ? SelectCols(t, a + 1, b - 1)?.FirstOrDefault()?.T : Infer(t, a + 1, b - 1, src);
        var parts = new List<(int, int)>(); bool plus = false, cat = false; int d = 0, st = a;
        for (int i = a; i < b; i++)
        {
            var k = t[i];
            if (k.P("(")) d++; else if (k.P(")")) d--;
            else if (d == 0 && k.Is("CASE")) i = Lex.CaseEnd(t, i);
            else if (d == 0 && k.T == TT.O && k.S is "+" or "-" or "*" or "/" or "%" or "||" && i > st && !(t[i - 1].T == TT.O && !t[i - 1].P(")")))
            { parts.Add((st, i)); st = i + 1; plus |= k.S == "+"; cat |= k.S == "||"; }
        }
        if (parts.Count > 0)
        {
            parts.Add((st, b));
            SqlType r = null;
            foreach (var (x, y) in parts) { var ty = Infer(t, x, y, src); if (ty?.Kind == K.Str && plus) cat = true; r = SqlType.Max(r, ty); }
            return cat ? SqlType.Str : r;
        }
        var f = t[a];
        if (f.P("-") || f.P("+")) return Infer(t, a + 1, b, src);
        if (b - a == 1)
        {
            // Literal types differ from SQL Server: 1.5 is decimal(38,1) here but decimal(2,1)
            // there, 1e5 is decimal here but float there, and 3000000000 is bigint here but
            // decimal(10,0) there.
            if (f.T == TT.N) return f.S.StartsWith("X'") ? SqlType.Bin : f.S.Contains('.') || f.S.Contains('e') || f.S.Contains('E') ? SqlType.Of(K.Dec, -1, 38, (byte)(f.S.Contains('.') ? f.S.Length - f.S.IndexOf('.') - 1 : 0)) : long.Parse(f.S) > int.MaxValue ? SqlType.BigInt : SqlType.Int;
            if (f.T == TT.S) return SqlType.Str;
            if (f.T == TT.V) return f.S.StartsWith("@@") ? SqlType.Int : Sc != null && Sc.TryGetValue(f.S, out var v) ? v.T : null;
            if (f.Is("NULL")) return null;
        }
        if (f.Is("CASE"))
        {
            int e = Lex.CaseEnd(t, a), cs = 0, s0 = -1; SqlType r = null; d = 0;
            for (int i = a + 1; i <= e; i++)
            {
                var x = t[i];
                if (i < e)
                {
                    if (x.P("(")) { d++; continue; }
                    if (x.P(")")) { d--; continue; }
                    if (x.Is("CASE")) { cs++; continue; }
                    if (x.Is("END") && cs > 0) { cs--; continue; }
                }
                if (d != 0 || cs != 0 || !(i == e || x.Is("WHEN") || x.Is("ELSE") || x.Is("THEN"))) continue;
                if (s0 >= 0) { r = SqlType.Max(r, Infer(t, s0, i, src)); s0 = -1; }
                if (x.Is("THEN") || x.Is("ELSE")) s0 = i + 1;
            }
            return r;
        }
        if (f.Id && b - a > 2 && t[a + 1].P("("))
        {
            int c = Lex.Close(t, a + 1);
            var args = Lex.Split(t, a + 2, c);
            SqlType Arg(int n) => n < args.Count ? Infer(t, args[n].a + (t[args[n].a].Is("DISTINCT") ? 1 : 0), args[n].b, src) : null;
            switch (f.Name.ToLowerInvariant())
            {
                case "cast":
                    int asAt = -1; d = 0;
                    for (int i = a + 2; i < c; i++) { if (t[i].P("(")) d++; else if (t[i].P(")")) d--; else if (d == 0 && t[i].Is("AS")) asAt = i; }
                    return asAt < 0 ? null : SqlType.Parse(Lex.Text(t.GetRange(asAt + 1, c - asAt - 1)));
                case "count": return SqlType.Int;
                case "count_big": case "row_number": case "rank": case "dense_rank": return SqlType.BigInt;
                case "sum": case "avg":
                    var at = Arg(0);
                    return at?.Kind == K.Dec ? SqlType.Of(K.Dec, -1, 38, f.S.Equals("avg", StringComparison.OrdinalIgnoreCase) ? Math.Max(at.Scale, (byte)6) : at.Scale) : at?.Kind is K.Bit or K.TinyInt or K.SmallInt ? SqlType.Int : at;
                case "max": case "min": case "abs": case "round": case "floor": case "ceiling": case "nullif": return Arg(0);
                case "ifnull": case "isnull": return Arg(0) ?? Arg(1);
                case "coalesce": { SqlType r = null; for (int n = 0; n < args.Count; n++) r = SqlType.Max(r, Arg(n)); return r; }
                case "iif": return SqlType.Max(Arg(1), Arg(2));
                case "length": case "len": case "charindex": case "instr": case "datalength": return SqlType.Int;
                case "upper": case "lower": case "ltrim": case "rtrim": case "trim": case "substring": case "substr": case "replace": case "left": case "right": case "str": case "concat": return SqlType.Str;
                case "sqrt": case "square": case "exp": case "log": case "log10": case "pi": return SqlType.Float;
                case "getdate": return SqlType.Date;
                case "newid": return SqlType.Of(K.Guid);
                case "context_info": return SqlType.Of(K.Bin, 128);
                case "last_insert_rowid": return SqlType.Of(K.Dec, -1, 38, 0);
            }
            return Catalog.Funcs.TryGetValue(f.Name, out var fn) ? fn.Returns : null;
        }
        if (b - a == 1 && f.Id) return ColType(null, f.Name, src);
        if (b - a == 3 && f.Id && t[a + 1].P(".") && t[a + 2].Id) return ColType(f.Name, t[a + 2].Name, src);
        return null;
    }
}

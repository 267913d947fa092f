// A stand-in for SQL Server written for this project: it speaks the part of TDS that Mono's
// System.Data.SqlClient uses and executes the SQL on SQLite.
// Types.cs: SQL Server types (declared and inferred), value conversion, and the schema catalogue.
using System.Globalization;

// In SQL Server's order of precedence, lowest first.
enum K { Bin, Str, Guid, Bit, TinyInt, SmallInt, Int, BigInt, Dec, Float, DateTime }

sealed class SqlType
{
    public K Kind; public int Len = -1; public byte Prec = 18, Scale;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public static SqlType Of(K k, int len = -1, byte prec = 18, byte scale = 0) => new SqlType { Kind = k, Len = len, Prec = prec, Scale = scale };
    public static readonly SqlType Int = Of(K.Int), Str = Of(K.Str), Bit = Of(K.Bit), Float = Of(K.Float), BigInt = Of(K.BigInt), Bin = Of(K.Bin), Date = Of(K.DateTime);
    public bool IsNum => Kind >= K.Bit && Kind <= K.Float;

    // "int", "decimal(10,2)", "nvarchar(max)", "varbinary(50)"...; null when it is no SQL Server type.
    public static SqlType Parse(string s)
    {
        if (s == null) return null;
        s = s.Trim().ToLowerInvariant();
        int p = s.IndexOf('(');
        string n = (p < 0 ? s : s[..p]).Trim().Trim('[', ']');
        var a = p < 0 ? Array.Empty<string>() : s[(p + 1)..].TrimEnd(')', ' ').Split(',');
        int A(int i, int d) => i < a.Length && int.TryParse(a[i].Trim(), out var v) ? v : d;
        switch (n)
        {
            case "int": case "integer": return Int;
            case "bigint": return BigInt;
            case "smallint": return Of(K.SmallInt);
            case "tinyint": return Of(K.TinyInt);
            case "bit": return Bit;
            case "decimal": case "numeric": return Of(K.Dec, -1, (byte)A(0, 18), (byte)A(1, 0));
            // Both money and smallmoney become decimal(19,4) here; in SQL Server they are distinct
            // types, and the range of smallmoney fits only decimal(10,4).
            case "money": case "smallmoney": return Of(K.Dec, -1, 19, 4);
            case "float": case "real": case "double": return Float;
            // date, datetime2 and smalldatetime all become datetime here, whereas SQL Server keeps
            // them as separate types, date with no time part and datetime2 with finer precision.
            case "datetime": case "datetime2": case "date": case "smalldatetime": return Date;
            case "uniqueidentifier": return Of(K.Guid);
            case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext": case "sysname":
                return Of(K.Str, a.Length == 0 || n.EndsWith("text") ? -1 : A(0, -1));
            case "varbinary": case "binary": case "image": return Of(K.Bin, a.Length == 0 || n == "image" ? -1 : A(0, -1));
        }
        return null;
    }

    // The type of an expression combining a and b (CASE arms, UNION arms, arithmetic).
    public static SqlType Max(SqlType a, SqlType b)
    {
        if (a == null || b == null) return a ?? b;
        if (a.Kind != b.Kind) return a.Kind > b.Kind ? a : b;
        // Two decimals always give precision 38 with the larger scale here; SQL Server derives the
        // precision from both operands and the operation, capping it at 38.
        if (a.Kind == K.Dec) return Of(K.Dec, -1, 38, Math.Max(a.Scale, b.Scale));
        if (a.Kind == K.Str || a.Kind == K.Bin) return a.Len < 0 || b.Len < 0 ? Of(a.Kind) : Of(a.Kind, Math.Max(a.Len, b.Len));
        return a;
    }

    // A value as SQLite holds it (long, double, string, byte[]) to the .NET value of this type; null for NULL.
    public object FromDb(object v)
    {
        if (v == null || v is DBNull) return null;
        try
        {
            switch (Kind)
            {
                case K.Int: case K.SmallInt: case K.TinyInt: case K.BigInt:
                    // A string such as '1.5' is parsed as a decimal and truncated to 1 here, while
                    // SQL Server fails with error 245 when converting it to an integer type.
                    long l = v switch { long x => x, double d => (long)Math.Truncate(d), bool b => b ? 1 : 0, string s => long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out var x) ? x : (long)Math.Truncate(decimal.Parse(s.Trim(), NumberStyles.Float, Inv)), _ => Convert.ToInt64(v, Inv) };
                    return Kind switch { K.Int => checked((int)l), K.SmallInt => checked((short)l), K.TinyInt => checked((byte)l), _ => (object)l };
                case K.Bit:
                    return v switch { long x => x != 0, double d => d != 0, bool b => b, string s => s.Trim().ToLowerInvariant() switch { "true" or "1" => true, "false" or "0" => false, _ => throw new FormatException() }, _ => Convert.ToBoolean(v, Inv) };
                case K.Dec:
                    var m = v switch { string s => decimal.Parse(s.Trim(), NumberStyles.Float, Inv), bool b => b ? 1m : 0m, _ => Convert.ToDecimal(v, Inv) };
                    return Math.Round(m, Scale, MidpointRounding.AwayFromZero);
                case K.Float: return v is string fs ? double.Parse(fs.Trim(), NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);
                case K.Str:
                    return v switch { string s => s, double d => d.ToString("R", Inv), decimal d => d.ToString(Inv), DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv), bool b => b ? "1" : "0", byte[] bs => System.Text.Encoding.UTF8.GetString(bs), _ => Convert.ToString(v, Inv) };
                case K.DateTime:
                    if (v is DateTime dt) return dt;
                    var ds = v.ToString().Trim();
                    if (DateTime.TryParse(ds, Inv, DateTimeStyles.None, out dt) || DateTime.TryParse(ds, CultureInfo.GetCultureInfo("es-ES"), DateTimeStyles.None, out dt)) return dt;
                    throw new FormatException();
                case K.Guid: return v switch { Guid g => g, byte[] b => new Guid(b), _ => Guid.Parse(v.ToString()) };
                default: return v switch { byte[] b => b, string s => System.Text.Encoding.UTF8.GetBytes(s), Guid g => g.ToByteArray(), _ => throw new FormatException() };
            }
        }
        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
        {
            // An integer out of range for its type, such as 300 for tinyint, also ends here as
            // error 245, whereas SQL Server reports an arithmetic overflow error rather than a
            // conversion failure.
            throw new SqlErr(245, $"Conversion failed when converting the value '{v}' to data type {Kind.ToString().ToLowerInvariant()}.");
        }
    }

    // A .NET value to what SQLite stores.
    public static object ToDb(object v) => v switch
    {
        null or DBNull => DBNull.Value,
        bool b => b ? 1L : 0L,
        int or short or byte or long => Convert.ToInt64(v),
        decimal d => (double)d,
        float f => (double)f,
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv),
        Guid g => g.ToString().ToUpperInvariant(),
        _ => v
    };

    // What SQLite should be told the column is (lower case, so that it is never taken for a storage class name).
    public string Decl => Kind switch
    {
        K.Dec => $"decimal({Prec},{Scale})",
        K.Str => Len < 0 ? "nvarchar" : $"nvarchar({Len})",
        K.Bin => Len < 0 ? "varbinary" : $"varbinary({Len})",
        K.DateTime => "datetime", K.Guid => "uniqueidentifier",
        _ => Kind.ToString().ToLowerInvariant()
    };
}

sealed class SqlErr : Exception
{
    public int Number, Line; public byte Class;
    public SqlErr(int n, string m, byte cls = 16) : base(m) { Number = n; Class = cls; }
}

sealed class Col { public string Name; public SqlType Type; public bool Identity, Null = true, Key; }

sealed class Table
{
    public string Name; public List<Col> Cols = new();
    public Col this[string n] => Cols.Find(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase));
}

sealed class Param { public string Name; public SqlType Type; public string TableType; public bool Out; public List<Tok> Default; }

// A stored procedure, a scalar function (Returns set) or an inline table-valued function (Inline set).
sealed class Routine { public string Name; public List<Param> Params = new(); public List<Stmt> Body; public SqlType Returns; public List<Tok> Inline; }

static class Catalog
{
    static Dictionary<string, T> D<T>() => new(StringComparer.OrdinalIgnoreCase);
    public static readonly Dictionary<string, Table> Tables = D<Table>(), Types = D<Table>();
    public static readonly Dictionary<string, Routine> Procs = D<Routine>(), Funcs = D<Routine>();
    public static readonly Dictionary<string, List<string>> Fks = D<List<string>>();
    public static int Version;
}

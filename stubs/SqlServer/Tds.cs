// A stand-in for SQL Server written for this project: it speaks the part of TDS that Mono's
// System.Data.SqlClient uses and executes the SQL on SQLite.
// Tds.cs: the wire format - reading client messages (RPC parameters, table-valued parameters, bulk rows)
// and writing the server's tokens (COLMETADATA, ROW, DONE, ERROR, ENVCHANGE, LOGINACK, RETURNVALUE...).
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

/// <summary>
/// Converts between .NET values and TDS bytes. TdsIn reads type descriptions and values from one
/// received message, moving a single offset forward as it goes. TdsOut collects outgoing tokens in
/// a memory stream until Send splits them into packets.
/// </summary>
sealed class TypeInfo { public byte T; public int Len; public byte Prec, Scale; public List<TypeInfo> Cols; public string TypeName; }

sealed class TdsIn
{
    public readonly byte[] B; public int P;
    public static readonly Encoding Ansi;
    static TdsIn() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); Ansi = Encoding.GetEncoding(1252); }
    public TdsIn(byte[] b, int p = 0) { B = b; P = p; }
    public bool More => P < B.Length;
    public byte U8() => B[P++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(B.AsSpan(P)); P += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(B.AsSpan(P)); P += 4; return v; }
    public long I64() { var v = BinaryPrimitives.ReadInt64LittleEndian(B.AsSpan(P)); P += 8; return v; }
    public byte[] Bytes(int n) { var r = B.AsSpan(P, n).ToArray(); P += n; return r; }
    public string Chars(int n) { var s = Encoding.Unicode.GetString(B, P, n * 2); P += n * 2; return s; }
    public string BStr() => Chars(U8());
    public void SkipAllHeaders() => P += BinaryPrimitives.ReadInt32LittleEndian(B.AsSpan(P));

    public TypeInfo Type()
    {
        var t = new TypeInfo { T = U8() };
        switch (t.T)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E: t.Len = U8(); break;
            case 0x6A: case 0x6C: t.Len = U8(); t.Prec = U8(); t.Scale = U8(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = U16(); P += 5; break;
            case 0xA5: case 0xAD: t.Len = U16(); break;
            case 0x2A: case 0x29: case 0x2B: t.Scale = U8(); break;
            case 0x28: break;
            case 0x30: t.Len = 1; break; case 0x34: t.Len = 2; break; case 0x38: t.Len = 4; break; case 0x7F: t.Len = 8; break;
            case 0x32: t.Len = 1; break; case 0x3E: t.Len = 8; break; case 0x3B: t.Len = 4; break; case 0x3D: t.Len = 8; break;
            case 0xF3:
                BStr(); BStr(); t.TypeName = BStr();
                int n = U16();
                t.Cols = new();
                if (n == 0xFFFF) n = 0;
                for (int i = 0; i < n; i++) { I32(); U16(); t.Cols.Add(Type()); BStr(); }
                while (B[P] != 0) { int c = U8() == 0x10 ? 3 : 2, k = U16(); P += c * k; }
                P++;
                break;
            // Type codes not listed here fail with error 8009 in this stub, whereas SQL Server
            // accepts them.
            default: throw new SqlErr(8009, $"Unsupported TDS type 0x{t.T:X2}.");
        }
        return t;
    }

    byte[] Plp()
    {
        long total = I64();
        if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
        return ms.ToArray();
    }

    // One value of the given type: int, short, byte, long, bool, double, decimal, DateTime, Guid, string, byte[],
    // a List<object[]> for a table-valued parameter, or null.
    public object Value(TypeInfo t)
    {
        int len;
        switch (t.T)
        {
            case 0xF3:
                var rows = new List<object[]>();
                while (U8() == 1) { var r = new object[t.Cols.Count]; for (int i = 0; i < r.Length; i++) r[i] = Value(t.Cols[i]); rows.Add(r); }
                return rows;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                byte[] b;
                if (t.Len == 0xFFFF) b = Plp();
                else { len = U16(); b = len == 0xFFFF ? null : Bytes(len); }
                if (b == null) return null;
                return t.T switch { 0xE7 or 0xEF => Encoding.Unicode.GetString(b), 0xA7 or 0xAF => Ansi.GetString(b), _ => b };
            case 0x30: case 0x34: case 0x38: case 0x7F: case 0x32: case 0x3E: case 0x3B: case 0x3D: len = t.Len; break;
            default: len = U8(); break;
        }
        if (len == 0) return null;
        switch (t.T)
        {
            case 0x26: case 0x30: case 0x34: case 0x38: case 0x7F:
                var iv = Bytes(len);
                return len switch { 1 => iv[0], 2 => BitConverter.ToInt16(iv), 4 => BitConverter.ToInt32(iv), _ => (object)BitConverter.ToInt64(iv) };
            case 0x68: case 0x32: return U8() != 0;
            case 0x6D: case 0x3E: case 0x3B: var fv = Bytes(len); return len == 4 ? BitConverter.ToSingle(fv) : BitConverter.ToDouble(fv);
            case 0x6A: case 0x6C:
                bool pos = U8() == 1;
                var m = (decimal)new BigInteger(Bytes(len - 1), isUnsigned: true) / (decimal)BigInteger.Pow(10, t.Scale);
                return pos ? m : -m;
            case 0x6E: var mv = Bytes(len); long money = len == 4 ? BitConverter.ToInt32(mv) : ((long)BitConverter.ToInt32(mv) << 32) | BitConverter.ToUInt32(mv, 4); return money / 10000m;
            case 0x6F: case 0x3D:
                if (len == 4) { int d = U16(), mi = U16(); return new DateTime(1900, 1, 1).AddDays(d).AddMinutes(mi); }
                int days = I32(); uint ticks = (uint)I32();
                return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
            case 0x24: return new Guid(Bytes(16));
            case 0x28: return DateFrom(Bytes(3));
            case 0x2A: { var v = Bytes(len); return DateFrom(v[^3..]).Add(TimeFrom(v[..^3], t.Scale)); }
            default: throw new SqlErr(8009, $"Unsupported TDS type 0x{t.T:X2}.");
        }
    }
    static DateTime DateFrom(byte[] b) => new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
    static TimeSpan TimeFrom(byte[] b, int scale) { long v = 0; for (int i = b.Length - 1; i >= 0; i--) v = v << 8 | b[i]; for (int i = scale; i < 7; i++) v *= 10; return new TimeSpan(v); }
}

// One result column as it goes out: name, type, and the COLINFO facts for browse mode.
sealed class OutCol { public string Name; public SqlType Type; public bool Null = true, Identity, Key, Expr = true; public string BaseTable, BaseCol; }

sealed class TdsOut
{
    public readonly MemoryStream M = new();
    // SQL_Latin1_General_CP1_CI_AS
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    public void U8(int v) => M.WriteByte((byte)v);
    public void U16(int v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, (ushort)v); M.Write(s); }
    public void I32(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); M.Write(s); }
    public void I64(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); M.Write(s); }
    public void Raw(byte[] b) => M.Write(b);
    public void Chars(string s) => M.Write(Encoding.Unicode.GetBytes(s));
    public void BStr(string s) { U8(s.Length); Chars(s); }
    public void UsStr(string s) { U16(s.Length); Chars(s); }

    // Writes the buffered tokens as packets of the given type and empties the buffer.
    public void Send(Stream s, int packetSize, byte type = 4)
    {
        var data = M.ToArray(); M.SetLength(0);
        int off = 0, max = packetSize - 8; byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var pk = new byte[n + 8];
            pk[0] = type; pk[1] = (byte)(off + n >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(pk.AsSpan(2), (ushort)(n + 8));
            // The session id in each packet header is the same constant for every connection here,
            // whereas SQL Server puts the session's own id there.
            pk[5] = 0x33; pk[6] = id++;
            Array.Copy(data, off, pk, 8, n);
            s.Write(pk);
            off += n;
        } while (off < data.Length);
        s.Flush();
    }

    public void Done(int status, int cmd, long count, byte token = 0xFD) { U8(token); U16(status); U16(cmd); I64(count); }

    public void Error(int number, byte cls, string msg, int line = 1)
    {
        var b = new TdsOut();
        // State is always 1, the server name is fixed text and the procedure name is empty. SQL
        // Server sends the error's own state, its instance name and the procedure name where there
        // is one.
        b.I32(number); b.U8(1); b.U8(cls); b.UsStr(msg); b.BStr("STANDIN"); b.BStr(""); b.I32(line);
        U8(0xAA); U16((int)b.M.Length); Raw(b.M.ToArray());
    }

    public void EnvChange(int type, byte[] nv, byte[] ov)
    {
        U8(0xE3); U16(3 + nv.Length + ov.Length); U8(type); U8(nv.Length); Raw(nv); U8(ov.Length); Raw(ov);
    }
    public void EnvChange(int type, string nv, string ov)
    {
        U8(0xE3); U16(3 + 2 * (nv.Length + ov.Length)); U8(type); BStr(nv); BStr(ov);
    }

    public void LoginAck()
    {
        const string prog = "Microsoft SQL Server";
        // The interface, TDS version and program version bytes are the same whatever version the
        // client asked for, whereas SQL Server answers with the version it negotiates.
        U8(0xAD); U16(1 + 4 + 1 + prog.Length * 2 + 4); U8(1);
        Raw(new byte[] { 0x74, 0, 0, 4 }); BStr(prog); Raw(new byte[] { 13, 0, 0x07, 0xD0 });
    }

    // A NOT NULL int, bit, float or datetime goes out as the fixed-length type (no length byte in rows), as the client expects.
    static bool Fixed(SqlType t, bool nullable) => !nullable && t.Kind is K.Int or K.SmallInt or K.TinyInt or K.BigInt or K.Bit or K.Float or K.DateTime;

    public void TypeInfo(SqlType t, bool nullable = true)
    {
        if (Fixed(t, nullable)) { U8(t.Kind switch { K.TinyInt => 0x30, K.SmallInt => 0x34, K.Int => 0x38, K.BigInt => 0x7F, K.Bit => 0x32, K.Float => 0x3E, _ => 0x3D }); return; }
        switch (t.Kind)
        {
            case K.Int: case K.SmallInt: case K.TinyInt: case K.BigInt: U8(0x26); U8(Size(t)); break;
            case K.Bit: U8(0x68); U8(1); break;
            case K.Dec: U8(0x6A); U8(17); U8(t.Prec); U8(t.Scale); break;
            case K.Float: U8(0x6D); U8(8); break;
            case K.DateTime: U8(0x6F); U8(8); break;
            case K.Guid: U8(0x24); U8(16); break;
            // Every string column is described as nvarchar with one fixed collation, whereas SQL
            // Server reports each column's own type and collation, varchar included.
            case K.Str: U8(0xE7); U16(t.Len > 0 && t.Len <= 4000 ? t.Len * 2 : 0xFFFF); Raw(Collation); break;
            default: U8(0xA5); U16(t.Len > 0 && t.Len <= 8000 ? t.Len : 0xFFFF); break;
        }
    }
    static int Size(SqlType t) => t.Kind switch
    {
        K.TinyInt => 1, K.SmallInt => 2, K.Int => 4, K.BigInt => 8,
        _ => t.Prec <= 9 ? 4 : t.Prec <= 19 ? 8 : t.Prec <= 28 ? 12 : 16
    };

    // A value already converted by SqlType.FromDb (null for NULL).
    public void Value(SqlType t, object v, bool nullable = true)
    {
        switch (t.Kind)
        {
            case K.Str: case K.Bin:
                var b = v == null ? null : v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                bool plp = t.Kind == K.Str ? !(t.Len > 0 && t.Len <= 4000) : !(t.Len > 0 && t.Len <= 8000);
                if (!plp) { if (b == null) U16(0xFFFF); else { U16(b.Length); Raw(b); } }
                else if (b == null) I64(-1);
                else { I64(b.Length); if (b.Length > 0) { I32(b.Length); Raw(b); } I32(0); }
                return;
        }
        if (v == null) { U8(0); return; }
        bool fx = Fixed(t, nullable);
        void L(int n) { if (!fx) U8(n); }
        switch (t.Kind)
        {
            case K.TinyInt: L(1); U8((byte)v); break;
            case K.SmallInt: L(2); U16((short)v); break;
            case K.Int: L(4); I32((int)v); break;
            case K.BigInt: L(8); I64((long)v); break;
            case K.Bit: L(1); U8((bool)v ? 1 : 0); break;
            case K.Float: L(8); I64(BitConverter.DoubleToInt64Bits((double)v)); break;
            case K.Guid: U8(16); Raw(((Guid)v).ToByteArray()); break;
            case K.DateTime:
                var d = (DateTime)v; var day = d.Date;
                L(8); I32((int)(day - new DateTime(1900, 1, 1)).TotalDays); I32((int)Math.Round((d - day).TotalMilliseconds * 0.3));
                break;
            case K.Dec:
                var m = (decimal)v; int n = Size(t);
                var digits = Math.Abs(m).ToString("F" + t.Scale, System.Globalization.CultureInfo.InvariantCulture).Replace(".", "");
                var bytes = BigInteger.Parse(digits).ToByteArray(isUnsigned: true);
                U8(n + 1); U8(m < 0 ? 0 : 1); Raw(bytes); for (int i = bytes.Length; i < n; i++) U8(0);
                break;
        }
    }

    public void ColMetadata(List<OutCol> cols)
    {
        U8(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            I32(0);
            U16((c.Null ? 1 : 0) | (c.Expr ? 0 : 0x08) | (c.Identity ? 0x10 : 0));
            TypeInfo(c.Type, c.Null);
            BStr(c.Name);
        }
    }

    // Browse-mode metadata that SqlCommandBuilder needs: the base tables, then each column's table, key flag and base name.
    public void BrowseInfo(List<OutCol> cols)
    {
        var tabs = cols.Where(c => c.BaseTable != null).Select(c => c.BaseTable).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        var b = new TdsOut();
        foreach (var t in tabs) { b.U8(1); b.UsStr(t); }
        U8(0xA4); U16((int)b.M.Length); Raw(b.M.ToArray());
        b = new TdsOut();
        for (int i = 0; i < cols.Count; i++)
        {
            var c = cols[i];
            int tn = c.BaseTable == null ? 0 : tabs.FindIndex(t => t.Equals(c.BaseTable, StringComparison.OrdinalIgnoreCase)) + 1;
            bool diff = c.BaseCol != null && c.BaseCol != c.Name;
            b.U8(i + 1); b.U8(tn); b.U8((tn == 0 ? 4 : 0) | (c.Key ? 8 : 0) | (diff ? 0x20 : 0));
            if (diff) b.BStr(c.BaseCol);
        }
        U8(0xA5); U16((int)b.M.Length); Raw(b.M.ToArray());
    }

    public void Row(List<OutCol> cols, object[] vals) { U8(0xD1); for (int i = 0; i < cols.Count; i++) Value(cols[i].Type, vals[i], cols[i].Null); }

    public void ReturnValue(int ordinal, string name, SqlType t, object v)
    {
        U8(0xAC); U16(ordinal); BStr(name); U8(1); I32(0); U16(1); TypeInfo(t); Value(t, v);
    }
}

// Stand-in for Microsoft SQL Server (test and development only): TDS token encoding of results
// and decoding of RPC parameter values.
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

public sealed class TdsWriter
{
    readonly MemoryStream ms = new();
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // Latin1_General_CI_AS
    public int Length => (int)ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public void B(byte b) => ms.WriteByte(b);
    public void Bytes(byte[] b) => ms.Write(b);
    public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
    public void I32(int v) => Bytes(BitConverter.GetBytes(v));
    public void I64(long v) => Bytes(BitConverter.GetBytes(v));
    public void BVarChar(string s) { B((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public void Done(byte token, ushort status, ushort cmd, long rows) { B(token); U16(status); U16(cmd); I64(rows); }

    public void EnvChange(byte type, string now, string old)
    {
        var e = new TdsWriter(); e.B(type); e.BVarChar(now); e.BVarChar(old);
        B(0xE3); U16(e.Length); Bytes(e.ToArray());
    }

    public void EnvCollation()
    {
        B(0xE3); U16(1 + 1 + 5 + 1); B(7); B(5); Bytes(Collation); B(0);
    }

    public void Error(int number, string message)
    {
        var e = new TdsWriter();
        e.I32(number); e.B(1); e.B(16); e.UsVarChar(message.Length > 4000 ? message[..4000] : message); e.BVarChar("standin"); e.BVarChar(""); e.I32(1);
        B(0xAA); U16(e.Length); Bytes(e.ToArray());
    }

    enum ColType { Int, BigInt, Bit, Dec, Date, Str, Max, Bin }

    /// <summary>COLMETADATA and ROW tokens. A column's type comes from its declared type, else from its values.</summary>
    public void ResultSet(Result r)
    {
        int n = r.Names.Count;
        var types = new ColType[n]; var scales = new byte[n];
        for (int c = 0; c < n; c++) (types[c], scales[c]) = Pick(r.DeclTypes[c], r.Rows.Select(x => x[c]).Where(v => v != null).ToList());
        B(0x81); U16(n);
        for (int c = 0; c < n; c++)
        {
            I32(0); U16(0x0001 | 0x0008);
            switch (types[c])
            {
                case ColType.Int: B(0x26); B(4); break;
                case ColType.BigInt: B(0x26); B(8); break;
                case ColType.Bit: B(0x68); B(1); break;
                case ColType.Dec: B(0x6A); B(17); B(38); B(scales[c]); break;
                case ColType.Date: B(0x6F); B(8); break;
                case ColType.Str: B(0xE7); U16(8000); Bytes(Collation); break;
                case ColType.Max: B(0xE7); U16(0xFFFF); Bytes(Collation); break;
                case ColType.Bin: B(0xA5); U16(8000); break;
            }
            BVarChar(r.Names[c]);
        }
        foreach (var row in r.Rows)
        {
            B(0xD1);
            for (int c = 0; c < n; c++) Value(types[c], scales[c], row[c]);
        }
    }

    static (ColType, byte) Pick(string decl, List<object> vals)
    {
        string d = (decl ?? "").ToUpperInvariant();
        // SMALLINT and TINYINT columns go out as 4-byte INT here, whereas SQL Server sends them as
        // 2-byte and 1-byte integers.
        if (d is "INT" or "SMALLINT" or "TINYINT") return (ColType.Int, 0);
        if (d == "BIGINT") return (ColType.BigInt, 0);
        if (d == "BIT") return (ColType.Bit, 0);
        if (d is "DATETIME" or "DATE" or "DATETIME2" or "SMALLDATETIME") return (ColType.Date, 0);
        // DECIMAL, NUMERIC, MONEY and FLOAT columns, and any column holding a double, go out as
        // DECIMAL(38, s), where s is the largest scale among the values. SQL Server sends MONEY
        // and FLOAT with their own types.
        if (d is "DECIMAL" or "NUMERIC" or "MONEY" or "FLOAT" || vals.Any(v => v is double))
        {
            if (vals.All(v => v is long or double)) return (ColType.Dec, (byte)vals.Select(v => Scale(ToDec(v))).DefaultIfEmpty(0).Max());
        }
        if (vals.Count > 0 && vals.All(v => v is long))
            return vals.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? (ColType.Int, (byte)0) : (ColType.BigInt, (byte)0);
        if (vals.Any(v => v is byte[])) return (ColType.Bin, 0);
        if (d is not ("NVARCHAR" or "VARCHAR" or "NCHAR" or "CHAR" or "NTEXT" or "TEXT")
            && vals.Count > 0 && vals.All(v => v is string s && TSql.DateText.IsMatch(s))) return (ColType.Date, 0);
        return vals.Any(v => Convert.ToString(v, CultureInfo.InvariantCulture).Length > 4000) ? (ColType.Max, (byte)0) : (ColType.Str, (byte)0);
    }

    static decimal ToDec(object v) => v is double f ? Math.Round((decimal)f, 6) : Convert.ToDecimal(v, CultureInfo.InvariantCulture);
    static int Scale(decimal d) => (decimal.GetBits(d / 1.000000000000000000000000000000000m)[3] >> 16) & 0xFF;

    void Value(ColType t, byte scale, object v)
    {
        if (v == null)
        {
            switch (t)
            {
                case ColType.Str: case ColType.Bin: U16(0xFFFF); break;
                case ColType.Max: I64(-1); break;
                default: B(0); break;
            }
            return;
        }
        switch (t)
        {
            case ColType.Int: B(4); I32(Convert.ToInt32(v, CultureInfo.InvariantCulture)); break;
            case ColType.BigInt: B(8); I64(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
            case ColType.Bit: B(1); B((byte)(Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0 ? 1 : 0)); break;
            case ColType.Dec:
            {
                decimal m = Math.Round(ToDec(v), scale);
                var big = new BigInteger(Math.Abs(m) * (decimal)Math.Pow(10, scale));
                var mag = big.ToByteArray(isUnsigned: true);
                B(17); B((byte)(m < 0 ? 0 : 1));
                var buf = new byte[16]; Array.Copy(mag, buf, Math.Min(mag.Length, 16)); Bytes(buf);
                break;
            }
            case ColType.Date:
            {
                var dt = v is string s ? DateTime.Parse(TSql.CanonText(s) ?? s, CultureInfo.InvariantCulture) : Convert.ToDateTime(v, CultureInfo.InvariantCulture);
                var days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                var ticks = (uint)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                B(8); I32(days); Bytes(BitConverter.GetBytes(ticks));
                break;
            }
            case ColType.Str:
            {
                var b = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                U16(b.Length); Bytes(b); break;
            }
            case ColType.Max:
            {
                var b = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                I64(b.Length); if (b.Length > 0) { I32(b.Length); Bytes(b); } I32(0); break;
            }
            case ColType.Bin: { var b = (byte[])v; U16(b.Length); Bytes(b); break; }
        }
    }
}

/// <summary>Reads RPC parameters: TYPE_INFO and the value that follows.</summary>
public sealed class TdsReader
{
    readonly byte[] d; public int Pos;
    public TdsReader(byte[] data, int pos) { d = data; Pos = pos; }
    public byte B() => d[Pos++];
    public int U16() { int v = BitConverter.ToUInt16(d, Pos); Pos += 2; return v; }
    public string Str(int chars) { var s = Encoding.Unicode.GetString(d, Pos, chars * 2); Pos += chars * 2; return s; }
    byte[] Take(int n) { var b = new byte[n]; Array.Copy(d, Pos, b, 0, n); Pos += n; return b; }

    public object Value()
    {
        byte type = B();
        switch (type)
        {
            case 0x1F: return null;
            case 0x26: case 0x68: case 0x6D: case 0x6F:
            {
                B(); int len = B(); if (len == 0) return null;
                var b = Take(len);
                return type switch
                {
                    0x26 => len switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
                    0x68 => (long)b[0],
                    0x6D => len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                    _ => len == 8 ? Date8(b) : TSql.Canon(new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2)))
                };
            }
            case 0x6A: case 0x6C:
            {
                B(); B(); int scale = B(); int len = B(); if (len == 0) return null;
                bool pos = B() == 1; var mag = new BigInteger(Take(len - 1), isUnsigned: true);
                // Decimal and money parameters come back as double, so digits beyond double
                // precision are lost; SQL Server keeps the exact value.
                double v = (double)mag / Math.Pow(10, scale);
                return pos ? v : -v;
            }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF:
            {
                // The five collation bytes are skipped, and VARCHAR and CHAR bytes are decoded as
                // Latin-1 whatever the collation says.
                int max = U16(); Take(5);
                var b = max == 0xFFFF ? Plp() : Short();
                if (b == null) return null;
                return type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            case 0xA5: case 0xAD:
            {
                int max = U16();
                return max == 0xFFFF ? Plp() : Short();
            }
            default: throw new TdsError(8009, $"Parameter type 0x{type:X2} is not supported by the stand-in.");
        }
    }

    byte[] Short() { int len = U16(); return len == 0xFFFF ? null : Take(len); }

    byte[] Plp()
    {
        long total = BitConverter.ToInt64(d, Pos); Pos += 8;
        if (total == -1) return null;
        var ms = new MemoryStream();
        while (true) { int n = BitConverter.ToInt32(d, Pos); Pos += 4; if (n == 0) break; ms.Write(Take(n)); }
        return ms.ToArray();
    }

    static string Date8(byte[] b)
    {
        int days = BitConverter.ToInt32(b, 0); uint ticks = BitConverter.ToUInt32(b, 4);
        return TSql.Canon(new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3)));
    }
}

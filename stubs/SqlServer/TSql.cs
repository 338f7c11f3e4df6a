// Stand-in for Microsoft SQL Server (test and development only): reads the T-SQL that the
// project sends, splits it into statements, rewrites each one for SQLite and runs it there.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public enum TokKind { Ident, Str, Num, Var, Op, Raw }

public sealed class Tok
{
    public TokKind Kind; public string Text; public bool Quoted;
    public Tok(TokKind kind, string text, bool quoted = false) { Kind = kind; Text = text; Quoted = quoted; }
    public bool Is(string word) => Kind == TokKind.Ident && !Quoted && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string op) => Kind == TokKind.Op && Text == op;
    public override string ToString() => Text;
}

/// <summary>A statement: simple tokens, or an IF / BEGIN block.</summary>
public sealed class Stmt
{
    public List<Tok> Tokens = new();
    public List<Tok> Cond;            // IF condition
    public Stmt Then, Else;          // IF branches
    public List<Stmt> Block;         // BEGIN ... END
}

public sealed class Result
{
    public List<string> Names = new();
    public List<string> DeclTypes = new();
    public List<object[]> Rows = new();
    public int Affected = -1;
    public bool IsQuery => Names.Count > 0;
}

public sealed class Routine
{
    public string Name; public List<string> Params = new(); public List<Stmt> Body; public List<Tok> Expr;
}

public static class TSql
{
    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase)
    { "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "BEGIN", "DECLARE", "SET", "BACKUP", "ALTER", "CREATE", "EXEC", "EXECUTE", "RETURN", "TRUNCATE", "DROP", "PRINT" };

    public static List<Tok> Lex(string s)
    {
        var list = new List<Tok>();
        int i = 0;
        while (i < s.Length)
        {
            char ch = s[i];
            if (char.IsWhiteSpace(ch)) { i++; continue; }
            if (ch == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (ch == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
            if (ch == '\'' || ((ch == 'N' || ch == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
            {
                if (ch != '\'') i++;
                var sb = new StringBuilder(); i++;
                while (i < s.Length)
                {
                    if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                list.Add(new Tok(TokKind.Str, sb.ToString())); continue;
            }
            if (ch == '[' || ch == '"')
            {
                // A bracketed name ends at the first ], so ]] is not read as one literal ] the way
                // SQL Server reads it.
                char end = ch == '[' ? ']' : '"'; int e = s.IndexOf(end, i + 1); if (e < 0) e = s.Length;
                list.Add(new Tok(TokKind.Ident, Fold(s.Substring(i + 1, e - i - 1)), true)); i = e + 1; continue;
            }
            if (char.IsDigit(ch) || (ch == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                int st = i; while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                list.Add(new Tok(TokKind.Num, s.Substring(st, i - st))); continue;
            }
            if (ch == '@')
            {
                int st = i; i++; while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@')) i++;
                list.Add(new Tok(TokKind.Var, s.Substring(st, i - st))); continue;
            }
            if (char.IsLetter(ch) || ch == '_' || ch == '#')
            {
                int st = i; while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                list.Add(new Tok(TokKind.Ident, Fold(s.Substring(st, i - st)))); continue;
            }
            string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
            if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "||") { list.Add(new Tok(TokKind.Op, two)); i += 2; continue; }
            list.Add(new Tok(TokKind.Op, ch.ToString())); i++;
        }
        return list;
    }

    // Identifiers are matched without regard to case, the Turkish dotted and dotless i included.
    static string Fold(string id) => id.Replace('İ', 'I').Replace('ı', 'i');

    public static List<Stmt> Parse(List<Tok> t)
    {
        int p = 0; var list = new List<Stmt>();
        while (p < t.Count) { var s = ParseOne(t, ref p); if (s != null) list.Add(s); }
        return list;
    }

    static Stmt ParseOne(List<Tok> t, ref int p)
    {
        while (p < t.Count && t[p].IsOp(";")) p++;
        if (p >= t.Count) return null;
        var st = new Stmt();
        if (t[p].Is("IF"))
        {
            p++; st.Cond = new List<Tok>(); int depth = 0;
            while (p < t.Count && !(depth == 0 && st.Cond.Count > 0 && t[p].Kind == TokKind.Ident && !t[p].Quoted && Starts.Contains(t[p].Text)))
            {
                if (t[p].IsOp("(")) depth++; else if (t[p].IsOp(")")) depth--;
                st.Cond.Add(t[p++]);
            }
            st.Then = ParseOne(t, ref p);
            while (p < t.Count && t[p].IsOp(";")) p++;
            if (p < t.Count && t[p].Is("ELSE")) { p++; st.Else = ParseOne(t, ref p); }
            return st;
        }
        if (t[p].Is("BEGIN") && !(p + 1 < t.Count && (t[p + 1].Is("TRAN") || t[p + 1].Is("TRANSACTION"))))
        {
            p++; st.Block = new List<Stmt>();
            while (p < t.Count && !t[p].Is("END")) { var s = ParseOne(t, ref p); if (s != null) st.Block.Add(s); while (p < t.Count && t[p].IsOp(";")) p++; }
            p++; return st;
        }
        string head = t[p].Text.ToUpperInvariant();
        int d = 0, cases = 0; bool sawValues = false, sawSet = false;
        st.Tokens.Add(t[p++]);
        while (p < t.Count)
        {
            var k = t[p];
            if (k.IsOp("(")) d++;
            else if (k.IsOp(")")) d--;
            else if (d == 0 && k.IsOp(";")) break;
            else if (k.Is("CASE")) cases++;
            else if (k.Is("END")) { if (cases > 0) cases--; else if (d == 0) break; }
            else if (d == 0 && cases == 0 && k.Is("ELSE")) break;
            else if (d == 0 && k.Kind == TokKind.Ident && !k.Quoted && Starts.Contains(k.Text) && head is not ("CREATE" or "ALTER"))
            {
                var prev = st.Tokens[^1];
                bool cont = (k.Is("SELECT") && head == "INSERT" && !sawValues)
                            || (k.Is("SET") && head == "UPDATE" && !sawSet)
                            || (k.Is("SELECT") && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT")));
                if (!cont) break;
                if (k.Is("SELECT")) sawValues = true;
                if (k.Is("SET")) sawSet = true;
            }
            if (k.Is("VALUES")) sawValues = true;
            st.Tokens.Add(k); p++;
        }
        return st;
    }

    public static readonly Regex DateText = new(@"^(\d{4})[-./](\d{1,2})[-./](\d{1,2})(?:[ T](\d{1,2}):(\d{2})(?::(\d{2})(?:\.(\d{1,7}))?)?)?$");

    /// <summary>Dates are kept as 'yyyy-MM-dd HH:mm:ss.fff' text, so that text order is time order.</summary>
    public static string Canon(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    public static string CanonText(string s)
    {
        var m = DateText.Match(s.Trim());
        if (!m.Success) return null;
        int G(int i) => m.Groups[i].Success ? int.Parse(m.Groups[i].Value) : 0;
        try
        {
            var d = new DateTime(G(1), G(2), G(3), G(4), G(5), G(6));
            if (m.Groups[7].Success) d = d.AddTicks(long.Parse(m.Groups[7].Value.PadRight(7, '0')));
            return Canon(d);
        }
        catch (ArgumentOutOfRangeException) { return null; }
    }

    static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

    /// <summary>
    /// SQL Server reads a bare name in the outer ORDER BY as a column of the select list first;
    /// SQLite may call it ambiguous, so such a name becomes that column's ordinal.
    /// </summary>
    static List<Tok> OrderByOrdinals(List<Tok> t)
    {
        int sel = t.FindIndex(x => x.Is("SELECT")), from = -1, order = -1, d = 0;
        if (sel < 0) return t;
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            else if (d == 0 && i > sel && from < 0 && t[i].Is("FROM")) from = i;
            else if (d == 0 && t[i].Is("ORDER") && i + 1 < t.Count && t[i + 1].Is("BY")) order = i;
        }
        if (from < 0 || order < from) return t;
        var names = SplitArgs(t, sel + 1, from).Select(item =>
        {
            if (item.Count > 1 && item[0].Is("TOP")) item = item.Skip(item[1].IsOp("(") ? 4 : 2).ToList();
            if (item.Count >= 2 && item[^2].Is("AS")) return item[^1].Text;
            if (item.Count == 1 && item[0].Kind == TokKind.Ident) return item[0].Text;
            if (item.Count == 3 && item[1].IsOp(".") && item[2].Kind == TokKind.Ident) return item[2].Text;
            return null;
        }).ToList();
        var res = new List<Tok>(t);
        for (int j = order + 2; j < res.Count; j++)
        {
            bool bare = res[j].Kind == TokKind.Ident && (res[j - 1].Is("BY") || res[j - 1].IsOp(","))
                        && (j + 1 == res.Count || res[j + 1].IsOp(",") || res[j + 1].IsOp(";") || res[j + 1].Is("ASC") || res[j + 1].Is("DESC"));
            if (!bare) continue;
            var hits = names.Select((n, k) => (n, k)).Where(x => string.Equals(x.n, res[j].Text, StringComparison.OrdinalIgnoreCase)).ToList();
            if (hits.Count == 1) res[j] = new Tok(TokKind.Num, (hits[0].k + 1).ToString());
        }
        return res;
    }

    /// <summary>Writes one simple statement as SQLite text.</summary>
    public static string Translate(List<Tok> t, Dictionary<string, Routine> funcs)
    {
        t = OrderByOrdinals(t);
        var sb = new StringBuilder();
        var limits = new Dictionary<int, string>();   // paren depth -> pending LIMIT of that SELECT
        int depth = 0;
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Kind == TokKind.Ident && string.Equals(k.Text, "dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < t.Count && t[i + 1].IsOp(".")) { i++; continue; }
            if (k.IsOp("(")) { depth++; sb.Append('('); continue; }
            if (k.IsOp(")"))
            {
                if (limits.Remove(depth, out var lim)) sb.Append(" LIMIT ").Append(lim);
                depth--; sb.Append(')'); continue;
            }
            if (k.IsOp(".")) { sb.Append('.'); continue; }
            if (sb.Length > 0 && sb[^1] != '(' && sb[^1] != '.') sb.Append(' ');
            switch (k.Kind)
            {
                case TokKind.Str:
                    // Any string literal that matches DateText is rewritten into the Canon form,
                    // for example a year-month-day text with one-digit month and day gains zero
                    // padding and a 00:00:00.000 time, even where SQL Server would keep the plain
                    // string.
                    sb.Append(Lit(CanonText(k.Text) ?? k.Text)); continue;
                case TokKind.Var when !k.Text.StartsWith("@@"):
                    sb.Append(k.Text.ToLowerInvariant()); continue;
                case TokKind.Num: case TokKind.Var: case TokKind.Raw:
                    // @@IDENTITY and SCOPE_IDENTITY() both become last_insert_rowid(), so they
                    // give the same value, whereas in SQL Server rows inserted by triggers count
                    // only for @@IDENTITY.
                    sb.Append(k.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase) ? "last_insert_rowid()"
                            : k.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase) ? "changes()" : k.Text);
                    continue;
                case TokKind.Op:
                    sb.Append(k.Text); continue;
            }
            if (k.Quoted) { sb.Append('"').Append(k.Text).Append('"'); continue; }
            string u = k.Text.ToUpperInvariant();
            bool call = i + 1 < t.Count && t[i + 1].IsOp("(");
            if (u == "TOP" && i + 1 < t.Count)
            {
                if (t[i + 1].IsOp("(")) { limits[depth] = t[i + 2].Text; i += 3; } else { limits[depth] = t[i + 1].Text; i++; }
                continue;
            }
            if (u == "DELETE" && i + 1 < t.Count && !t[i + 1].Is("FROM")) { sb.Append("DELETE FROM"); continue; }
            if (u == "INSERT" && i + 1 < t.Count && !t[i + 1].Is("INTO")) { sb.Append("INSERT INTO"); continue; }
            if (call && u == "CAST")
            {
                int close = Close(t, i + 1), asAt = i + 2, dd = 0;
                for (; asAt < close; asAt++) { if (t[asAt].IsOp("(")) dd++; else if (t[asAt].IsOp(")")) dd--; else if (dd == 0 && t[asAt].Is("AS")) break; }
                string inner = Translate(t.GetRange(i + 2, asAt - i - 2), funcs);
                string type = asAt + 1 < close ? t[asAt + 1].Text.ToUpperInvariant() : "";
                // A target type not listed here, such as DATETIME, leaves the value unconverted,
                // whereas SQL Server converts it or raises a conversion error.
                sb.Append(type switch
                {
                    "DATE" => $"(substr({inner},1,10)||' 00:00:00.000')",
                    "INT" or "BIGINT" or "SMALLINT" or "TINYINT" or "BIT" => $"CAST({inner} AS INTEGER)",
                    "DECIMAL" or "NUMERIC" or "FLOAT" or "MONEY" or "REAL" => $"CAST({inner} AS REAL)",
                    "NVARCHAR" or "VARCHAR" or "NCHAR" or "CHAR" => $"CAST({inner} AS TEXT)",
                    _ => $"({inner})"
                });
                i = close; continue;
            }
            if (call && funcs.TryGetValue(k.Text, out var fn) && fn.Expr != null)
            {
                int close = Close(t, i + 1);
                var args = SplitArgs(t, i + 2, close).Select(a => Translate(a, funcs)).ToList();
                var body = fn.Expr.Select(x => x.Kind == TokKind.Var && fn.Params.IndexOf(x.Text.ToLowerInvariant()) is int pi && pi >= 0
                                                ? new Tok(TokKind.Raw, "(" + args[pi] + ")") : x).ToList();
                sb.Append('(').Append(Translate(body, funcs)).Append(')');
                i = close; continue;
            }
            sb.Append(u switch
            {
                "ISNULL" when call => "IFNULL",
                "SCOPE_IDENTITY" when call => "last_insert_rowid",
                _ => k.Text
            });
        }
        if (limits.Remove(0, out var last)) sb.Append(" LIMIT ").Append(last);
        return sb.ToString();
    }

    static int Close(List<Tok> t, int open)
    {
        int d = 0;
        for (int i = open; i < t.Count; i++) { if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")") && --d == 0) return i; }
        return t.Count - 1;
    }

    static List<List<Tok>> SplitArgs(List<Tok> t, int from, int to)
    {
        var res = new List<List<Tok>> { new() }; int d = 0;
        for (int i = from; i < to; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            if (d == 0 && t[i].IsOp(",")) { res.Add(new List<Tok>()); continue; }
            res[^1].Add(t[i]);
        }
        return res;
    }

    /// <summary>CREATE TABLE for SQLite: an IDENTITY column becomes the rowid; T-SQL type names stay as declared types.</summary>
    public static string CreateTable(List<Tok> t)
    {
        int open = t.FindIndex(x => x.IsOp("("));
        int close = Close(t, open);
        string name = Translate(t.GetRange(2, open - 2), new());
        var cols = new List<string>();
        foreach (var col in SplitArgs(t, open + 1, close))
        {
            // The seed and increment of IDENTITY(seed, increment) are dropped. Numbering follows
            // SQLite AUTOINCREMENT, from 1 in steps of 1, whatever seed and step SQL Server would
            // use.
            if (col.Any(x => x.Is("IDENTITY"))) { cols.Add($"\"{col[0].Text}\" INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
            var c = col.Select(x => x.Is("MAX") ? new Tok(TokKind.Num, "-1") : x).ToList();
            cols.Add(Translate(c, new()));
        }
        return $"CREATE TABLE IF NOT EXISTS {name} ({string.Join(", ", cols)})";
    }

    public static Routine CreateRoutine(List<Tok> t)
    {
        var r = new Routine();
        int i = 2;
        var nameToks = new List<Tok>();
        while (i < t.Count && !t[i].IsOp("(") && t[i].Kind != TokKind.Var && !t[i].Is("AS")) nameToks.Add(t[i++]);
        r.Name = nameToks.Last().Text;
        int d = 0;
        for (; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++; else if (t[i].IsOp(")")) d--;
            else if (t[i].Kind == TokKind.Var && d <= 1) r.Params.Add(t[i].Text.ToLowerInvariant());
            else if (d == 0 && t[i].Is("AS")) break;
        }
        var body = t.GetRange(i + 1, t.Count - i - 1);
        if (t[1].Is("FUNCTION"))
        {
            // Only the tokens between the first RETURN and the last END are kept and inlined at
            // each call. Statements before RETURN, such as DECLARE or SET, are not run, unlike in
            // a SQL Server scalar function.
            int ret = body.FindIndex(x => x.Is("RETURN"));
            int end = body.FindLastIndex(x => x.Is("END"));
            r.Expr = body.GetRange(ret + 1, (end < 0 ? body.Count : end) - ret - 1);
        }
        else r.Body = Parse(body);
        return r;
    }
}

/// <summary>Runs parsed statements on one SQLite database.</summary>
public sealed class Engine
{
    public readonly SqliteConnection Db;
    public readonly Dictionary<string, Routine> Routines = new(StringComparer.OrdinalIgnoreCase);
    public readonly object Gate = new();

    public Engine(string file)
    {
        Db = new SqliteConnection("Data Source=" + file);
        Db.Open();
    }

    /// <summary>Loads the schema script: GO-separated batches of CREATE TABLE, PROCEDURE and FUNCTION.</summary>
    public void LoadSchema(string script)
    {
        foreach (var batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            var toks = TSql.Lex(batch);
            if (toks.Count == 0) continue;
            if (toks[0].Is("CREATE") && (toks[1].Is("PROCEDURE") || toks[1].Is("PROC") || toks[1].Is("FUNCTION")))
            {
                var r = TSql.CreateRoutine(toks); Routines[r.Name] = r;
            }
            else Run(batch, new());
        }
    }

    public List<Result> Run(string sql, Dictionary<string, object> pars)
    {
        var results = new List<Result>();
        foreach (var s in TSql.Parse(TSql.Lex(sql))) Exec(s, pars, results);
        return results;
    }

    public List<Result> RunProc(string name, Dictionary<string, object> pars)
    {
        if (!Routines.TryGetValue(name.Split('.').Last().Trim('[', ']'), out var r) || r.Body == null)
            throw new TdsError(2812, $"Could not find stored procedure '{name}'.");
        var bound = new Dictionary<string, object>();
        // A parameter the caller does not send is bound to NULL, and declared defaults are not
        // read, whereas SQL Server uses the default or raises error 201.
        foreach (var p in r.Params) bound[p] = pars.TryGetValue(p, out var v) ? v : DBNull.Value;
        var results = new List<Result>();
        foreach (var s in r.Body) Exec(s, bound, results);
        return results;
    }

    void Exec(Stmt s, Dictionary<string, object> pars, List<Result> results)
    {
        if (s.Block != null) { foreach (var b in s.Block) Exec(b, pars, results); return; }
        if (s.Cond != null)
        {
            var cond = Query("SELECT CASE WHEN " + TSql.Translate(s.Cond, Routines) + " THEN 1 ELSE 0 END", pars);
            bool yes = Convert.ToInt64(cond.Rows[0][0]) == 1;
            var next = yes ? s.Then : s.Else;
            if (next != null) Exec(next, pars, results);
            return;
        }
        var t = s.Tokens;
        if (t.Count == 0) return;
        if (t[0].Is("CREATE") && t.Count > 1 && t[1].Is("TABLE")) { Query(TSql.CreateTable(t), pars); return; }
        // These options have no effect here. After SET NOCOUNT ON, row counts are still sent,
        // which SQL Server leaves out.
        if (t[0].Is("SET") && t.Count > 1 && t[1].Kind == TokKind.Ident) return;   // SET NOCOUNT ON and other session options
        if (t[0].Is("ALTER") && t.Count > 4 && t[1].Is("INDEX"))
        {
            int on = t.FindIndex(x => x.Is("ON"));
            var table = t[on + 1].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? t[on + 3] : t[on + 1];
            Query($"REINDEX \"{table.Text}\"", pars);
            results.Add(new Result { Affected = -1 });
            return;
        }
        if (t[0].Is("BACKUP")) { Backup(t, pars); results.Add(new Result { Affected = -1 }); return; }
        results.Add(Query(TSql.Translate(t, Routines), pars));
    }

    /// <summary>BACKUP DATABASE x TO DISK = path: a copy of the database at that path, read as SQL Server on Linux reads it.</summary>
    void Backup(List<Tok> t, Dictionary<string, object> pars)
    {
        int eq = t.FindIndex(x => x.IsOp("="));
        var src = t[eq + 1];
        string path = src.Kind == TokKind.Var ? Convert.ToString(pars[src.Text.ToLowerInvariant()]) : src.Text;
        string unix = Regex.Replace(path, @"^[A-Za-z]:", "");
        unix = "/" + string.Join('/', unix.Split('\\', '/').Where(x => x.Length > 0));
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(unix));
            if (File.Exists(unix)) File.Delete(unix);
            using var cmd = Db.CreateCommand();
            // The file written is a SQLite database, not a SQL Server backup set, so RESTORE on
            // SQL Server cannot read it.
            cmd.CommandText = "VACUUM INTO $p";
            cmd.Parameters.AddWithValue("$p", unix);
            cmd.ExecuteNonQuery();
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or SqliteException)
        {
            throw new TdsError(3201, $"Cannot open backup device '{path}'. Operating system error ({e.Message}).");
        }
    }

    Result Query(string sql, Dictionary<string, object> pars)
    {
        using var cmd = Db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, v) in pars)
            if (sql.Contains(name, StringComparison.OrdinalIgnoreCase)) cmd.Parameters.AddWithValue(name, v ?? DBNull.Value);
        try
        {
            using var r = cmd.ExecuteReader();
            var res = new Result();
            if (r.FieldCount == 0) { res.Affected = r.RecordsAffected; return res; }
            for (int i = 0; i < r.FieldCount; i++) { res.Names.Add(r.GetName(i)); res.DeclTypes.Add(r.GetDataTypeName(i)); }
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                res.Rows.Add(row);
            }
            return res;
        }
        catch (SqliteException e)
        {
            throw new TdsError(e.Message.Contains("syntax") ? 102 : 50000, e.Message + " [" + sql + "]");
        }
    }
}

public sealed class TdsError : Exception
{
    public readonly int Number;
    public TdsError(int number, string message) : base(message) { Number = number; }
}

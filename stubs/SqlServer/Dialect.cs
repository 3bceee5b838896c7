// Stands in for Microsoft SQL Server, which can't be had here; not part of the product.
// Rewrites the few T-SQL forms the application uses into SQLite's dialect: TOP n, INT IDENTITY,
// NVARCHAR(MAX), GETDATE(), USE, BACKUP DATABASE, and date-time string literals (made sortable). Text inside '...'
// is never touched except for whole date-time literals.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
    static class Dialect
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        const string Now = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";

        enum K { Ws, Comment, Word, Num, Str, Ident, Punct }

        class Tok
        {
            public K Kind;
            public string Text;
            public Tok(K kind, string text) { Kind = kind; Text = text; }
            public bool Is(string word) { return Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
            public bool P(string p) { return Kind == K.Punct && Text == p; }
        }

        static char At(string s, int i) { return i < s.Length ? s[i] : '\0'; }

        static bool WordChar(char c) { return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$'; }

        static List<Tok> Lex(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                K kind;
                if (char.IsWhiteSpace(c))
                {
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    kind = K.Ws;
                }
                else if (c == '-' && At(s, i + 1) == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    kind = K.Comment;
                }
                else if (c == '/' && At(s, i + 1) == '*')
                {
                    int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? s.Length : e + 2;
                    kind = K.Comment;
                }
                else if (c == '\'' || c == '[' || c == '"' || c == '`')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] != close) i++;
                        else if (At(s, i + 1) == close) i += 2;
                        else { i++; break; }
                    }
                    kind = c == '\'' ? K.Str : K.Ident;
                }
                else if (c >= '0' && c <= '9')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
                    kind = K.Num;
                }
                else if (WordChar(c))
                {
                    while (i < s.Length && WordChar(s[i])) i++;
                    kind = K.Word;
                }
                else
                {
                    i++;
                    kind = K.Punct;
                }
                list.Add(new Tok(kind, s.Substring(start, i - start)));
            }
            return list;
        }

        // Index of the next token from i that is not whitespace or a comment (toks.Count if none).
        static int Next(List<Tok> toks, int i)
        {
            while (i < toks.Count && (toks[i].Kind == K.Ws || toks[i].Kind == K.Comment)) i++;
            return i;
        }

        static bool Is(List<Tok> toks, int i, string word) { return i < toks.Count && toks[i].Is(word); }
        static bool P(List<Tok> toks, int i, string p) { return i < toks.Count && toks[i].P(p); }
        static bool IsNum(List<Tok> toks, int i) { return i < toks.Count && toks[i].Kind == K.Num && Regex.IsMatch(toks[i].Text, "^[0-9]+$"); }

        // Splits a script or batch at ';' outside literals and comments; drops empty pieces.
        public static List<string> Split(string sql)
        {
            var result = new List<string>();
            var sb = new StringBuilder();
            bool content = false;
            foreach (var t in Lex(sql))
            {
                if (t.P(";"))
                {
                    if (content) result.Add(sb.ToString());
                    sb.Clear();
                    content = false;
                    continue;
                }
                sb.Append(t.Text);
                if (t.Kind != K.Ws && t.Kind != K.Comment) content = true;
            }
            if (content) result.Add(sb.ToString());
            return result;
        }

        // Translates one statement. For BACKUP DATABASE, backupTarget gets the target expression
        // (a @parameter or a literal) and the result is a VACUUM INTO it.
        public static string Translate(string stmt, out string backupTarget)
        {
            backupTarget = null;
            var toks = Lex(stmt);

            int f = Next(toks, 0);
            // A leading USE and the name after it are simply dropped, so the statement runs
            // against the one SQLite file, whereas SQL Server would switch the session to the
            // named database.
            if (Is(toks, f, "use"))
            {
                int name = Next(toks, f + 1);
                toks.RemoveRange(0, Math.Min(name + 1, toks.Count));
                f = Next(toks, 0);
            }
            if (Is(toks, f, "backup"))
            {
                int d = f;
                while (d < toks.Count && !toks[d].Is("disk")) d++;
                int eq = Next(toks, d + 1);
                if (!P(toks, eq, "=")) throw new NotSupportedException("BACKUP needs TO DISK = <path>");
                var target = new StringBuilder();
                for (int i = eq + 1; i < toks.Count; i++) target.Append(toks[i].Text);
                backupTarget = target.ToString().Trim();
                return "VACUUM INTO " + backupTarget;
            }

            var sb = new StringBuilder();
            var limits = new Stack<string>();
            limits.Push(null);
            for (int i = 0; i < toks.Count; i++)
            {
                var t = toks[i];
                if (t.P("("))
                {
                    limits.Push(null);
                    sb.Append('(');
                }
                else if (t.P(")"))
                {
                    if (limits.Count > 1)
                    {
                        string limit = limits.Pop();
                        if (limit != null) sb.Append(" LIMIT ").Append(limit);
                    }
                    sb.Append(')');
                }
                else if (t.Is("select"))
                {
                    sb.Append(t.Text);
                    int j = Next(toks, i + 1);
                    if (Is(toks, j, "distinct") || Is(toks, j, "all")) j = Next(toks, j + 1);
                    if (!Is(toks, j, "top")) continue;
                    int k = Next(toks, j + 1);
                    int end = -1;
                    string n = null;
                    // Only a literal integer, bare or in parentheses, becomes a LIMIT; SQL Server
                    // also accepts a variable or expression in parentheses, and such forms stay
                    // untranslated here.
                    if (IsNum(toks, k)) { n = toks[k].Text; end = k; }
                    else if (P(toks, k, "("))
                    {
                        int a = Next(toks, k + 1), b = Next(toks, a + 1);
                        if (IsNum(toks, a) && P(toks, b, ")")) { n = toks[a].Text; end = b; }
                    }
                    if (n == null) continue;
                    for (int m = i + 1; m < j; m++) sb.Append(toks[m].Text);
                    limits.Pop();
                    limits.Push(n);
                    i = end;
                }
                else if (t.Is("getdate") && P(toks, Next(toks, i + 1), "(") && P(toks, Next(toks, Next(toks, i + 1) + 1), ")"))
                {
                    // GETDATE() becomes local time as text with milliseconds, whereas SQL Server
                    // returns a datetime value rounded to 1/300 of a second.
                    sb.Append(Now);
                    i = Next(toks, Next(toks, i + 1) + 1);
                }
                else if ((t.Is("int") || t.Is("integer")) && IdentityEnd(toks, i) > 0)
                {
                    // The IDENTITY seed and increment are dropped and the column always becomes
                    // the table's primary key; in SQL Server, IDENTITY honours its seed and step
                    // and does not by itself make a key.
                    sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
                    i = IdentityEnd(toks, i);
                    int p = Next(toks, i + 1);
                    bool notNull = Is(toks, p, "not") && Is(toks, Next(toks, p + 1), "null");
                    if (notNull) p = Next(toks, Next(toks, p + 1) + 1);
                    if (Is(toks, p, "primary") && Is(toks, Next(toks, p + 1), "key"))
                    {
                        if (notNull) sb.Append(" NOT NULL");
                        i = Next(toks, p + 1);
                        if (Is(toks, Next(toks, i + 1), "clustered")) i = Next(toks, i + 1);
                    }
                }
                else if ((t.Is("nvarchar") || t.Is("varchar") || t.Is("varbinary")) && P(toks, Next(toks, i + 1), "(")
                    && Is(toks, Next(toks, Next(toks, i + 1) + 1), "max") && P(toks, Next(toks, Next(toks, Next(toks, i + 1) + 1) + 1), ")"))
                {
                    sb.Append(t.Text);
                    i = Next(toks, Next(toks, Next(toks, i + 1) + 1) + 1);
                }
                else if (t.Kind == K.Str)
                {
                    // Any string literal that parses as a date with a time is rewritten to
                    // DateFormat, even one bound for a character column; SQL Server keeps the
                    // literal's text and converts it only where a date type needs it.
                    sb.Append(DateLiteral(t.Text));
                }
                else
                {
                    sb.Append(t.Text);
                }
            }
            while (limits.Count > 0)
            {
                string limit = limits.Pop();
                if (limit == null) continue;
                int last = toks.Count - 1;
                while (last >= 0 && toks[last].Kind == K.Ws) last--;
                if (last >= 0 && toks[last].Kind == K.Comment) sb.Append('\n');
                sb.Append(" LIMIT ").Append(limit);
            }
            return sb.ToString();
        }

        // For "INT IDENTITY ( n , n )" starting at i, the index of the closing parenthesis, else -1.
        static int IdentityEnd(List<Tok> toks, int i)
        {
            int a = Next(toks, i + 1);
            if (!Is(toks, a, "identity")) return -1;
            int[] idx = new int[6];
            int p = a;
            for (int m = 0; m < 6; m++) { p = Next(toks, p + 1); idx[m] = p; }
            if (P(toks, idx[0], "(") && IsNum(toks, idx[1]) && P(toks, idx[2], ",") && IsNum(toks, idx[3]) && P(toks, idx[4], ")"))
                return idx[4];
            return -1;
        }

        static string DateLiteral(string token)
        {
            if (token.Length < 2 || token[token.Length - 1] != '\'') return token;
            DateTime dt;
            if (!TryDateTime(token.Substring(1, token.Length - 2).Replace("''", "'"), out dt)) return token;
            return "'" + dt.ToString(DateFormat, CultureInfo.InvariantCulture) + "'";
        }

        static readonly Regex YearFirst = new Regex(@"^([0-9]{4})[-/.]([0-9]{1,2})[-/.]([0-9]{1,2})(?:\s+|T)(.+)$");
        static readonly Regex YearLast = new Regex(@"^([0-9]{1,2})[-/.]([0-9]{1,2})[-/.]([0-9]{4})\s+(.+)$");
        static readonly Regex Time = new Regex(@"^([0-9]{1,2}):([0-9]{1,2})(?::([0-9]{1,2})(?:\.([0-9]{1,7}))?)?(?:\s*([AP])M)?$", RegexOptions.IgnoreCase);

        // A date together with a time, nothing else: yyyy-M-d H:mm[:ss[.fff]], yyyy/M/d ..., M/d/yyyy h:mm:ss [AM|PM].
        public static bool TryDateTime(string s, out DateTime result)
        {
            result = default(DateTime);
            s = s.Trim();
            int y, mo, d;
            string time;
            Match m = YearFirst.Match(s);
            if (m.Success)
            {
                y = int.Parse(m.Groups[1].Value); mo = int.Parse(m.Groups[2].Value); d = int.Parse(m.Groups[3].Value);
                time = m.Groups[4].Value;
            }
            else
            {
                m = YearLast.Match(s);
                if (!m.Success) return false;
                // A numeric date with the year last is always read month first, whereas SQL Server
                // reads such strings by the session's DATEFORMAT setting.
                mo = int.Parse(m.Groups[1].Value); d = int.Parse(m.Groups[2].Value); y = int.Parse(m.Groups[3].Value);
                time = m.Groups[4].Value;
            }
            Match t = Time.Match(time.Trim());
            if (!t.Success) return false;
            int h = int.Parse(t.Groups[1].Value), mi = int.Parse(t.Groups[2].Value);
            int sec = t.Groups[3].Success ? int.Parse(t.Groups[3].Value) : 0;
            long frac = t.Groups[4].Success ? long.Parse(t.Groups[4].Value.PadRight(7, '0')) : 0;
            if (t.Groups[5].Success)
            {
                if (h < 1 || h > 12) return false;
                bool pm = char.ToUpperInvariant(t.Groups[5].Value[0]) == 'P';
                h = h % 12 + (pm ? 12 : 0);
            }
            if (y < 1 || mo < 1 || mo > 12 || d < 1 || d > DateTime.DaysInMonth(y, mo) || h > 23 || mi > 59 || sec > 59) return false;
            result = new DateTime(y, mo, d, h, mi, sec).AddTicks(frac);
            return true;
        }
    }
}

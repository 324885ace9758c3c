// Stand-in for SQL Server Compact's System.Data.SqlServerCe, over SQLite (Mono.Data.Sqlite).
// This file turns the T-SQL that the project sends into SQLite SQL: a tokenizer (string
// literals and comments are never rewritten), a tree of parenthesised groups and CASE blocks,
// and a few rewrites per level. See SqlCeConnection.cs for the list of forms handled.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.Data.SqlServerCe
{
    /// <summary>One statement translated for SQLite.</summary>
    internal sealed class TranslatedSql
    {
        public string Text;
        public bool NoOp;               // SET ... statements, empty text
        public bool TouchesArticles;    // INSERT/UPDATE/DELETE naming __sysSyncArticles
        public bool IsTableDdl;         // CREATE/ALTER TABLE
        public HashSet<string> Parameters = new HashSet<string>();   // "@name", lower case
    }

    internal static class TSqlTranslator
    {
        private enum K { Word, Str, Num, Param, Op, Group, Case, Raw }

        private sealed class Tok
        {
            public K Kind;
            public string Text;
            public List<Tok> Kids;
            public Tok(K kind, string text, List<Tok> kids = null) { Kind = kind; Text = text; Kids = kids; }
        }

        // A new GUID in the form Guid.ToString() gives, written in SQLite's own functions so that it
        // also works as a column DEFAULT.
        private const string NewIdSql = "(lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-4' || substr(hex(randomblob(2)), 2) || '-' || substr('89ab', 1 + (abs(random()) % 4), 1) || substr(hex(randomblob(2)), 2) || '-' || hex(randomblob(6))))";

        private const string TablesSql = "(SELECT name COLLATE NOCASE AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%')";

        private const string ColumnsSql = "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, "
            + "lower(trim(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END)) COLLATE NOCASE AS DATA_TYPE, "
            + "NULL AS AUTOINC_NEXT FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%')";

        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "IS", "IN", "LIKE", "BETWEEN", "ON", "AS", "JOIN", "INNER",
            "LEFT", "RIGHT", "OUTER", "FULL", "CROSS", "GROUP", "BY", "ORDER", "HAVING", "ASC", "DESC", "CASE", "WHEN",
            "THEN", "ELSE", "END", "SET", "VALUES", "INTO", "INSERT", "UPDATE", "DELETE", "DISTINCT", "TOP", "UNION",
            "ALL", "EXISTS", "ESCAPE", "COLLATE", "LIMIT", "CREATE", "TABLE", "ALTER", "ADD", "DROP", "PRIMARY", "KEY",
            "CONSTRAINT", "DEFAULT", "REFERENCES", "UNIQUE", "INDEX", "CHECK", "FOREIGN", "WITH",
        };

        private static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "nvarchar", "nchar", "ntext", "varchar", "char", "text", "uniqueidentifier",
        };

        public static TranslatedSql Translate(string sql)
        {
            var result = new TranslatedSql();
            List<Tok> s = Nest(Tokenize(sql ?? string.Empty));
            while (s.Count > 0 && IsOp(s[s.Count - 1], ";")) s.RemoveAt(s.Count - 1);
            string verb = s.Count > 0 && s[0].Kind == K.Word ? s[0].Text.ToUpperInvariant() : string.Empty;
            if (s.Count == 0 || verb == "SET")
            {
                // Every statement that starts with SET is skipped and flagged NoOp, with no text
                // to run, whereas SQL Server Compact carries out its SET statements, such as SET
                // IDENTITY_INSERT.
                result.NoOp = true;
                return result;
            }
            s = Level(s);
            if (verb == "INSERT" && !IsWord(s, 1, "INTO")) s.Insert(1, new Tok(K.Word, "INTO"));
            if (verb == "DELETE" && s.Count > 1 && s[1].Kind == K.Word && !IsWord(s, 1, "FROM")) s.Insert(1, new Tok(K.Word, "FROM"));
            if (verb == "UPDATE") FixUpdate(s);
            if ((verb == "CREATE" || verb == "ALTER") && IsWord(s, 1, "TABLE"))
            {
                result.IsTableDdl = true;
                if (verb == "CREATE") FixCreateTable(s);
            }
            Walk(s, t =>
            {
                if (t.Kind == K.Param)
                {
                    t.Text = "@" + t.Text.TrimStart('@').ToLowerInvariant();
                    result.Parameters.Add(t.Text);
                }
                else if (t.Kind == K.Str && t.Text.Length > 1 && t.Text.EndsWith("'"))
                {
                    string inner = t.Text.Substring(1, t.Text.Length - 2);
                    if (SqlCeValues.TryParseDateText(inner, out DateTime d)) t.Text = "'" + SqlCeValues.DateText(d) + "'";
                }
                else if (t.Kind == K.Word && (verb == "INSERT" || verb == "UPDATE" || verb == "DELETE")
                    && string.Equals(Unquote(LastPart(t.Text)), "__sysSyncArticles", StringComparison.OrdinalIgnoreCase))
                {
                    result.TouchesArticles = true;
                }
            });
            var sb = new StringBuilder();
            Emit(s, sb);
            result.Text = sb.ToString();
            return result;
        }

        // ---- tokens -------------------------------------------------------------------------

        private static List<Tok> Tokenize(string sql)
        {
            var list = new List<Tok>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) i++;
                else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                }
                else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int e = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? n : e + 2;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    int start = i++;
                    while (i < n && !(sql[i] == '\'' && (i + 1 >= n || sql[i + 1] != '\''))) i += sql[i] == '\'' ? 2 : 1;
                    i = Math.Min(i + 1, n);
                    list.Add(new Tok(K.Str, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    int start = i;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
                    list.Add(new Tok(K.Num, sql.Substring(start, i - start)));
                }
                else if (c == '@' && i + 1 < n && IsNameChar(sql[i + 1]) && sql[i + 1] != '@')
                {
                    int start = i++;
                    while (i < n && IsNameChar(sql[i])) i++;
                    list.Add(new Tok(K.Param, sql.Substring(start, i - start)));
                }
                else if (IsNameChar(c) || c == '[' || c == '"')
                {
                    int start = i;
                    i = SkipName(sql, i);
                    while (i + 1 < n && sql[i] == '.' && (IsNameChar(sql[i + 1]) || sql[i + 1] == '[' || sql[i + 1] == '"' || sql[i + 1] == '*'))
                        i = sql[i + 1] == '*' ? i + 2 : SkipName(sql, i + 1);
                    list.Add(new Tok(K.Word, sql.Substring(start, i - start)));
                }
                else
                {
                    string two = i + 1 < n ? sql.Substring(i, 2) : null;
                    bool pair = two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>";
                    list.Add(new Tok(K.Op, pair ? two : c.ToString()));
                    i += pair ? 2 : 1;
                }
            }
            return list;
        }

        private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#' || c == '@';

        private static int SkipName(string sql, int i)
        {
            char close = sql[i] == '[' ? ']' : sql[i] == '"' ? '"' : '\0';
            if (close == '\0')
            {
                while (i < sql.Length && IsNameChar(sql[i])) i++;
                return i;
            }
            i++;
            while (i < sql.Length && !(sql[i] == close && (i + 1 >= sql.Length || sql[i + 1] != close))) i += sql[i] == close ? 2 : 1;
            return Math.Min(i + 1, sql.Length);
        }

        private static List<Tok> Nest(List<Tok> flat)
        {
            var stack = new Stack<List<Tok>>();
            var current = new List<Tok>();
            void Close()
            {
                var group = new Tok(K.Group, null, current);
                current = stack.Pop();
                current.Add(group);
            }
            foreach (Tok t in flat)
            {
                if (IsOp(t, "("))
                {
                    stack.Push(current);
                    current = new List<Tok>();
                }
                else if (IsOp(t, ")") && stack.Count > 0) Close();
                else current.Add(t);
            }
            while (stack.Count > 0) Close();
            return current;
        }

        private static void Emit(List<Tok> s, StringBuilder sb)
        {
            foreach (Tok t in s)
            {
                if (sb.Length > 0 && sb[sb.Length - 1] != '(') sb.Append(' ');
                if (t.Kids == null)
                {
                    sb.Append(t.Text);
                    continue;
                }
                sb.Append(t.Kind == K.Group ? "(" : "CASE");
                Emit(t.Kids, sb);
                sb.Append(t.Kind == K.Group ? ")" : " END");
            }
        }

        private static void Walk(List<Tok> s, Action<Tok> action)
        {
            foreach (Tok t in s)
            {
                action(t);
                if (t.Kids != null) Walk(t.Kids, action);
            }
        }

        private static bool IsOp(Tok t, string op) => t.Kind == K.Op && t.Text == op;

        private static bool Is(Tok t, string word) => t.Kind == K.Word && string.Equals(t.Text, word, StringComparison.OrdinalIgnoreCase);

        private static bool IsWord(List<Tok> s, int i, string word) => i >= 0 && i < s.Count && Is(s[i], word);

        private static bool IsKeyword(Tok t) => t.Kind == K.Word && Keywords.Contains(t.Text);

        private static string LastPart(string name)
        {
            int dot = -1;
            for (int i = 0, depth = 0; i < name.Length; i++)
            {
                if (name[i] == '[') depth++;
                else if (name[i] == ']') depth--;
                else if (name[i] == '.' && depth == 0) dot = i;
            }
            return name.Substring(dot + 1);
        }

        private static string Unquote(string name) => name.Trim('[', ']', '"');

        private static List<List<Tok>> SplitArgs(List<Tok> s)
        {
            var args = new List<List<Tok>> { new List<Tok>() };
            foreach (Tok t in s)
            {
                if (IsOp(t, ",")) args.Add(new List<Tok>());
                else args[args.Count - 1].Add(t);
            }
            return args;
        }

        private static List<Tok> JoinArgs(IEnumerable<List<Tok>> args)
        {
            var kids = new List<Tok>();
            foreach (List<Tok> a in args)
            {
                if (kids.Count > 0) kids.Add(new Tok(K.Op, ","));
                kids.AddRange(a);
            }
            return kids;
        }

        private static List<Tok> Call(string name, params List<Tok>[] args) =>
            new List<Tok> { new Tok(K.Word, name), new Tok(K.Group, null, JoinArgs(args)) };

        // ---- one level of the tree ----------------------------------------------------------

        private static List<Tok> Level(List<Tok> s)
        {
            s = FoldCase(s);
            foreach (Tok t in s)
                if (t.Kind == K.Group || t.Kind == K.Case) t.Kids = Level(t.Kids);
            s = Calls(s);
            s = Top(s);
            s = Additive(s);
            s = Like(s);
            return s;
        }

        private static List<Tok> FoldCase(List<Tok> s)
        {
            var result = new List<Tok>();
            for (int i = 0; i < s.Count; i++)
            {
                if (!IsWord(s, i, "CASE"))
                {
                    result.Add(s[i]);
                    continue;
                }
                int depth = 1, j = i + 1;
                for (; j < s.Count; j++)
                {
                    if (IsWord(s, j, "CASE")) depth++;
                    else if (IsWord(s, j, "END") && --depth == 0) break;
                }
                result.Add(new Tok(K.Case, null, s.GetRange(i + 1, Math.Min(j, s.Count) - i - 1)));
                i = j;
            }
            return result;
        }

        // Function calls and INFORMATION_SCHEMA views.
        private static List<Tok> Calls(List<Tok> s)
        {
            var result = new List<Tok>();
            for (int i = 0; i < s.Count; i++)
            {
                Tok t = s[i];
                string upper = t.Kind == K.Word ? t.Text.ToUpperInvariant() : null;
                if (upper == "INFORMATION_SCHEMA.TABLES" || upper == "INFORMATION_SCHEMA.COLUMNS")
                {
                    result.Add(new Tok(K.Raw, upper.EndsWith("TABLES") ? TablesSql : ColumnsSql));
                    continue;
                }
                if (t.Kind != K.Word || i + 1 >= s.Count || s[i + 1].Kind != K.Group)
                {
                    result.Add(t);
                    continue;
                }
                List<List<Tok>> args = SplitArgs(s[i + 1].Kids);
                switch (upper)
                {
                    case "ISNULL": t.Text = "ifnull"; break;
                    case "SUBSTRING": t.Text = "substr"; break;
                    // SQLite's datetime() gives text only to the whole second, so this value loses
                    // the fraction of a second that SQL Server Compact's GETDATE keeps in its
                    // datetime result.
                    case "GETDATE": result.Add(new Tok(K.Raw, "(datetime('now', 'localtime'))")); i++; continue;
                    case "GETUTCDATE": result.Add(new Tok(K.Raw, "(datetime('now'))")); i++; continue;
                    case "NEWID": result.Add(new Tok(K.Raw, NewIdSql)); i++; continue;
                    case "DATEDIFF":
                        if (args.Count == 3 && args[0].Count == 1)
                        {
                            args[0] = new List<Tok> { new Tok(K.Str, "'" + args[0][0].Text.ToLowerInvariant() + "'") };
                            result.AddRange(Call("__datediff", args.ToArray()));
                            i++;
                            continue;
                        }
                        break;
                    case "CONVERT":
                        // Only the type and the expression are used: a third style argument, which
                        // SQL Server Compact's CONVERT applies to date and text conversions, is
                        // dropped here.
                        if (args.Count >= 2 && args[0].Count > 0)
                        {
                            result.AddRange(Convert(args[0][0].Text.Trim('[', ']').ToLowerInvariant(), args[1]));
                            i++;
                            continue;
                        }
                        break;
                }
                result.Add(t);
            }
            return result;
        }

        private static List<Tok> Convert(string type, List<Tok> expr)
        {
            switch (type)
            {
                case "datetime": case "smalldatetime": case "date": return Call("__ce_datetime", expr);
                case "uniqueidentifier": return Call("lower", expr);
                case "nvarchar": case "nchar": case "ntext": case "varchar": case "char": return Call("__ce_str", expr);
            }
            // In SQLite, CAST to INTEGER or REAL never fails. Text that is no number becomes its
            // leading numeric part, or 0, where SQL Server Compact's CONVERT raises a conversion
            // error. Every other type name becomes BLOB.
            string affinity = type == "int" || type == "bigint" || type == "smallint" || type == "tinyint" || type == "bit" ? "INTEGER"
                : type == "float" || type == "real" || type == "numeric" || type == "decimal" || type == "money" ? "REAL" : "BLOB";
            var kids = new List<Tok>(expr) { new Tok(K.Word, "AS"), new Tok(K.Word, affinity) };
            return new List<Tok> { new Tok(K.Word, "CAST"), new Tok(K.Group, null, kids) };
        }

        // SELECT TOP(n) / TOP n  ->  SELECT ... LIMIT n (at the end of the same level).
        private static List<Tok> Top(List<Tok> s)
        {
            for (int i = 1; i + 1 < s.Count; i++)
            {
                if (!IsWord(s, i, "TOP") || !(IsWord(s, i - 1, "SELECT") || IsWord(s, i - 1, "DISTINCT") || IsWord(s, i - 1, "ALL"))) continue;
                Tok limit = s[i + 1];
                s.RemoveRange(i, 2);
                s.Add(new Tok(K.Word, "LIMIT"));
                s.Add(limit);
                break;
            }
            return s;
        }

        // a + b, a - b  ->  __add(a, b), __sub(a, b): SQL CE's + joins text and adds numbers, and
        // both operators work on datetimes with a number of days.
        private static List<Tok> Additive(List<Tok> s)
        {
            var result = new List<Tok>();
            int i = 0;
            while (i < s.Count)
            {
                bool afterOperand = result.Count > 0 && EndsOperand(result[result.Count - 1]);
                if (!afterOperand && IsTermStart(s, i))
                {
                    List<Tok> acc = Term(s, ref i);
                    while (i + 1 < s.Count && (IsOp(s[i], "+") || IsOp(s[i], "-")) && IsTermStart(s, i + 1))
                    {
                        string name = s[i].Text == "+" ? "__add" : "__sub";
                        i++;
                        acc = Call(name, acc, Term(s, ref i));
                    }
                    result.AddRange(acc);
                    continue;
                }
                result.Add(s[i++]);
            }
            return result;
        }

        private static bool IsAtom(Tok t) =>
            t.Kind == K.Str || t.Kind == K.Num || t.Kind == K.Param || t.Kind == K.Group || t.Kind == K.Case || t.Kind == K.Raw
            || (t.Kind == K.Word && !IsKeyword(t) && !t.Text.EndsWith("*"));

        private static bool EndsOperand(Tok t) => IsAtom(t);

        private static bool IsTermStart(List<Tok> s, int i)
        {
            while (i < s.Count && (IsOp(s[i], "-") || IsOp(s[i], "+") || IsOp(s[i], "~"))) i++;
            return i < s.Count && IsAtom(s[i]);
        }

        private static List<Tok> Term(List<Tok> s, ref int i)
        {
            var term = new List<Tok>();
            while (true)
            {
                while (!IsAtom(s[i])) term.Add(s[i++]);     // unary signs
                term.Add(s[i++]);
                if (i < s.Count && s[i - 1].Kind == K.Word && s[i].Kind == K.Group) term.Add(s[i++]);   // call
                if (i + 1 < s.Count && (IsOp(s[i], "*") || IsOp(s[i], "/") || IsOp(s[i], "%")) && IsTermStart(s, i + 1))
                    term.Add(s[i++]);
                else
                    return term;
            }
        }

        // x [NOT] LIKE '[A-C]%' [ESCAPE 'c']  ->  [NOT] __like(x, '[A-C]%'[, 'c']): SQLite's LIKE has no
        // character classes. Other LIKEs stay as they are (SQLite's LIKE ignores ASCII case).
        private static List<Tok> Like(List<Tok> s)
        {
            for (int i = 1; i + 1 < s.Count; i++)
            {
                if (!IsWord(s, i, "LIKE") || s[i + 1].Kind != K.Str || !s[i + 1].Text.Contains("[")) continue;
                bool not = IsWord(s, i - 1, "NOT");
                int end = not ? i - 2 : i - 1;
                if (end < 0) continue;
                int start = end > 0 && s[end].Kind == K.Group && s[end - 1].Kind == K.Word && !IsKeyword(s[end - 1]) ? end - 1 : end;
                var args = new List<List<Tok>> { s.GetRange(start, end - start + 1), new List<Tok> { s[i + 1] } };
                int last = i + 1;
                if (IsWord(s, i + 2, "ESCAPE") && i + 3 < s.Count)
                {
                    args.Add(new List<Tok> { s[i + 3] });
                    last = i + 3;
                }
                var replacement = new List<Tok>();
                if (not) replacement.Add(new Tok(K.Word, "NOT"));
                replacement.AddRange(Call("__like", args.ToArray()));
                s.RemoveRange(start, last - start + 1);
                s.InsertRange(start, replacement);
                i = start + replacement.Count - 1;
            }
            return s;
        }

        // ---- statements ---------------------------------------------------------------------

        // UPDATE T SET T.c = ... FROM T WHERE ...  ->  UPDATE T SET c = ... WHERE ...
        private static void FixUpdate(List<Tok> s)
        {
            if (s.Count < 2) return;
            string target = Unquote(s[1].Text);
            int set = s.FindIndex(t => Is(t, "SET"));
            if (set < 0) return;
            for (int k = set + 1; k + 1 < s.Count; k++)
            {
                if (s[k].Kind == K.Word && IsOp(s[k + 1], "=") && (k == set + 1 || IsOp(s[k - 1], ",")))
                    s[k].Text = LastPart(s[k].Text);
            }
            int from = s.FindIndex(set, t => Is(t, "FROM"));
            if (from > 0 && from + 1 < s.Count && s[from + 1].Kind == K.Word
                && string.Equals(Unquote(s[from + 1].Text), target, StringComparison.OrdinalIgnoreCase)
                && (from + 2 == s.Count || IsWord(s, from + 2, "WHERE")))
            {
                s.RemoveRange(from, 2);
            }
        }

        // CREATE TABLE T (c type ..., ...): text columns compare without case, as in SQL CE; number
        // columns take no text; SQL CE-only words are dropped.
        private static void FixCreateTable(List<Tok> s)
        {
            Tok group = s.FirstOrDefault(t => t.Kind == K.Group);
            if (group == null) return;
            group.Kids.RemoveAll(t => IsDdlNoise(t));
            group.Kids = JoinArgs(SplitArgs(group.Kids).Select(FixColumn));
        }

        private static bool IsDdlNoise(Tok t) => Is(t, "ROWGUIDCOL") || Is(t, "CLUSTERED") || Is(t, "NONCLUSTERED");

        private static List<Tok> FixColumn(List<Tok> def)
        {
            if (def.Count < 2 || def[0].Kind != K.Word || IsKeyword(def[0]) || def[1].Kind != K.Word) return def;
            // A number column refuses text that is no number, '' too: SQL CE fails that conversion.
            Type type = SqlCeValues.ClrType(Unquote(def[1].Text));
            if (type == typeof(decimal) || type != null && type.IsPrimitive && type != typeof(bool))
                def.Add(new Tok(K.Raw, "CHECK (typeof(" + def[0].Text + ") <> 'text')"));
            if (!TextTypes.Contains(Unquote(def[1].Text)) || def.Any(t => Is(t, "COLLATE"))) return def;
            int at = def.Count > 2 && def[2].Kind == K.Group ? 3 : 2;
            // SQLite's NOCASE folds only the ASCII letters A to Z. Text outside ASCII therefore
            // still compares with case here, unlike SQL Server Compact's default case-insensitive
            // collation.
            def.InsertRange(at, new[] { new Tok(K.Word, "COLLATE"), new Tok(K.Word, "NOCASE") });
            return def;
        }
    }
}

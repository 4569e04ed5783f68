// Stand-in for System.Data.OleDb (the Jet/ACE engine) that hands the work to SQLite.
// This file rewrites the Access SQL the code writes into SQLite SQL, token by token, so that
// string literals and [bracketed] names are never touched.
using System;
using System.Collections.Generic;
using System.Text;

namespace System.Data.OleDb
{
    internal static class AccessSql
    {
        internal enum Kind { Space, Word, Str, Quoted, Param, Sym }

        internal sealed class Token
        {
            public Kind Kind;
            public string Text;

            public Token(Kind kind, string text)
            {
                Kind = kind;
                Text = text;
            }

            public bool Is(string word)
            {
                return Kind == Kind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
            }
        }

        internal sealed class Result
        {
            public string Sql;
            public int ParameterCount;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$';
        }

        // Index just past the closing quote; a doubled quote is part of the text. -1 if unclosed.
        private static int EndOfQuote(string sql, int start, char quote)
        {
            int i = start + 1;
            while (i < sql.Length)
            {
                if (sql[i] == quote)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == quote)
                    {
                        i += 2;
                        continue;
                    }
                    return i + 1;
                }
                i++;
            }
            return -1;
        }

        internal static List<Token> Tokenize(string sql)
        {
            List<Token> list = new List<Token>();
            int i = 0;
            int n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(sql[i]))
                        i++;
                    list.Add(new Token(Kind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '\'' || c == '"')
                {
                    int end = EndOfQuote(sql, i, c);
                    if (end < 0)
                    {
                        // Unclosed: passed on unchanged, SQLite reports the error.
                        list.Add(new Token(Kind.Sym, sql.Substring(start)));
                        break;
                    }
                    string text = sql.Substring(start, end - start);
                    if (c == '"')
                    {
                        // In Access a double-quoted text is a string literal.
                        string inner = text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
                        text = "'" + inner.Replace("'", "''") + "'";
                    }
                    list.Add(new Token(Kind.Str, text));
                    i = end;
                }
                else if (c == '[' || c == '`')
                {
                    int end = sql.IndexOf(c == '[' ? ']' : '`', i + 1);
                    i = end < 0 ? n : end + 1;
                    list.Add(new Token(Kind.Quoted, sql.Substring(start, i - start)));
                }
                else if (c == '?')
                {
                    i++;
                    list.Add(new Token(Kind.Param, "?"));
                }
                else if (IsWordChar(c))
                {
                    while (i < n && IsWordChar(sql[i]))
                        i++;
                    list.Add(new Token(Kind.Word, sql.Substring(start, i - start)));
                }
                else
                {
                    i++;
                    list.Add(new Token(Kind.Sym, c.ToString()));
                }
            }
            return list;
        }

        internal static int NextNonSpace(List<Token> t, int from, int end)
        {
            for (int i = from; i < end; i++)
            {
                if (t[i].Kind != Kind.Space && t[i].Text.Length > 0)
                    return i;
            }
            return -1;
        }

        private static bool IsSym(List<Token> t, int i, string sym)
        {
            return i >= 0 && i < t.Count && t[i].Kind == Kind.Sym && t[i].Text == sym;
        }

        internal static Result Translate(string sql)
        {
            List<Token> t = Tokenize(sql ?? "");
            int first = NextNonSpace(t, 0, t.Count);
            int second = first < 0 ? -1 : NextNonSpace(t, first + 1, t.Count);
            if (second >= 0 && t[second].Is("TABLE"))
            {
                if (t[first].Is("CREATE"))
                    MapCreateTable(t, second + 1);
                else if (t[first].Is("ALTER"))
                    MapAlterTable(t, second + 1);
            }

            int count = 0;
            for (int i = 0; i < t.Count; i++)
            {
                Token tok = t[i];
                if (tok.Kind == Kind.Param)
                {
                    tok.Text = "@p" + count++;
                }
                else if (tok.Kind == Kind.Word)
                {
                    if (tok.Is("TRUE") || tok.Is("FALSE"))
                    {
                        int prev = i - 1;
                        while (prev >= 0 && t[prev].Kind == Kind.Space)
                            prev--;
                        if (!IsSym(t, prev, "."))
                            tok.Text = tok.Is("TRUE") ? "1" : "0";
                    }
                    else if (tok.Is("DISTINCTROW"))
                    {
                        // DISTINCTROW is dropped. Jet ignores it on a one-table query, so nothing
                        // changes there. On a join, Jet leaves out rows that come from duplicate
                        // whole records of the source tables, and this returns them all.
                        tok.Text = "";
                        if (i + 1 < t.Count && t[i + 1].Kind == Kind.Space)
                            t[i + 1].Text = "";
                    }
                    else if (tok.Is("DELETE"))
                    {
                        // DELETE * FROM t  ->  DELETE FROM t
                        int star = NextNonSpace(t, i + 1, t.Count);
                        if (IsSym(t, star, "*"))
                            t[star].Text = "";
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (Token tok in t)
                sb.Append(tok.Text);
            Result r = new Result();
            r.Sql = sb.ToString();
            r.ParameterCount = count;
            return r;
        }

        private static void MapCreateTable(List<Token> t, int from)
        {
            int open = -1;
            for (int i = from; i < t.Count; i++)
            {
                if (IsSym(t, i, "("))
                {
                    open = i;
                    break;
                }
            }
            if (open < 0)
                return;
            int depth = 0;
            int start = open + 1;
            for (int i = open + 1; i < t.Count; i++)
            {
                if (IsSym(t, i, "("))
                {
                    depth++;
                }
                else if (IsSym(t, i, ")"))
                {
                    if (depth == 0)
                    {
                        MapColumn(t, start, i);
                        return;
                    }
                    depth--;
                }
                else if (depth == 0 && IsSym(t, i, ","))
                {
                    MapColumn(t, start, i);
                    start = i + 1;
                }
            }
        }

        private static void MapAlterTable(List<Token> t, int from)
        {
            for (int i = from; i < t.Count; i++)
            {
                if (t[i].Is("ADD"))
                {
                    int col = NextNonSpace(t, i + 1, t.Count);
                    if (col >= 0 && t[col].Is("COLUMN"))
                        col++;
                    int end = t.Count;
                    for (int j = i; j < t.Count; j++)
                    {
                        if (IsSym(t, j, ";"))
                        {
                            end = j;
                            break;
                        }
                    }
                    if (col >= 0)
                        MapColumn(t, col, end);
                    return;
                }
            }
        }

        // One column definition: name, type, optional (size), constraints.
        private static void MapColumn(List<Token> t, int start, int end)
        {
            int name = NextNonSpace(t, start, end);
            if (name < 0)
                return;
            int type = NextNonSpace(t, name + 1, end);
            if (type < 0 || t[type].Kind != Kind.Word)
                return;
            string group = TypeGroup(t[type].Text.ToUpperInvariant());
            if (group == null)
                return;

            int rest = type + 1;
            int size = NextNonSpace(t, rest, end);
            if (IsSym(t, size, "("))
            {
                int close = size;
                while (close < end && !IsSym(t, close, ")"))
                    close++;
                // The size in parentheses is removed, so TEXT(n) text longer than n characters is
                // stored whole here, where Jet refuses it as too long for the field.
                for (int i = size; i <= close && i < end; i++)
                    t[i].Text = "";
                rest = close + 1;
            }

            int notNull = -1;
            bool hasDefault = false;
            int prev = -1;
            for (int i = rest; i < end; i++)
            {
                if (t[i].Kind != Kind.Word)
                    continue;
                if (t[i].Is("NULL") && prev >= 0 && t[prev].Is("NOT"))
                    notNull = i;
                if (t[i].Is("DEFAULT"))
                    hasDefault = true;
                prev = i;
            }

            string text = group;
            if (group == "BOOLEAN")
            {
                // Access Yes/No columns are never NULL: a NULL written becomes the default 0,
                // and an added column reads 0 on the old rows.
                if (notNull < 0)
                    text += " NOT NULL ON CONFLICT REPLACE";
                else
                {
                    int after = NextNonSpace(t, notNull + 1, end);
                    if (after < 0 || !t[after].Is("ON"))
                        t[notNull].Text += " ON CONFLICT REPLACE";
                }
                if (!hasDefault)
                    text += " DEFAULT 0";
            }
            t[type].Text = text;
        }

        // The type names that the code's CREATE TABLE and ALTER TABLE statements write.
        private static string TypeGroup(string type)
        {
            switch (type)
            {
                case "TEXT":
                case "NVARCHAR":
                case "STRING":
                    return "TEXT";
                case "INT":
                    return "INT";
                // SINGLE becomes SQLite REAL, an 8-byte double, so a stored value can keep more
                // precision than Jet's 4-byte Single column holds.
                case "SINGLE":
                    return "REAL";
                case "BIT":
                case "BOOLEAN":
                    return "BOOLEAN";
            }
            return null;
        }

        // For a plain one-table SELECT: the table as written after FROM, and the position just
        // after SELECT where a hidden rowid column can be put. Null when the query is not that.
        internal static string SourceTable(string sqliteSql, out int selectListStart)
        {
            selectListStart = -1;
            List<Token> t = Tokenize(sqliteSql);
            int sel = NextNonSpace(t, 0, t.Count);
            if (sel < 0 || !t[sel].Is("SELECT"))
                return null;
            int next = NextNonSpace(t, sel + 1, t.Count);
            bool plain = next >= 0 && !t[next].Is("DISTINCT") && !t[next].Is("ALL") && !t[next].Is("TOP");

            int depth = 0;
            int from = -1;
            for (int i = sel + 1; i < t.Count; i++)
            {
                if (IsSym(t, i, "("))
                    depth++;
                else if (IsSym(t, i, ")"))
                    depth--;
                else if (depth == 0 && t[i].Is("FROM"))
                {
                    from = i;
                    break;
                }
            }
            if (from < 0)
                return null;
            int table = NextNonSpace(t, from + 1, t.Count);
            if (table < 0 || (t[table].Kind != Kind.Word && t[table].Kind != Kind.Quoted))
                return null;
            string[] reject = { "JOIN", "UNION", "GROUP", "INTERSECT", "EXCEPT", "HAVING" };
            depth = 0;
            for (int i = table + 1; i < t.Count; i++)
            {
                if (IsSym(t, i, "("))
                    depth++;
                else if (IsSym(t, i, ")"))
                    depth--;
                if (depth != 0)
                    continue;
                if (IsSym(t, i, ","))
                    return null;
                foreach (string w in reject)
                {
                    if (t[i].Is(w))
                        return null;
                }
            }

            if (plain)
            {
                int pos = 0;
                for (int i = 0; i <= sel; i++)
                    pos += t[i].Text.Length;
                selectListStart = pos;
            }
            string name = t[table].Text;
            if (t[table].Kind == Kind.Quoted)
                name = name.Substring(1, name.Length - 2);
            return name;
        }
    }
}

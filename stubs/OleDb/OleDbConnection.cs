// Stand-in for System.Data.OleDb (the Jet/ACE engine) that hands the work to SQLite.
// The Data Source file (.mdb, .xls, .xlsx) is a SQLite database; a workbook's sheets are its
// tables, named with the "$" suffix ("Settings$").
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : DbConnection
    {
        private string connectionString = "";
        private SqliteConnection inner;
        private readonly List<OleDbDataReader> readers = new List<OleDbDataReader>();

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                if (inner != null)
                    throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
                connectionString = value ?? "";
            }
        }

        public override string Database
        {
            get { return ""; }
        }

        public override string DataSource
        {
            get
            {
                string source;
                return ParseConnectionString(connectionString).TryGetValue("Data Source", out source) ? source : "";
            }
        }

        public override string ServerVersion
        {
            get
            {
                if (inner == null)
                    throw new InvalidOperationException("The connection is closed.");
                return inner.ServerVersion;
            }
        }

        public override ConnectionState State
        {
            get { return inner == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        internal SqliteConnection Inner
        {
            get
            {
                if (inner == null)
                    throw new InvalidOperationException("The connection is closed.");
                return inner;
            }
        }

        public override void Open()
        {
            if (inner != null)
                throw new InvalidOperationException("The connection is already open.");
            string source = DataSource;
            if (source.Length == 0)
                throw new InvalidOperationException("The ConnectionString property has no Data Source.");
            string path = ResolvePath(source.Replace('\\', '/'));
            if (!File.Exists(path))
                throw new FileNotFoundException("Could not find file '" + source + "'.", path);

            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = path;
            builder.FailIfMissing = true;
            builder.Pooling = false;
            // WAL lets a writer on one connection proceed while another connection still has a
            // reader open on the same file. The last connection to close checkpoints the log back
            // into the file and removes the -wal and -shm files. (Mono.Data.Sqlite sets the mode
            // itself on Open; left at its default it would switch back to DELETE and fail while
            // another connection is open.)
            SqliteConnection c = new SqliteConnection(builder.ToString() + ";Journal Mode=WAL");
            try
            {
                c.Open();
                Pragma(c, "PRAGMA busy_timeout=5000");
            }
            catch
            {
                c.Dispose();
                throw;
            }
            inner = c;
        }

        private static void Pragma(SqliteConnection c, string sql)
        {
            try
            {
                using (SqliteCommand cmd = c.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqliteException)
            {
            }
        }

        public override void Close()
        {
            if (inner == null)
                return;
            foreach (OleDbDataReader r in readers.ToArray())
                r.Release();
            readers.Clear();
            SqliteConnection c = inner;
            inner = null;
            c.Close();
            c.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        internal void ReaderOpened(OleDbDataReader r)
        {
            readers.Add(r);
        }

        internal void ReaderClosed(OleDbDataReader r)
        {
            readers.Remove(r);
        }

        public new OleDbCommand CreateCommand()
        {
            return new OleDbCommand("", this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException("Transactions are not supported by this OleDb stand-in.");
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only OleDbSchemaGuid.Tables: one row per table (TABLE_TYPE "TABLE") or view ("VIEW"),
        /// columns TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE. Restrictions 2 (name) and 3
        /// (type) are applied.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Tables)
                throw new NotSupportedException("Only OleDbSchemaGuid.Tables is supported.");
            string nameFilter = null;
            string typeFilter = null;
            if (restrictions != null && restrictions.Length > 2)
                nameFilter = restrictions[2] as string;
            if (restrictions != null && restrictions.Length > 3)
                typeFilter = restrictions[3] as string;

            DataTable table = new DataTable("Tables");
            table.Columns.Add("TABLE_CATALOG", typeof(string));
            table.Columns.Add("TABLE_SCHEMA", typeof(string));
            table.Columns.Add("TABLE_NAME", typeof(string));
            table.Columns.Add("TABLE_TYPE", typeof(string));
            using (SqliteCommand cmd = Inner.CreateCommand())
            {
                cmd.CommandText = "SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') " +
                                  "AND name NOT LIKE 'sqlite!_%' ESCAPE '!' ORDER BY name";
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        string name = r.GetString(0);
                        string type = r.GetString(1) == "view" ? "VIEW" : "TABLE";
                        if (nameFilter != null && !string.Equals(nameFilter, name, StringComparison.OrdinalIgnoreCase))
                            continue;
                        if (typeFilter != null && !string.Equals(typeFilter, type, StringComparison.OrdinalIgnoreCase))
                            continue;
                        table.Rows.Add(DBNull.Value, DBNull.Value, name, type);
                    }
                }
            }
            table.AcceptChanges();
            return table;
        }

        // key=value pairs split on ';', a value may be quoted ("Excel 12.0;HDR=YES;").
        internal static Dictionary<string, string> ParseConnectionString(string s)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            while (i < s.Length)
            {
                int eq = s.IndexOf('=', i);
                int semi = s.IndexOf(';', i);
                if (eq < 0)
                    break;
                if (semi >= 0 && semi < eq)
                {
                    i = semi + 1;
                    continue;
                }
                string key = s.Substring(i, eq - i).Trim();
                i = eq + 1;
                while (i < s.Length && char.IsWhiteSpace(s[i]))
                    i++;
                string value;
                if (i < s.Length && (s[i] == '"' || s[i] == '\''))
                {
                    char q = s[i];
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] == q)
                        {
                            if (i + 1 < s.Length && s[i + 1] == q)
                            {
                                sb.Append(q);
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        sb.Append(s[i]);
                        i++;
                    }
                    value = sb.ToString();
                    int end = s.IndexOf(';', i);
                    i = end < 0 ? s.Length : end + 1;
                }
                else
                {
                    int end = s.IndexOf(';', i);
                    if (end < 0)
                        end = s.Length;
                    value = s.Substring(i, end - i).Trim();
                    i = end + 1;
                }
                if (key.Length > 0)
                    result[key] = value;
            }
            return result;
        }

        // Paths written for Windows may differ in letter case from the files on disk.
        private static string ResolvePath(string path)
        {
            if (File.Exists(path))
                return path;
            string full;
            try
            {
                full = Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return path;
            }
            string current = "/";
            foreach (string part in full.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                string next = Path.Combine(current, part);
                if (!File.Exists(next) && !Directory.Exists(next))
                {
                    string match = null;
                    if (Directory.Exists(current))
                    {
                        foreach (string entry in Directory.GetFileSystemEntries(current))
                        {
                            if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
                            {
                                match = entry;
                                break;
                            }
                        }
                    }
                    if (match == null)
                        return path;
                    next = match;
                }
                current = next;
            }
            return current;
        }
    }
}

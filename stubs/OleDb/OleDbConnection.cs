// Stand-in for System.Data.OleDb (the Jet/ACE engine) that hands the work to SQLite.
// The Data Source file (.mdb, .xls, .xlsx) is a SQLite database; a workbook's sheets are its
// tables, named with the "$" suffix ("Settings$").
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection
    {
        private string connectionString = "";
        private SqliteConnection inner;
        private readonly List<OleDbDataReader> readers = new List<OleDbDataReader>();

        public OleDbConnection()
        {
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                if (inner != null)
                    throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
                connectionString = value ?? "";
            }
        }

        private string DataSource
        {
            get
            {
                string source;
                return ParseConnectionString(connectionString).TryGetValue("Data Source", out source) ? source : "";
            }
        }

        public ConnectionState State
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

        /// <summary>
        /// Only the Data Source keyword is read here. Provider, Extended Properties and every other
        /// keyword are ignored, whereas the real OleDbConnection needs a Provider keyword to pick
        /// the engine at all. So a connection string that names only a file opens in this stub.
        /// </summary>
        public void Open()
        {
            if (inner != null)
                throw new InvalidOperationException("The connection is already open.");
            string source = DataSource;
            if (source.Length == 0)
                throw new InvalidOperationException("The ConnectionString property has no Data Source.");
            string path = source.Replace('\\', '/');
            if (!File.Exists(path))
                throw new FileNotFoundException("Could not find file '" + source + "'.", path);

            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = path;
            builder.FailIfMissing = true;
            builder.Pooling = false;
            SqliteConnection c = new SqliteConnection(builder.ToString());
            try
            {
                c.Open();
            }
            catch
            {
                c.Dispose();
                throw;
            }
            inner = c;
        }

        public void Close()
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

        internal void ReaderOpened(OleDbDataReader r)
        {
            readers.Add(r);
        }

        internal void ReaderClosed(OleDbDataReader r)
        {
            readers.Remove(r);
        }

        /// <summary>
        /// Only OleDbSchemaGuid.Tables: one row per table (TABLE_TYPE "TABLE"), columns
        /// TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE. Restriction 3 (type) is applied.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Tables)
                throw new NotSupportedException("Only OleDbSchemaGuid.Tables is supported.");
            string typeFilter = null;
            // Only restriction 3 (table type) is looked at. Restrictions 0 to 2 (catalog, schema,
            // table name) are ignored here, so asking for one table by name still lists every
            // table, unlike the real provider, which filters on them. Any other type filter, such
            // as "VIEW" or "SYSTEM TABLE", gives an empty table, because this stub reports no
            // views or system tables.
            if (restrictions != null && restrictions.Length > 3)
                typeFilter = restrictions[3] as string;
            bool tables = typeFilter == null || string.Equals(typeFilter, "TABLE", StringComparison.OrdinalIgnoreCase);

            DataTable table = new DataTable("Tables");
            table.Columns.Add("TABLE_CATALOG", typeof(string));
            table.Columns.Add("TABLE_SCHEMA", typeof(string));
            table.Columns.Add("TABLE_NAME", typeof(string));
            table.Columns.Add("TABLE_TYPE", typeof(string));
            if (!tables)
                return table;
            using (SqliteCommand cmd = Inner.CreateCommand())
            {
                cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' " +
                                  "AND name NOT LIKE 'sqlite!_%' ESCAPE '!' ORDER BY name";
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                        table.Rows.Add(DBNull.Value, DBNull.Value, r.GetString(0), "TABLE");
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
    }
}

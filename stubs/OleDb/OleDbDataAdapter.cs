// Stand-in for System.Data.OleDb (the Jet/ACE engine) that hands the work to SQLite.
// Fill reads the SelectCommand into a DataTable; Update writes the added, modified and deleted
// rows back to the one table that SelectCommand reads, as the statements an attached
// OleDbCommandBuilder derives. The tables have no primary key, so a row is found again by the
// SQLite rowid read alongside it in Fill.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter : Component
    {
        private sealed class RowKey
        {
            public string Table;
            public long RowId;
        }

        private readonly ConditionalWeakTable<DataRow, RowKey> keys = new ConditionalWeakTable<DataRow, RowKey>();
        internal OleDbCommandBuilder Builder;

        public OleDbDataAdapter()
        {
        }

        public OleDbCommand SelectCommand { get; set; }

        private OleDbConnection Connection
        {
            get
            {
                if (SelectCommand == null || SelectCommand.Connection == null)
                    throw new InvalidOperationException("The SelectCommand property, or its Connection, has not been initialized.");
                return SelectCommand.Connection;
            }
        }

        /// <summary>
        /// Opens a closed connection itself and closes it again; an open one is left open.
        /// Columns missing from the table are added, typed from the declared column types.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");
            OleDbConnection connection = Connection;
            bool opened = OpenIfClosed(connection);
            try
            {
                string source;
                List<object[]> rows = new List<object[]>();
                List<long> rowIds = new List<long>();
                DataColumn[] columns;
                using (OleDbDataReader r = SelectCommand.ExecuteReaderForFill(out source))
                {
                    int n = r.FieldCount;
                    while (r.Read())
                    {
                        object[] values = new object[n];
                        r.GetValues(values);
                        rows.Add(values);
                        if (r.HasRowId)
                            rowIds.Add(r.RowId);
                    }
                    columns = new DataColumn[n];
                    HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < n; i++)
                    {
                        string name = r.GetName(i);
                        if (name.Length == 0)
                            name = "Expr" + (i + 1);
                        string unique = name;
                        for (int k = 1; used.Contains(unique); k++)
                            unique = name + k;
                        used.Add(unique);
                        DataColumn column = dataTable.Columns[unique];
                        if (column == null)
                            column = dataTable.Columns.Add(unique, ColumnType(r.DeclaredType(i), rows, i));
                        columns[i] = column;
                    }
                }

                dataTable.BeginLoadData();
                try
                {
                    for (int j = 0; j < rows.Count; j++)
                    {
                        DataRow row = dataTable.NewRow();
                        for (int i = 0; i < columns.Length; i++)
                            row[columns[i]] = rows[j][i];
                        dataTable.Rows.Add(row);
                        row.AcceptChanges();
                        if (j < rowIds.Count)
                            SetKey(row, source, rowIds[j]);
                    }
                }
                finally
                {
                    dataTable.EndLoadData();
                }
                return rows.Count;
            }
            finally
            {
                if (opened)
                    connection.Close();
            }
        }

        // The declared type, unless some value does not fit it; for an expression the type of
        // its values.
        private static Type ColumnType(Type declared, List<object[]> rows, int i)
        {
            Type type = declared;
            foreach (object[] values in rows)
            {
                object v = values[i];
                if (v is DBNull)
                    continue;
                if (type == null)
                    type = v.GetType();
                else if (type != v.GetType())
                    return typeof(object);
            }
            return type ?? typeof(object);
        }

        private void SetKey(DataRow row, string table, long rowId)
        {
            keys.Remove(row);
            RowKey key = new RowKey();
            key.Table = table;
            key.RowId = rowId;
            keys.Add(row, key);
        }

        /// <summary>
        /// Inserts, updates and deletes the changed rows in one transaction, then accepts their
        /// changes. Needs an OleDbCommandBuilder attached to this adapter.
        /// </summary>
        public int Update(DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");
            List<DataRow> changed = new List<DataRow>();
            foreach (DataRow row in dataTable.Rows)
            {
                if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified
                    || row.RowState == DataRowState.Deleted)
                    changed.Add(row);
            }
            if (changed.Count == 0)
                return 0;
            if (Builder == null)
                throw new InvalidOperationException("Update requires a valid InsertCommand, UpdateCommand or DeleteCommand: attach an OleDbCommandBuilder.");
            int ignored;
            string table = AccessSql.SourceTable(AccessSql.Translate(SelectCommand == null ? "" : SelectCommand.CommandText).Sql, out ignored);
            if (table == null)
                throw new InvalidOperationException("Dynamic SQL generation is not supported: the SelectCommand does not read a single table.");

            List<DataColumn> columns = new List<DataColumn>();
            foreach (DataColumn c in dataTable.Columns)
            {
                if (string.IsNullOrEmpty(c.Expression))
                    columns.Add(c);
            }

            OleDbConnection connection = Connection;
            bool opened = OpenIfClosed(connection);
            try
            {
                List<long> newIds = new List<long>();
                SqliteConnection sqlite = connection.Inner;
                // Unlike the real DbDataAdapter.Update, which sends each row's command on its own
                // and leaves rows before a failure saved and accepted, this stub runs all rows in
                // one SQLite transaction. If Apply throws for any row, the transaction is disposed
                // without Commit, so no row is written and no row is accepted. Example: with three
                // changed rows where the second hits a DBConcurrencyException, the first row's
                // change is rolled back too.
                using (SqliteTransaction tx = sqlite.BeginTransaction())
                {
                    foreach (DataRow row in changed)
                        newIds.Add(Apply(sqlite, tx, row, table, columns));
                    tx.Commit();
                }
                for (int i = 0; i < changed.Count; i++)
                {
                    DataRow row = changed[i];
                    if (row.RowState == DataRowState.Added)
                        SetKey(row, table, newIds[i]);
                    row.AcceptChanges();
                }
                return changed.Count;
            }
            finally
            {
                if (opened)
                    connection.Close();
            }
        }

        // Opens a closed connection; true when it did, so the caller closes it again.
        private static bool OpenIfClosed(OleDbConnection connection)
        {
            if (connection.State == ConnectionState.Open)
                return false;
            connection.Open();
            return true;
        }

        // Runs one row's statement; returns the rowid of an inserted row.
        private long Apply(SqliteConnection sqlite, SqliteTransaction tx, DataRow row, string table, List<DataColumn> columns)
        {
            using (SqliteCommand cmd = sqlite.CreateCommand())
            {
                cmd.Transaction = tx;
                StringBuilder sql = new StringBuilder();
                string quotedTable = Builder.Quote(table);
                if (row.RowState == DataRowState.Added)
                {
                    StringBuilder names = new StringBuilder();
                    StringBuilder marks = new StringBuilder();
                    foreach (DataColumn c in columns)
                    {
                        if (names.Length > 0)
                        {
                            names.Append(", ");
                            marks.Append(", ");
                        }
                        names.Append(Builder.Quote(c.ColumnName));
                        marks.Append(AddParameter(cmd, row[c, DataRowVersion.Current]));
                    }
                    if (columns.Count == 0)
                        sql.Append("INSERT INTO ").Append(quotedTable).Append(" DEFAULT VALUES");
                    else
                        sql.Append("INSERT INTO ").Append(quotedTable).Append(" (").Append(names).Append(") VALUES (").Append(marks).Append(")");
                    cmd.CommandText = sql.ToString();
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "SELECT last_insert_rowid()";
                    cmd.Parameters.Clear();
                    return Convert.ToInt64(cmd.ExecuteScalar());
                }

                if (row.RowState == DataRowState.Modified)
                {
                    sql.Append("UPDATE ").Append(quotedTable).Append(" SET ");
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (i > 0)
                            sql.Append(", ");
                        sql.Append(Builder.Quote(columns[i].ColumnName)).Append(" = ")
                           .Append(AddParameter(cmd, row[columns[i], DataRowVersion.Current]));
                    }
                }
                else
                {
                    sql.Append("DELETE FROM ").Append(quotedTable);
                }

                string what = row.RowState == DataRowState.Deleted ? "DeleteCommand" : "UpdateCommand";
                RowKey key;
                if (!keys.TryGetValue(row, out key) || !string.Equals(key.Table, table, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("Dynamic SQL generation for the " + what + " is not supported against a SelectCommand that does not return any key column information.");
                // A row is found again only by the rowid kept from Fill or from a previous insert,
                // not by comparing the row's original values as the real command builder's WHERE
                // clause does. So a row changed in the file since Fill is still overwritten; only
                // a row whose rowid no longer exists gives the concurrency error below.
                sql.Append(" WHERE rowid = ").Append(AddParameter(cmd, key.RowId));
                cmd.CommandText = sql.ToString();
                if (cmd.ExecuteNonQuery() == 0)
                {
                    throw new DBConcurrencyException("Concurrency violation: the " + what + " affected 0 of the expected 1 records.", null, new DataRow[] { row });
                }
                return 0;
            }
        }

        private static string AddParameter(SqliteCommand cmd, object value)
        {
            string name = "@p" + cmd.Parameters.Count;
            cmd.Parameters.Add(new SqliteParameter(name, OleDbCommand.ToSqliteValue(value)));
            return name;
        }
    }

    public sealed class OleDbCommandBuilder : Component
    {
        private OleDbDataAdapter adapter;
        private string quotePrefix = "";
        private string quoteSuffix = "";

        public OleDbCommandBuilder()
        {
        }

        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            DataAdapter = adapter;
        }

        /// <summary>
        /// The adapter whose Update uses this builder; attaching replaces any earlier builder.
        /// </summary>
        public OleDbDataAdapter DataAdapter
        {
            get { return adapter; }
            set
            {
                if (adapter != null && adapter.Builder == this)
                    adapter.Builder = null;
                adapter = value;
                if (adapter != null)
                    adapter.Builder = this;
            }
        }

        public string QuotePrefix
        {
            get { return quotePrefix; }
            set { quotePrefix = value ?? ""; }
        }

        public string QuoteSuffix
        {
            get { return quoteSuffix; }
            set { quoteSuffix = value ?? ""; }
        }

        // SQLite needs names such as [Capacity ml] quoted, so brackets are used when no quotes
        // are set.
        internal string Quote(string name)
        {
            string prefix = quotePrefix.Length > 0 ? quotePrefix : "[";
            string suffix = quoteSuffix.Length > 0 ? quoteSuffix : "]";
            return prefix + name + suffix;
        }
    }
}

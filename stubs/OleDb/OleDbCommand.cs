// Stand-in for System.Data.OleDb (the Jet/ACE engine) that hands the work to SQLite.
// The Access SQL is rewritten by AccessSql; parameters are positional, as in OleDb: each "?"
// takes the next value of Parameters.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand
    {
        private string commandText = "";
        private OleDbConnection connection;
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            this.connection = connection;
        }

        public string CommandText
        {
            get { return commandText; }
            set { commandText = value ?? ""; }
        }

        public OleDbConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        public OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        public OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        /// <summary>
        /// With CommandBehavior.CloseConnection, closing the reader closes the connection.
        /// </summary>
        public OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            SqliteCommand c = CreateSqliteCommand(AccessSql.Translate(commandText), "ExecuteReader");
            try
            {
                return new OleDbDataReader(c.ExecuteReader(), c, connection, behavior, 0);
            }
            catch
            {
                c.Dispose();
                throw;
            }
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand c = CreateSqliteCommand(AccessSql.Translate(commandText), "ExecuteNonQuery"))
            {
                return c.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Null when there is no row, DBNull.Value when the first column is NULL.
        /// </summary>
        public object ExecuteScalar()
        {
            using (OleDbDataReader r = ExecuteReader())
            {
                if (r.FieldCount == 0 || !r.Read())
                    return null;
                return r.GetValue(0);
            }
        }

        /// <summary>
        /// For the data adapter: a plain one-table SELECT is run with the row's rowid as a hidden
        /// first column, so that the adapter can later update or delete exactly that row.
        /// </summary>
        internal OleDbDataReader ExecuteReaderForFill(out string sourceTable)
        {
            AccessSql.Result sql = AccessSql.Translate(commandText);
            int listStart;
            sourceTable = AccessSql.SourceTable(sql.Sql, out listStart);
            int hidden = 0;
            if (listStart >= 0)
            {
                sql.Sql = sql.Sql.Substring(0, listStart) + " rowid AS [__oledb_rowid]," + sql.Sql.Substring(listStart);
                hidden = 1;
            }
            SqliteCommand c = CreateSqliteCommand(sql, "Fill");
            try
            {
                return new OleDbDataReader(c.ExecuteReader(), c, connection, CommandBehavior.Default, hidden);
            }
            catch
            {
                c.Dispose();
                throw;
            }
        }

        private SqliteCommand CreateSqliteCommand(AccessSql.Result sql, string method)
        {
            if (connection == null)
                throw new InvalidOperationException(method + ": Connection property has not been initialized.");
            if (connection.State != ConnectionState.Open)
                throw new InvalidOperationException(method + " requires an open and available Connection. The connection's current state is closed.");
            if (sql.ParameterCount > parameters.Count)
                throw new InvalidOperationException("No value given for one or more required parameters.");
            SqliteCommand c = connection.Inner.CreateCommand();
            c.CommandText = sql.Sql;
            for (int i = 0; i < sql.ParameterCount; i++)
                c.Parameters.Add(new SqliteParameter("@p" + i, ToSqliteValue(parameters[i].Value)));
            return c;
        }

        /// <summary>
        /// The value as SQLite stores it: booleans as 1 or 0, numbers as long or double, dates as
        /// "yyyy-MM-dd HH:mm:ss" text.
        /// </summary>
        internal static object ToSqliteValue(object value)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            if (value is string || value is byte[] || value is long || value is double)
                return value;
            if (value is bool)
                return (bool)value ? 1L : 0L;
            if (value is float)
                return double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (value is decimal)
                return (double)(decimal)value;
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is Enum || value is int || value is short || value is byte || value is sbyte
                || value is ushort || value is uint || value is ulong)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is char[])
                return new string((char[])value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

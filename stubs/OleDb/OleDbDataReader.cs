// Stand-in for System.Data.OleDb (the Jet/ACE engine) that hands the work to SQLite.
// Values are read in SQLite's storage form (long, double, text, blob) and then shaped by the
// column's declared type: int -> Int32, bit/boolean -> Boolean, double/real -> Double,
// text -> String. Typed getters throw InvalidCastException on NULL and on text that is not a
// number, and convert any stored number to the type asked for.
using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : DbDataReader
    {
        private enum ColumnKind { None, Boolean, Int32, Double, String }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private readonly SqliteDataReader inner;
        private readonly SqliteCommand command;
        private readonly OleDbConnection connection;
        private readonly CommandBehavior behavior;
        private readonly int hidden;
        private ColumnKind[] kinds;
        private object[] values;
        private bool[] loaded;
        private bool onRow;
        private bool closed;

        internal OleDbDataReader(SqliteDataReader inner, SqliteCommand command, OleDbConnection connection,
                                 CommandBehavior behavior, int hidden)
        {
            this.inner = inner;
            this.command = command;
            this.connection = connection;
            this.behavior = behavior;
            this.hidden = hidden;
            LoadColumns();
            connection.ReaderOpened(this);
        }

        private void LoadColumns()
        {
            int n = Math.Max(0, inner.FieldCount - hidden);
            kinds = new ColumnKind[n];
            for (int i = 0; i < n; i++)
                kinds[i] = KindOf(inner.GetDataTypeName(i + hidden));
            values = new object[n];
            loaded = new bool[n];
            onRow = false;
        }

        // The declared types of the schema scripts (int, double, bit, text) and of the code's own
        // CREATE TABLE and ALTER TABLE statements (INT, REAL, BOOLEAN, TEXT).
        private static ColumnKind KindOf(string declared)
        {
            string t = (declared ?? "").ToUpperInvariant();
            if (t == "BIT" || t == "BOOLEAN")
                return ColumnKind.Boolean;
            if (t == "TEXT")
                return ColumnKind.String;
            if (t == "INT")
                return ColumnKind.Int32;
            if (t == "REAL" || t == "DOUBLE")
                return ColumnKind.Double;
            return ColumnKind.None;
        }

        private void CheckOpen()
        {
            if (closed)
                throw new InvalidOperationException("Invalid attempt to use a closed data reader.");
        }

        private void CheckOrdinal(int ordinal)
        {
            CheckOpen();
            if (ordinal < 0 || ordinal >= kinds.Length)
                throw new IndexOutOfRangeException("Index " + ordinal + " is outside the " + kinds.Length + " columns.");
        }

        // The stored value: null, long, double, string or byte[].
        private object Raw(int ordinal)
        {
            CheckOrdinal(ordinal);
            if (!onRow)
                throw new InvalidOperationException("No data exists for the row/column.");
            if (!loaded[ordinal])
            {
                values[ordinal] = ReadStored(ordinal + hidden, kinds[ordinal]);
                loaded[ordinal] = true;
            }
            return values[ordinal];
        }

        // Mono.Data.Sqlite's typed getters only accept the matching storage class, so the one
        // that succeeds tells the storage class. The likely one for the column is tried first.
        private object ReadStored(int c, ColumnKind kind)
        {
            if (inner.IsDBNull(c))
                return null;
            if (kind == ColumnKind.String)
            {
                try { return inner.GetString(c); } catch (InvalidCastException) { }
            }
            if (kind != ColumnKind.Double)
            {
                try { return inner.GetInt64(c); } catch (InvalidCastException) { }
            }
            try { return inner.GetDouble(c); } catch (InvalidCastException) { }
            try { return inner.GetString(c); } catch (InvalidCastException) { }
            long length = inner.GetBytes(c, 0, null, 0, 0);
            byte[] bytes = new byte[length];
            inner.GetBytes(c, 0, bytes, 0, (int)length);
            return bytes;
        }

        private object NotNull(int ordinal)
        {
            object v = Raw(ordinal);
            if (v == null)
                throw new InvalidCastException("The value of column " + ordinal + " is NULL.");
            return v;
        }

        /// <summary>
        /// Unlike the real OleDbDataReader, whose typed getters throw InvalidCastException when the
        /// column's type is not the one asked for, this converts. Example: a REAL column holding
        /// 3.0, or text " 3 ", gives 3 from GetInt32, while 3.5 throws InvalidCastException. Range
        /// is checked by the checked casts in the callers, so GetByte on 300 throws
        /// OverflowException rather than an InvalidCastException.
        /// </summary>
        private long ToInt64(int ordinal)
        {
            object v = NotNull(ordinal);
            if (v is long)
                return (long)v;
            if (v is double)
            {
                double d = (double)v;
                if (d == Math.Floor(d) && d >= long.MinValue && d <= long.MaxValue)
                    return (long)d;
                throw new InvalidCastException("The value " + d.ToString(Inv) + " is not an integer.");
            }
            long l;
            string s = v as string;
            if (s != null && long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out l))
                return l;
            double parsed;
            if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, Inv, out parsed)
                && parsed == Math.Floor(parsed) && parsed >= long.MinValue && parsed <= long.MaxValue)
                return (long)parsed;
            throw new InvalidCastException("The value of column " + ordinal + " is not an integer.");
        }

        private double ToDouble(int ordinal)
        {
            object v = NotNull(ordinal);
            if (v is double)
                return (double)v;
            if (v is long)
                return (long)v;
            double d;
            string s = v as string;
            if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, Inv, out d))
                return d;
            throw new InvalidCastException("The value of column " + ordinal + " is not a number.");
        }

        public override bool Read()
        {
            CheckOpen();
            for (int i = 0; i < loaded.Length; i++)
                loaded[i] = false;
            onRow = inner.Read();
            return onRow;
        }

        public override bool NextResult()
        {
            CheckOpen();
            bool more = inner.NextResult();
            LoadColumns();
            return more;
        }

        public override void Close()
        {
            if (closed)
                return;
            Release();
            if ((behavior & CommandBehavior.CloseConnection) != 0)
                connection.Close();
        }

        // Frees the SQLite statement so that the connection can really close the file.
        internal void Release()
        {
            if (closed)
                return;
            closed = true;
            try
            {
                inner.Close();
            }
            finally
            {
                command.Dispose();
                connection.ReaderClosed(this);
            }
        }

        internal long RowId
        {
            get { return inner.GetInt64(0); }
        }

        internal bool HasRowId
        {
            get { return hidden > 0; }
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get
            {
                CheckOpen();
                return kinds.Length;
            }
        }

        public override int VisibleFieldCount
        {
            get { return FieldCount; }
        }

        public override bool HasRows
        {
            get
            {
                CheckOpen();
                return inner.HasRows;
            }
        }

        public override bool IsClosed
        {
            get { return closed; }
        }

        public override int RecordsAffected
        {
            get { return closed ? -1 : inner.RecordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public override string GetName(int ordinal)
        {
            CheckOrdinal(ordinal);
            return inner.GetName(ordinal + hidden);
        }

        public override int GetOrdinal(string name)
        {
            CheckOpen();
            for (int i = 0; i < kinds.Length; i++)
            {
                if (GetName(i) == name)
                    return i;
            }
            for (int i = 0; i < kinds.Length; i++)
            {
                if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            throw new IndexOutOfRangeException(name);
        }

        public override string GetDataTypeName(int ordinal)
        {
            CheckOrdinal(ordinal);
            return inner.GetDataTypeName(ordinal + hidden);
        }

        /// <summary>
        /// The type GetValue returns for the column; for a column with no declared type (an
        /// expression) it is the type of the current row's value, or Object before Read.
        /// </summary>
        public override Type GetFieldType(int ordinal)
        {
            CheckOrdinal(ordinal);
            Type t = DeclaredType(ordinal);
            if (t != null)
                return t;
            object v = onRow ? GetValue(ordinal) : DBNull.Value;
            return v is DBNull ? typeof(object) : v.GetType();
        }

        // Null when the column has no declared type.
        internal Type DeclaredType(int ordinal)
        {
            switch (kinds[ordinal])
            {
                case ColumnKind.Boolean: return typeof(bool);
                case ColumnKind.Int32: return typeof(int);
                case ColumnKind.Double: return typeof(double);
                case ColumnKind.String: return typeof(string);
            }
            return null;
        }

        public override object GetValue(int ordinal)
        {
            object v = Raw(ordinal);
            if (v == null)
                return DBNull.Value;
            switch (kinds[ordinal])
            {
                case ColumnKind.Boolean:
                    if (v is long)
                        return (long)v != 0;
                    if (v is double)
                        return (double)v != 0;
                    bool b;
                    if (v is string && bool.TryParse(((string)v).Trim(), out b))
                        return b;
                    return v;
                case ColumnKind.Double:
                    if (v is long)
                        return (double)(long)v;
                    return v;
                case ColumnKind.String:
                    if (v is long)
                        return ((long)v).ToString(Inv);
                    if (v is double)
                        return ((double)v).ToString("R", Inv);
                    return v;
            }
            // Int32 columns and expressions: integers as Int32 where they fit.
            if (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue)
                return (int)(long)v;
            if (kinds[ordinal] == ColumnKind.Int32 && v is double)
            {
                double d = (double)v;
                if (d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue)
                    return (int)d;
            }
            return v;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public override bool IsDBNull(int ordinal)
        {
            return Raw(ordinal) == null;
        }

        public override bool GetBoolean(int ordinal)
        {
            object v = NotNull(ordinal);
            bool b;
            if (v is string && bool.TryParse(((string)v).Trim(), out b))
                return b;
            return ToDouble(ordinal) != 0;
        }

        public override byte GetByte(int ordinal)
        {
            return checked((byte)ToInt64(ordinal));
        }

        public override short GetInt16(int ordinal)
        {
            return checked((short)ToInt64(ordinal));
        }

        public override int GetInt32(int ordinal)
        {
            return checked((int)ToInt64(ordinal));
        }

        public override long GetInt64(int ordinal)
        {
            return ToInt64(ordinal);
        }

        public override double GetDouble(int ordinal)
        {
            return ToDouble(ordinal);
        }

        public override float GetFloat(int ordinal)
        {
            return (float)ToDouble(ordinal);
        }

        public override decimal GetDecimal(int ordinal)
        {
            object v = NotNull(ordinal);
            if (v is long)
                return (long)v;
            return Convert.ToDecimal(ToDouble(ordinal));
        }

        /// <summary>
        /// Numbers are turned into text here, where the real reader throws InvalidCastException for
        /// a non-text column. A double is formatted with "R" in the invariant culture, so 0.1 gives
        /// "0.1" whatever the current culture, and a long such as 42 gives "42".
        /// </summary>
        public override string GetString(int ordinal)
        {
            object v = NotNull(ordinal);
            if (v is byte[])
                throw new InvalidCastException("The value of column " + ordinal + " is binary.");
            if (v is double)
                return ((double)v).ToString("R", Inv);
            return Convert.ToString(v, Inv);
        }

        public override char GetChar(int ordinal)
        {
            return GetString(ordinal)[0];
        }

        public override DateTime GetDateTime(int ordinal)
        {
            object v = NotNull(ordinal);
            if (v is string)
                return DateTime.Parse((string)v, Inv);
            if (v is double)
                return DateTime.FromOADate((double)v);
            throw new InvalidCastException("The value of column " + ordinal + " is not a date.");
        }

        public TimeSpan GetTimeSpan(int ordinal)
        {
            object v = NotNull(ordinal);
            if (v is string)
                return TimeSpan.Parse((string)v, Inv);
            throw new InvalidCastException("The value of column " + ordinal + " is not a time.");
        }

        public override Guid GetGuid(int ordinal)
        {
            object v = NotNull(ordinal);
            if (v is string)
                return new Guid((string)v);
            if (v is byte[] && ((byte[])v).Length == 16)
                return new Guid((byte[])v);
            throw new InvalidCastException("The value of column " + ordinal + " is not a Guid.");
        }

        public override long GetBytes(int ordinal, long dataIndex, byte[] buffer, int bufferIndex, int length)
        {
            object v = NotNull(ordinal);
            byte[] data = v as byte[];
            if (data == null)
                data = System.Text.Encoding.UTF8.GetBytes(GetString(ordinal));
            if (buffer == null)
                return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataIndex));
            Array.Copy(data, dataIndex, buffer, bufferIndex, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataIndex, char[] buffer, int bufferIndex, int length)
        {
            string s = GetString(ordinal);
            if (buffer == null)
                return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - dataIndex));
            s.CopyTo((int)dataIndex, buffer, bufferIndex, n);
            return n;
        }

        public new OleDbDataReader GetData(int ordinal)
        {
            throw new NotSupportedException("Chapter columns are not supported.");
        }

        public override DataTable GetSchemaTable()
        {
            CheckOpen();
            DataTable schema = inner.GetSchemaTable();
            for (int i = 0; i < hidden && schema.Rows.Count > 0; i++)
                schema.Rows.RemoveAt(0);
            return schema;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }
    }
}

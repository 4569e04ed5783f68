// Stand-in for System.Data.OleDb (the Jet/ACE engine) that hands the work to SQLite.
// Parameters are bound by position; their names are not used to match placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Empty, SmallInt, Integer, Single, Double, Currency, Date, BSTR, Boolean, Variant, Decimal,
        TinyInt, UnsignedTinyInt, UnsignedSmallInt, UnsignedInt, BigInt, UnsignedBigInt, Guid,
        Binary, Char, WChar, Numeric, DBDate, DBTime, DBTimeStamp, VarChar, LongVarChar,
        VarWChar, LongVarWChar, VarBinary, LongVarBinary
    }

    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("3f1c2a5e-8d0b-4f6e-9a47-0b5d6c1e2a01");
    }

    public sealed class OleDbParameter : DbParameter
    {
        private string name = "";
        private object value;
        private DbType dbType = DbType.String;
        private OleDbType oleDbType = OleDbType.VarWChar;
        private ParameterDirection direction = ParameterDirection.Input;
        private bool isNullable;
        private int size;
        private string sourceColumn = "";
        private bool sourceColumnNullMapping;
        private DataRowVersion sourceVersion = DataRowVersion.Current;

        public OleDbParameter()
        {
        }

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            this.value = value;
        }

        public OleDbParameter(string name, OleDbType type)
        {
            ParameterName = name;
            oleDbType = type;
        }

        public OleDbParameter(string name, OleDbType type, int size)
        {
            ParameterName = name;
            oleDbType = type;
            this.size = size;
        }

        public override DbType DbType
        {
            get { return dbType; }
            set { dbType = value; }
        }

        public OleDbType OleDbType
        {
            get { return oleDbType; }
            set { oleDbType = value; }
        }

        public override ParameterDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public override bool IsNullable
        {
            get { return isNullable; }
            set { isNullable = value; }
        }

        public override string ParameterName
        {
            get { return name; }
            set { name = value ?? ""; }
        }

        public override int Size
        {
            get { return size; }
            set { size = value; }
        }

        public override string SourceColumn
        {
            get { return sourceColumn; }
            set { sourceColumn = value ?? ""; }
        }

        public override bool SourceColumnNullMapping
        {
            get { return sourceColumnNullMapping; }
            set { sourceColumnNullMapping = value; }
        }

        public override DataRowVersion SourceVersion
        {
            get { return sourceVersion; }
            set { sourceVersion = value; }
        }

        public override object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public override void ResetDbType()
        {
            dbType = DbType.String;
            oleDbType = OleDbType.VarWChar;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        private readonly List<OleDbParameter> items = new List<OleDbParameter>();
        private readonly object syncRoot = new object();

        public new OleDbParameter this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public new OleDbParameter this[string name]
        {
            get { return items[CheckedIndexOf(name)]; }
            set { items[CheckedIndexOf(name)] = value; }
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            items.Add(value);
            return value;
        }

        public OleDbParameter Add(string name, OleDbType type)
        {
            return Add(new OleDbParameter(name, type));
        }

        public OleDbParameter Add(string name, OleDbType type, int size)
        {
            return Add(new OleDbParameter(name, type, size));
        }

        public OleDbParameter AddWithValue(string name, object value)
        {
            return Add(new OleDbParameter(name, value));
        }

        public override int Add(object value)
        {
            Add((OleDbParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object v in values)
                Add(v);
        }

        public override void Clear()
        {
            items.Clear();
        }

        public override bool Contains(object value)
        {
            return items.Contains(value as OleDbParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return items.IndexOf(value as OleDbParameter);
        }

        public override int IndexOf(string parameterName)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (string.Equals(items[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        private int CheckedIndexOf(string name)
        {
            int i = IndexOf(name);
            if (i < 0)
                throw new IndexOutOfRangeException("No parameter named '" + name + "'.");
            return i;
        }

        public override void Insert(int index, object value)
        {
            items.Insert(index, (OleDbParameter)value);
        }

        public override bool IsFixedSize
        {
            get { return false; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool IsSynchronized
        {
            get { return false; }
        }

        public override void Remove(object value)
        {
            items.Remove((OleDbParameter)value);
        }

        public override void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            items.RemoveAt(CheckedIndexOf(parameterName));
        }

        public override object SyncRoot
        {
            get { return syncRoot; }
        }

        protected override DbParameter GetParameter(int index)
        {
            return items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return items[CheckedIndexOf(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            items[index] = (OleDbParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            items[CheckedIndexOf(parameterName)] = (OleDbParameter)value;
        }
    }
}

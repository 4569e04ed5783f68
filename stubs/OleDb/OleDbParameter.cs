// Stand-in for System.Data.OleDb (the Jet/ACE engine) that hands the work to SQLite.
// Parameters are bound by position; their names are not used to match placeholders.
using System;
using System.Collections.Generic;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("3f1c2a5e-8d0b-4f6e-9a47-0b5d6c1e2a01");
    }

    public sealed class OleDbParameter
    {
        public object Value;
    }

    public sealed class OleDbParameterCollection
    {
        private readonly List<OleDbParameter> items = new List<OleDbParameter>();

        public OleDbParameter this[int index]
        {
            get { return items[index]; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public OleDbParameter AddWithValue(string name, object value)
        {
            OleDbParameter p = new OleDbParameter();
            p.Value = value;
            items.Add(p);
            return p;
        }

        public void Clear()
        {
            items.Clear();
        }
    }
}

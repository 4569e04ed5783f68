/*
 * Wraps an OleDbDataReader as a DbDataReader, passing most members straight through to the wrapped
 * reader. String values read through the indexers or GetString come back trimmed. Numeric getters
 * first try the typed read, then parse the value's text after turning commas into dots, and
 * finally return a default. The parameterless overrides use zero as that default, and overloads
 * let callers pick another. The shared format info is built by the static constructor before any
 * parse runs. No constructor assigns myOleDB, so the creator must set it before using any member.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Text;
using System.Data.Common;
using System.Data;

namespace Formula
{
    public class WithNullDataReader : DbDataReader
    {
        /// <summary>
        /// Wrapped reader that every member dereferences; it is a public field assigned by the
        /// creator, and a null value makes every member throw.
        /// </summary>
        public OleDbDataReader myOleDB;
        /// <summary>
        /// One format info shared by all instances, used only by the parse fallbacks so the dot is
        /// read as the decimal separator whatever the thread culture is.
        /// </summary>
        public static NumberFormatInfo _nfi;
        public override int Depth
        {
            get
            {
                return this.myOleDB.Depth;
            }
        }
        public override int FieldCount
        {
            get
            {
                return this.myOleDB.FieldCount;
            }
        }
        public override bool HasRows
        {
            get
            {
                return this.myOleDB.HasRows;
            }
        }
        public override bool IsClosed
        {
            get
            {
                return this.myOleDB.IsClosed;
            }
        }
        public override int RecordsAffected
        {
            get
            {
                return this.myOleDB.RecordsAffected;
            }
        }
        public override int VisibleFieldCount
        {
            get
            {
                return this.myOleDB.VisibleFieldCount;
            }
        }
        public override object this[int index]
        {
            get
            {
                // Only strings are trimmed; every other value, including DBNull, is returned as
                // the wrapped reader gave it.
                object result = this.myOleDB[index];
                if (result is string)
                {
                    result = ((string)result).Trim();
                }
                return result;
            }
        }
        public override object this[string name]
        {
            get
            {
                object result = this.myOleDB[name];
                if (result is string)
                {
                    result = ((string)result).Trim();
                }
                return result;
            }
        }
        /// <summary>
        /// Any exception from closing the wrapped reader is swallowed, so Close never throws.
        /// </summary>
        public override void Close()
        {
            try
            {
                this.myOleDB.Close();
            }
            catch
            {
            }
        }
        public override bool GetBoolean(int ordinal)
        {
            return this.myOleDB.GetBoolean(ordinal);
        }
        public override byte GetByte(int ordinal)
        {
            return this.myOleDB.GetByte(ordinal);
        }
        public override long GetBytes(int ordinal, long dataIndex, byte[] buffer, int bufferIndex, int length)
        {
            return this.myOleDB.GetBytes(ordinal, dataIndex, buffer, bufferIndex, length);
        }
        public override char GetChar(int ordinal)
        {
            // Reads the whole field as a string and takes its first character, so an empty value
            // throws IndexOutOfRangeException.
            return this.myOleDB.GetString(ordinal)[0];
        }
        public override long GetChars(int ordinal, long dataIndex, char[] buffer, int bufferIndex, int length)
        {
            return this.myOleDB.GetChars(ordinal, dataIndex, buffer, bufferIndex, length);
        }
        /// <summary>
        /// Returns the wrapped reader's nested reader unwrapped, so values read from it are neither
        /// trimmed nor given the parse fallback.
        /// </summary>
        public OleDbDataReader GetData(int ordinal)
        {
            return this.myOleDB.GetData(ordinal);
        }
        public override string GetDataTypeName(int index)
        {
            return this.myOleDB.GetDataTypeName(index);
        }
        public override DateTime GetDateTime(int ordinal)
        {
            return this.myOleDB.GetDateTime(ordinal);
        }
        public override decimal GetDecimal(int ordinal)
        {
            return this.GetDecimal(ordinal, 0m);
        }
        /// <summary>
        /// If the typed read fails, the text "12,5" becomes "12.5" and parses to 12.5; text that
        /// still fails to parse, such as a null column, yields DefValue, so callers cannot tell a
        /// stored default from a failed read.
        /// </summary>
        public decimal GetDecimal(int ordinal, decimal DefValue)
        {
            decimal result = DefValue;
            try
            {
                result = this.myOleDB.GetDecimal(ordinal);
            }
            catch (Exception)
            {
                try
                {
                    // Replacing commas means comma-grouped text such as "1,234.5" becomes
                    // "1.234.5", which fails to parse and falls back to DefValue.
                    result = decimal.Parse(this.myOleDB[ordinal].ToString().Replace(",", "."), _nfi);
                }
                catch
                {
                    result = DefValue;
                }
            }
            return result;
        }
        public override double GetDouble(int ordinal)
        {
            return this.GetDouble(ordinal, 0.0);
        }
        /// <summary>
        /// Same three-step fallback as GetDecimal: typed read, then a parse of the comma-to-dot
        /// text, then DefValue.
        /// </summary>
        public double GetDouble(int ordinal, double DefValue)
        {
            double result = DefValue;
            try
            {
                result = this.myOleDB.GetDouble(ordinal);
            }
            catch (Exception)
            {
                try
                {
                    result = double.Parse(this.myOleDB[ordinal].ToString().Replace(",", "."), _nfi);
                }
                catch
                {
                    result = DefValue;
                }
            }
            return result;
        }
        public override System.Collections.IEnumerator GetEnumerator()
        {
            return this.myOleDB.GetEnumerator();
        }
        public override Type GetFieldType(int index)
        {
            return this.myOleDB.GetFieldType(index);
        }
        public override float GetFloat(int ordinal)
        {
            return this.GetFloat(ordinal, 0f);
        }
        /// <summary>
        /// Same typed read, comma-to-dot parse and DefValue fallback as GetDouble, at float
        /// precision.
        /// </summary>
        public float GetFloat(int ordinal, float DefValue)
        {
            float result = DefValue;
            try
            {
                result = this.myOleDB.GetFloat(ordinal);
            }
            catch (Exception)
            {
                try
                {
                    result = float.Parse(this.myOleDB[ordinal].ToString().Replace(",", "."), _nfi);
                }
                catch
                {
                    result = DefValue;
                }
            }
            return result;
        }
        public override Guid GetGuid(int ordinal)
        {
            return this.myOleDB.GetGuid(ordinal);
        }
        public override short GetInt16(int ordinal)
        {
            return this.GetInt16(ordinal, 0);
        }
        /// <summary>
        /// Text such as "3,0" becomes "3.0", which short.Parse rejects as a non-integer, so
        /// DefValue is returned; values beyond the short range, such as "40000", also overflow to
        /// DefValue.
        /// </summary>
        public short GetInt16(int ordinal, short DefValue)
        {
            short result = DefValue;
            try
            {
                result = this.myOleDB.GetInt16(ordinal);
            }
            catch (Exception)
            {
                try
                {
                    result = short.Parse(this.myOleDB[ordinal].ToString().Replace(",", "."), _nfi);
                }
                catch
                {
                    result = DefValue;
                }
            }
            return result;
        }
        public override int GetInt32(int ordinal)
        {
            return this.GetInt32(ordinal, 0);
        }
        /// <summary>
        /// Unlike the sibling getters, each branch returns directly instead of going through a
        /// local, but the order is the same: typed read, then parse of the comma-to-dot text, then
        /// DefValue.
        /// </summary>
        public int GetInt32(int ordinal, int DefValue)
        {
            try
            {
                return this.myOleDB.GetInt32(ordinal);
            }
            catch (Exception)
            {
                try
                {
                    return int.Parse(this.myOleDB[ordinal].ToString().Replace(",", "."), _nfi);
                }
                catch
                {
                    return DefValue;
                }
            }
        }
        public override long GetInt64(int ordinal)
        {
            return this.GetInt64(ordinal, 0L);
        }
        /// <summary>
        /// Same typed read, parse and DefValue fallback as GetInt32, over the long range.
        /// </summary>
        public long GetInt64(int ordinal, long DefValue)
        {
            long result = DefValue;
            try
            {
                result = this.myOleDB.GetInt64(ordinal);
            }
            catch (Exception)
            {
                try
                {
                    result = long.Parse(this.myOleDB[ordinal].ToString().Replace(",", "."), _nfi);
                }
                catch
                {
                    result = DefValue;
                }
            }
            return result;
        }
        public override string GetName(int index)
        {
            return this.myOleDB.GetName(index);
        }
        public override int GetOrdinal(string name)
        {
            return this.myOleDB.GetOrdinal(name);
        }
        public override DataTable GetSchemaTable()
        {
            return this.myOleDB.GetSchemaTable();
        }
        /// <summary>
        /// Trims like the indexers but has no parse or default fallback, so any exception from the
        /// wrapped call reaches the caller.
        /// </summary>
        public override string GetString(int ordinal)
        {
            return this.myOleDB.GetString(ordinal).Trim();
        }
        public TimeSpan GetTimeSpan(int ordinal)
        {
            return this.myOleDB.GetTimeSpan(ordinal);
        }
        /// <summary>
        /// Unlike the indexers, returns strings untrimmed.
        /// </summary>
        public override object GetValue(int ordinal)
        {
            return this.myOleDB.GetValue(ordinal);
        }
        public override int GetValues(object[] values)
        {
            return this.myOleDB.GetValues(values);
        }
        public override bool IsDBNull(int ordinal)
        {
            return this.myOleDB.IsDBNull(ordinal);
        }
        public override bool NextResult()
        {
            return this.myOleDB.NextResult();
        }
        public override bool Read()
        {
            return this.myOleDB.Read();
        }
        /// <summary>
        /// Runs once, before any static field is touched or any instance is created, so _nfi is set
        /// before any parse fallback can use it.
        /// </summary>
        static WithNullDataReader()
        {
            WithNullDataReader._nfi = new NumberFormatInfo();
            WithNullDataReader._nfi.NumberDecimalSeparator = ".";
        }
    }
}

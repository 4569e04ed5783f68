/*
 * Keeps a bindable list of Can records read from the Cans table of an .mdb database through the
 * shared global data access object, and offers lookups by ID, code, description and capacity.
 * Loading clears the list, turns off change events, builds a Can from each row, links it to this
 * list, then turns events back on and raises one reset. The database path is the explicit value
 * or, when that is blank, the parent structure's folder plus Main.mdb. Adding through binding
 * gives the new item the next ID above the current maximum, and removing an item calls its delete
 * first.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;
using System.Data.Common;
namespace Formula
{
    public class CansCollection : BindingList<Can>
    {
        #region fields
        string _path;
        /// <summary>
        /// Starts true and changes only in the ListChanged handler, so it can be stale while
        /// RaiseListChangedEvents is false.
        /// </summary>
        Boolean _isEmpty;
        DbStructure _parent = null;
        /// <summary>
        /// Shared by all instances; the static constructor sets its decimal separator to a dot, so
        /// a value formatted with it prints as 1.5 whatever the machine culture.
        /// </summary>
        public static System.Globalization.NumberFormatInfo _nfi = new System.Globalization.NumberFormatInfo();
        #endregion
        #region constructors
        static CansCollection()
        {
            _nfi.NumberDecimalSeparator = ".";
        }

        public CansCollection()
            : this(false)
        { }

        public CansCollection(Boolean pLoad)
        {
            this._isEmpty = true;
            // Subscribed before any load so the reset raised at the end of loadCans reaches the
            // handler and sets the flag.
            this.ListChanged += this.CansCollection_ListChanged;
            if (pLoad)
                this.loadCans();
        }
        #endregion
        #region accessors
        public string path
        {
            get
            {
                // With _path null or empty and a parent whose path is X, this returns X\Main.mdb;
                // with neither set it returns _path as is.
                if ((this._path == "" || this._path == null) && (_parent != null))
                    return _parent.path + "\\Main.mdb";
                else
                    return this._path;
            }
            set { this._path = value; }
        }
        public DbStructure parent
        {
            get { return this._parent; }
            set { this._parent = value; }
        }
        public Boolean isEmpty
        {
            get { return this._isEmpty; }
        }
        public Boolean isNotEmpty
        {
            get { return !this._isEmpty; }
        }
        #endregion
        #region events handlers
        private void CansCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Every event kind, including resets, recomputes the flag from Count rather than
            // tracking adds and removes.
            this._isEmpty = (this.Count == 0);
        }
        #endregion
        #region methods
        public void loadCans()
        {
            // DISTINCTROW is Access SQL; rows come back in ID order, while loadOrderCans orders
            // the same query by Capacity.
            String stSql = "SELECT DISTINCTROW Cans.* FROM Cans ORDER BY [ID];";
            this.loadCans(stSql);
        }

        public void loadOrderCans()
        {
            String stSql = "SELECT DISTINCTROW Cans.* FROM Cans ORDER BY [Capacity];";
            this.loadCans(stSql);
        }

        /// <summary>
        /// Columns are read by ordinal, so the table's columns 0 to 23 must be in the order the Can
        /// constructor expects, with BarCode at 24. Clear runs before events are turned off, so it
        /// raises its own reset.
        /// </summary>
        public void loadCans(String stSql)
        {
            this.Clear();
            this.RaiseListChangedEvents = false;

            // This sets the path on the shared global object, so it also changes where later calls
            // from other code go.
            globalVariables.GdataAccess.setDbPath(this.path);

            Can tempCan;
            WithNullDataReader dr = globalVariables.GdataAccess.restituisciDataReader(stSql);
            while (dr.Read())
            {
                tempCan = new Can(dr.GetInt32(0), dr[1].ToString(), dr[2].ToString(),
                                dr[3].ToString(), dr.GetFloat(4), dr.GetFloat(5), dr.GetBoolean(6),
                                dr.GetFloat(7), dr.GetBoolean(8), dr.GetInt32(9), dr.GetInt32(10),
                                dr.GetFloat(11), dr.GetFloat(12), dr.GetBoolean(13), dr.GetBoolean(14),
                                dr.GetFloat(15), dr.GetBoolean(16), dr.GetBoolean(17), dr.GetFloat(18),
                                dr.GetFloat(19), dr.GetFloat(20), dr.GetFloat(21), dr.GetInt32(22), dr.GetInt32(23));

                // Reading column 24 fails when BarCode is missing, which happens on the first row.
                // The reader is closed, the column is added, the query is run again and read once,
                // so the new reader sits on that same first row and the loop's next Read moves on
                // to the second. Any exception here takes this path.
                try
                {
                    tempCan.barcode = dr[24].ToString();
                }
                catch
                {
                    dr.Close();

                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Cans] ADD COLUMN [BarCode] NVARCHAR(50)");

                    dr = globalVariables.GdataAccess.restituisciDataReader(stSql);
                    dr.Read();

                    tempCan.barcode = "";
                }

                // With events off, Add raises no ListChanged, so the empty flag is not updated per
                // row.
                this.Add(tempCan);
                tempCan.setParent(this);
                tempCan.EndEditIntern();
            }
            dr.Close();

            this.RaiseListChangedEvents = true;
            // No event was raised during the load, so one reset tells bound controls to reread the
            // list, and the handler sets the empty flag from the final Count.
            this.ResetBindings();
        }

        public void cancelAll()
        {
            // Walks backwards so indices below i stay valid if cancelling an edit removes that
            // item from the list.
            for (Int32 i = this.Count - 1; i >= 0; i--)
            {
                Can tempCan = this.Items[i];
                if (tempCan.isDirty)
                    tempCan.CancelEdit();
            }
        }

        public void saveAll()
        {
            // One shared connection is held open for the whole loop so that each save does not
            // open its own; it is closed even when a save throws.
            globalVariables.GdataAccess.setDbPath(this.path);
            globalVariables.GdataAccess.OpenStaticConnection();
            try
            {
                foreach (Can cur in this)
                {
                    cur.save();
                }
            }
            finally
            {
                globalVariables.GdataAccess.CloseStaticConnection();
            }
        }

        /// <summary>
        /// Returns the index of the first code match ignoring case, or -1. The ItemFromCode
        /// overloads use ==, which is case-sensitive.
        /// </summary>
        public Int32 search(String pCod)
        {
            Int32 rValue = -1;
            for (Int32 i = 0; i < this.Count; i++)
            {
                Can tempCan = this.Items[i];
                if (tempCan.code.Equals(pCod,StringComparison.OrdinalIgnoreCase))
                {
                    rValue = i;
                    break;
                }
            }
            return rValue;
        }
        #endregion
        #region accessors methods

        /// <summary>
        /// Setting i to Count ends the loop at the first match. pPosition stays 0 when nothing
        /// matches, the same as a match at index 0, so callers must check the returned Can for
        /// null. Any exception is swallowed and gives null.
        /// </summary>
        public Can ItemFromID(Int64 pID, out Int32 pPosition)
        {
            Can temp = null;
            pPosition = 0;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == pID)
                    {
                        temp = this[i];
                        pPosition = i;
                        i = this.Count;
                    }
                }
            }
            catch
            {
                //nothing
            }
            return temp;
        }

        public Can ItemFromID(Int64 pID)
        {
            Can temp = null;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == pID)
                    {
                        temp = this[i];
                        i = this.Count;
                    }
                }
            }
            catch
            {
                //nothing
            }
            return temp;
        }

        /// <summary>
        /// Capacity is compared with exact float equality, so a capacity that was computed can miss
        /// a stored value that differs only by rounding.
        /// </summary>
        public Can ItemFromCapacityAndbyWeight(float pCapacity,bool byWeight)
        {
            Can temp = null;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].capacity == pCapacity && this[i].bfByWeight==byWeight )
                    {
                        temp = this[i];
                        i = this.Count;
                    }
                }
            }
            catch
            {
                //nothing
            }
            return temp;
        }


        /// <summary>
        /// Matching is ordinal and case-sensitive. Not found gives null with pPosition 0.
        /// </summary>
        public Can ItemFromDesc(String pDesc, out Int32 pPosition)
        {
            Can temp = null;
            pPosition = 0;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].description == pDesc)
                    {
                        temp = this[i];
                        pPosition = i;
                        i = this.Count;
                    }
                }
            }
            catch
            {
                //nothing
            }
            return temp;
        }


        public Can ItemFromCode(String pCode, out Int32 pPosition)
        {
            Can temp = null;
            pPosition = 0;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].code == pCode)
                    {
                        temp = this[i];
                        pPosition = i;
                        i = this.Count;
                    }
                }
            }
            catch
            {
                //nothing
            }
            return temp;
        }


        public Can ItemFromCode(String pCode)
        {
            Can temp = null;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].code == pCode)
                    {
                        temp = this[i];
                        break;
                    }
                }
            }
            catch
            {
                //nothing
            }
            return temp;
        }

        /// <summary>
        /// Returns -1 when no code matches, so -1 must never be a real ID.
        /// </summary>
        public Int64 CanIDFromCode(string pCode)
        {
            Int64 temp = -1;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].code == pCode)
                    {
                        temp = this[i].ID;
                        break;
                    }
                }
            }
            catch
            {
                //nothing
            }
            return temp;
        }



        /// <summary>
        /// Gaps are not reused. IDs 1, 2 and 7 give 8, and an empty list gives 1.
        /// </summary>
        public Int64 FirstFreeID()
        {
            Int64 lastFilledID = 0;
            for (Int32 i = 0; i < this.Count; i++)
            {
                if (this[i].ID > lastFilledID)
                    lastFilledID = this[i].ID;
            }
            return lastFilledID + 1;
        }
        #endregion
        #region overrides
        /// <summary>
        /// Reached through AddNew. The item is marked dirty and new so a later save treats it as an
        /// insert candidate, and Add raises ListChanged, which clears the empty flag.
        /// </summary>
        protected override object AddNewCore()
        {
            Can temp = new Can();
            temp.ID = this.FirstFreeID();
            temp.isDirty = true;
            temp.setNew(true);
            temp.setParent(this);
            this.Add(temp);
            return temp;
        }

        protected override void RemoveItem(Int32 index)
        {
            // delete runs before the base removal, so if it throws the item stays in the list.
            // Clear goes through ClearItems, not this method, so the Clear in loadCans deletes
            // nothing.
            this.Items[index].delete();
            base.RemoveItem(index);
        }
        #endregion
    }

}

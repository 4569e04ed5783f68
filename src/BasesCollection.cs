using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Formula;
using System.ComponentModel;

namespace Formula
{
	/// <summary>
	/// Summary description for Bases.
	/// </summary>
	public class BasesCollection: BindingList<Base>
	{
        private string _path = "";
        private bool _isEmpty = true;
        private DbStructure _parent;

        /// <summary>
        /// Shared invariant-style format with "." as decimal separator, so numbers written into SQL
        /// text or parsed from it do not depend on the current culture.
        /// </summary>
        public static System.Globalization.NumberFormatInfo _nfi = new System.Globalization.NumberFormatInfo();
        static BasesCollection()
        {
            _nfi.NumberDecimalSeparator = ".";
        }
		
        public string path
        {

            get
            {
                // An unset path falls back to the parent structure's folder plus "\Main.mdb". If
                // there is no parent either, the empty or null value is returned as is.
                if (_path == "" || _path == null)
                {
                    if (_parent != null)
                    {
                        return _parent.path +"\\Main.mdb";
                    }
                }
                
                return _path; 
            }
            set
            {
                _path = value;
            }
        
        }

        public DbStructure parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        public bool isEmpty
        {
            get
            {
                return _isEmpty;
            }
        
        }
        public bool isNotEmpty
        {
            get
            {
                return !_isEmpty;
            }

        }

        public BasesCollection() : this(false)
        {
        }

        public BasesCollection(bool pLoad)
        {
            _isEmpty = true;
            // Keeps isEmpty in step with Count. Events are switched off during bulk loads, so
            // loadBases calls the handler itself at the end.
            this.ListChanged += new ListChangedEventHandler(BasesCollection_ListChanged);

            if (pLoad)
            {
                loadBases();
            }
        
        }
		
        public void loadBases()
        {
            string strSQL = "SELECT DISTINCTROW Bases.* FROM Bases ORDER BY [ID];";
            loadBases(strSQL);
        }

        public void loadGeneralBases()
        {
            loadDedicatedBases(true, 0, 0, 0);
        }

        public void loadDedicatedBases(bool pGeneralBases, long pSF1)
        {
            loadDedicatedBases(pGeneralBases, pSF1, 0, 0);
        }

        public void loadDedicatedBases(bool pGeneralBases, long pSF1, long pSF2)
        {
            loadDedicatedBases(pGeneralBases, pSF1, pSF2, 0);
        }

        /// <summary>
        /// Carica tutti gli additivi avendo dei priorità per il polimero passato
        /// </summary>
        ///<pSF1: I caso - settings 1 del prodotto da caricare 
        ///<pSF2: II caso - settings 2 del prodotto da caricare 
        ///<pSF3: III caso - settings 3 del prodotto da caricare 
        ///<pGeneralBases: true - carica tutti gli additivi compresi quelli con priorità == 0 
        ///<pGeneralBases: false - carica solo gli additivi con priorità diverse da 0       
        /// 
        ///    I  caso   :   passo pGeneralBase = true, pSF1 = (specifico prodotto) , pSF2 = 0 quindi carico per ogni additivo tutti quelli (compresi le lingue) cha hanno SF2 = pSF1 (per ogni adittivo deve essere presente una copia dell'additivo con SF1 = 0) 
        ///               
        /// 
        ///    II caso   :   passo pGeneralBase = false,  pSF2 = (specifico prodotto) , pSF1 = 0 quindi carico per ogni additivo tutti quelli (compresi le lingue) cha hanno SF2 = pSF2 (per ogni adittivo deve essere presente una copia dell'additivo con SF2 = 0) 
        ///         
        ///    III caso  :   passo pGeneralBase = false,  pSF1 = (specifico prodotto - 1,a sinistra) , pSF2 = (specifico prodotto -2, piu' a dx) quindi carico per ogni additivo tutti quelli (compresi le lingue) cha hanno SF1 = pSF2 e SF2 = pSF1 (per ogni adittivo deve essere presente una copia dell'additivo con SF1 = 0 ed una SF2 = 0) 
        ///   
        ///   Nei III caso il caricamento è Seriale quindi è stata usata la variabile pGeneralBases al fine di non cacnerlla dopo mentre nei caso I e II è stato usata la forma Parallela quindi pGeneralBases alla fine viene azzerata    
        /// 
        /// </summary>
        public void loadDedicatedBases(bool pGeneralBases, long pSF1, long pSF2, long pSF3)
        {
            string strSQL = "";

            //get list of id that I have loaded
            string l_Exclude = "";
            string l_Criteria = "";
            int li_i, li_j, li_k;

            // The levels below append to the list without clearing it, so the list is cleared once
            // here.
            this.Clear();
                
            // Most specific level first: rows matching all three settings. The ID exclusion list
            // built afterwards lets the less specific levels skip rows already taken.
            if (pSF1 > 0 & pSF2 > 0 & pSF3 > 0)
            {
                l_Criteria = "WHERE SF3= " + pSF3 + " and SF2=" + pSF2 + " and SF1=" + pSF1;

                strSQL = "SELECT DISTINCTROW Bases.* FROM Bases " + l_Criteria +
                                    " ORDER BY [ID];";

                
                loadBases(strSQL, false);

                
                l_Exclude = "";
                for (li_i = 0; li_i < this.Count; li_i++)
                {
                    if (l_Exclude != "") l_Exclude += " and ";
                    l_Exclude += "ID <> " + this.Items[li_i].ID;
                }

                // With pGeneralBases set, pSF3 drops to 0 so the next block also runs and adds the
                // SF1+SF2 level. Without it, loading stops at this level.
                if (pGeneralBases)  pSF3 = 0;
            }

            if (pSF1 > 0 & pSF2 > 0 & pSF3 == 0)
            {
                // A null SF3 counts the same as 0, so rows written before SF3 existed still match
                // this level.
                l_Criteria = "WHERE SF2= " + pSF2 + " and SF1=" + pSF1 + " and (SF3=0 or SF3 Is NULL)";

                strSQL = "SELECT DISTINCTROW Bases.* FROM Bases " + l_Criteria +
                                    " ORDER BY [ID];";
                loadBases(strSQL, false);

                
                // The exclusion list is rebuilt from the whole list, so it covers rows from every
                // level loaded so far. For IDs 4 and 9 it reads "ID <> 4 and ID <> 9".
                l_Exclude = "";
                for (li_j = 0; li_j < this.Count; li_j++)
                {
                    if (l_Exclude != "") l_Exclude += " and ";
                        l_Exclude += "ID <> " + this.Items[li_j].ID;
                }

                if (pGeneralBases) pSF2 = 0;
            }

            if (pSF1 > 0 & pSF2 == 0)
            {
                // Moving down to the SF1-only level, the SF3 value no longer matters, so it is
                // reset. This also keeps the SF1+SF2 block from being entered again by mistake.
                pSF3 = 0;
                l_Criteria = "WHERE SF1= " + pSF1 + " and (SF2=0 or SF2 Is NULL)";
                // The appended text starts with "and" with no space before it. It relies on the
                // closing ")" of the criteria just before it.
                if (l_Exclude != "") l_Criteria = l_Criteria + "and (" + l_Exclude + ")";
                
                strSQL = "SELECT DISTINCTROW Bases.* FROM Bases " + l_Criteria +
                                    " ORDER BY [ID];";
                loadBases(strSQL, false);

                
                l_Exclude="";
                for (li_k=0;li_k<this.Count;li_k++)
                {
                    if (l_Exclude != "") l_Exclude += " and ";
                        l_Exclude += "ID <> " + this.Items[li_k].ID;
                }

                if (pGeneralBases ) pSF1 = 0;
            }


            // General level: rows with SF1 and SF2 both 0 or null. It runs when pSF1 was 0 from
            // the start, or when pGeneralBases has stepped every level down to 0.
            if (pSF1 == 0)
            {
                pSF2 = 0;
                pSF3 = 0;
                l_Criteria = "WHERE (SF1=0 or SF1 Is NULL) and (SF2=0 or SF2 Is NULL)";
                if (l_Exclude != "") l_Criteria = l_Criteria + "and (" + l_Exclude + ")";

                strSQL = "SELECT DISTINCTROW Bases.* FROM Bases " + l_Criteria +
                                    " ORDER BY [ID];";
                loadBases(strSQL, false);

                
            }

        
        
        }

        public void loadBases(string stSql)
        {
            loadBases(stSql, true);
        }

        public void loadBases(string stSql, bool pClear)
        {
            if (pClear)
                this.Clear();

            // Per-row ListChanged events are turned off during the bulk read and switched back on
            // after the loop.
            this.RaiseListChangedEvents = false;

            Base baseptr;

            globalVariables.GdataAccess.setDbPath(path);
	
            WithNullDataReader dr = globalVariables.GdataAccess.restituisciDataReader(stSql);

            // Column 19 is named SF4 only in the newer table layout, which has one more numeric
            // column. In that layout barcode, formula and by-weight sit one index later.
            string fieldName = dr.GetName(19);
            bool bIsSF4 = fieldName.Equals("SF4", StringComparison.OrdinalIgnoreCase);


            while (dr.Read())
            {
                if (bIsSF4)
                {
                    // The second arguments of GetFloat and GetInt32 are the defaults used when a
                    // column is null, for example 1 for column 4, 16777215 for column 5 and 100
                    // for column 10.
                    baseptr = new Base(dr.GetInt32(0), dr[1].ToString(),
                        dr[2].ToString(), dr[3].ToString(),
                        dr.GetFloat(4, 1f),
                        dr.GetInt32(5, 16777215),
                        dr.GetFloat(6), dr.GetBoolean(7),
                        dr.GetFloat(8),
                        dr.GetBoolean(9),
                        dr.GetFloat(10, 100f),
                        dr.GetInt32(11), dr.GetInt32(12),
                        dr[13].ToString(), dr[14].ToString(),
                        dr[15].ToString(), dr.GetInt32(16),
                        dr.GetInt32(17), dr.GetInt32(18),
                        dr.GetInt32(19), dr.GetInt32(20),
                        dr.GetInt32(21));
                }
                else
                {
                    baseptr = new Base(dr.GetInt32(0), dr[1].ToString(),
                     dr[2].ToString(), dr[3].ToString(),
                     dr.GetFloat(4, 1f),
                     dr.GetInt32(5, 16777215),
                     dr.GetFloat(6), dr.GetBoolean(7),
                     dr.GetFloat(8),
                     dr.GetBoolean(9),
                     dr.GetFloat(10, 100f),
                     dr.GetInt32(11), dr.GetInt32(12),
                     dr[13].ToString(), dr[14].ToString(),
                     dr[15].ToString(), dr.GetInt32(16),
                     dr.GetInt32(17), dr.GetInt32(18),
                     dr.GetInt32(19), dr.GetInt32(20));
                }
                
                try
                {
                    if (bIsSF4)
                        baseptr.barcode = dr[22].ToString();
                    else
                        baseptr.barcode = dr[21].ToString();
                }
                catch
                {
                    // Reading this column failed, so the column is taken to be missing. It is
                    // added to the table, the query is run again and the reader is moved to the
                    // first row.
                    dr.Close();
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Bases] ADD COLUMN [BarCode] NVARCHAR(255)");
                    dr = globalVariables.GdataAccess.restituisciDataReader(stSql);
                    dr.Read();
                    baseptr.barcode = ""; 
                }

                try
                {
                    if (bIsSF4)
                        baseptr.FormulaBase = dr[23].ToString();
                    else
                        baseptr.FormulaBase = dr[22].ToString();
                }
                catch
                {
                    dr.Close();
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Bases] ADD COLUMN [Formula] NVARCHAR(255)");
                    dr = globalVariables.GdataAccess.restituisciDataReader(stSql);
                    dr.Read();
                }

                //rev 4.1.3.1
                try
                {
                    if (bIsSF4)
                        baseptr.FormulaByWeight = dr.GetBoolean(24);
                    else
                        baseptr.FormulaByWeight = dr.GetBoolean(23);
                }
                catch
                {
                    dr.Close();
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Bases] ADD COLUMN [Formula_byWeight] Bit");
                    dr = globalVariables.GdataAccess.restituisciDataReader(stSql);
                    dr.Read();
                }
                //fine rev 4.1.3.1

                this.Add(baseptr);
                // The parent is set after Add, and EndEditIntern is called after that, so a
                // freshly loaded item starts in the committed state.
                baseptr.setParent(this);
                baseptr.EndEditIntern();
            }//fine del ciclo di lettura

            dr.Close();


            this.RaiseListChangedEvents = true;
            
            // A single reset stands in for all the suppressed notices, for bound controls and
            // isEmpty.
            this.ResetBindings();
        }

		public void cancelAll()
		{
			
			// The loop runs backwards and only rolls back dirty items, so a CancelEdit that
			// removes an item does not shift the indexes still to be visited.
			for (int i = this.Count-1;i>=0; i--)
			{
				Base b =this.Items[i];
				if (b.isDirty)
				{
					b.CancelEdit();
				}    
			}
		}
		
		
		public void saveAll()
		{
			// One shared connection is opened around the whole batch of saves instead of one per
			// item.
			globalVariables.GdataAccess.setDbPath(this.path);
			globalVariables.GdataAccess.OpenStaticConnection();
			try
			{
				foreach (Base b in this)
				{
					b.save();
				}
			}
			finally
			{
				globalVariables.GdataAccess.CloseStaticConnection();
			}

		
		}

        /// <summary>
        /// Cerca se il codice passato esiste, e restituisce la posizione nel caso positivo, -1 se non è presente.
        /// Non è case sensitive
        /// </summary>
        /// <param name="pCod"></param>
        /// <returns></returns>
        public int search(string pCod)
        {
            for (int i = 0; i < this.Count; i++)
            {
                Base l_Base=this.Items[i];
                if (l_Base.code.Equals(pCod,StringComparison.OrdinalIgnoreCase ))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Written in order to fix an integrity problem with database
        /// during division materials table duplication - support for StandardTable Structure
        /// </summary>
        /// <param name="pCod"></param>
        /// <returns></returns>
        public int searchIndexOf(string pCod)
        {
            for (int i = 0; i < this.Count; i++)
            {
                Base l_Base = this.Items[i];
                // Case-insensitive substring match: the first code that contains pCod wins. Its
                // index is returned, or -1 if none matches.
                if (l_Base.code.ToUpper().IndexOf(pCod.ToUpper()) >= 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Serche a base from Code, Polymer Setting 1 and Weight Fraction
        /// </summary>
        /// <param name="pCod"></param>
        /// <param name="pSw"></param>
        /// <param name="pSF1"></param>
        /// <returns></returns>
        public int SearchBy(string pCod, float pSw, long pSF1)
        {
            for (int i = 0; i < this.Count; i++)
            {
                Base l_Base = this.Items[i];
                // The float sw is compared with exact equality, so it only matches when the value
                // is stored identically.
                if (l_Base.code.Equals(pCod,StringComparison.OrdinalIgnoreCase )
                    && pSw == l_Base.sw && pSF1 == l_Base.sf1)
                {
                    return i;
                }
            }
            return -1;
        
        }

        public Base ItemFromID(long pID)
        {
            int l_Pos = 0;
            return ItemFromID(pID, out l_Pos);
        }

        public Base ItemFromID(long pID, out int pPosition)
        {
            // Lookups never return null. On no match they return a new, empty Base already linked
            // to this list, with position 0, which is also the position of a real first-item
            // match.
            Base b = new Base();
            b.setParent(this);
            pPosition = 0;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == pID)
                    {
                        b = this[i];
                        pPosition = i;
                        // Setting i to Count ends the loop at the first match.
                        i = this.Count;
                    }
                }


            }
            catch
            {

            }

            return b;
        
        }

        public Base ItemFromDesc(string pDesc, out int pPosition)
        {
            Base b = new Base();
            b.setParent(this);
            pPosition = 0;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].description == pDesc)
                    {
                        b = this[i];
                        pPosition = i;
                        i = this.Count;
                    }
                }


            }
            catch
            {

            }

            return b;

        }


        public Base ItemFromNote1(string pNote1)
        {
            Base b = new Base();
            b.setParent(this);

            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].note1 == pNote1)
                    {
                        b = this[i];
                        i = this.Count;
                    }
                }


            }
            catch
            {

            }

            return b;

        }

        public Base ItemFromDesc(string pDesc)
        {
            Base b = new Base();
            b.setParent(this);

            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].description == pDesc)
                    {
                        b = this[i];
                        i = this.Count;
                    }
                }


            }
            catch
            {

            }

            return b;
        
        }
        

        public Base ItemFromCode(string pCode, out int pPosition)
        {
            Base b = new Base();
            b.setParent(this);
            pPosition = 0;
            try
            {
                for (int i=0; i<this.Count;i++)
                {
                    // Unlike ItemFromCode(string), this overload compares codes with exact,
                    // case-sensitive equality.
                    if (this [i].code == pCode)
                    {
                        b = this [i];
                        pPosition = i;
                        i = this.Count;
                    }
                }


            }
            catch 
            {
        
            }

            return b;

        }

        /// <summary>
        /// Core function used during blending calculations. Return Note1 (additional specific gravity) for Pure, Standard
        /// and Filled bases.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="sf1"></param>
        /// <returns></returns>
        public float getNote1From(string code, long sf1)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].code == code && this[i].sf1 == sf1) 
                    return float.Parse(this[i].note1, _nfi);
            }
            // 1.0 is the neutral value when no base matches both the code and sf1.
            return 1.0f; 
        }

        /// <summary>
        /// Deleting DB record
        /// </summary>
        /// <param name="index"></param>
        protected override void RemoveItem(int index)
        {
            // The database record is deleted before the item leaves the list, so Remove, RemoveAt
            // and Clear also delete from the database. Clear relies on this for every item.
            this.Items[index].delete();
            base.RemoveItem(index);
            
        }

        /// <summary>
        /// Overload if you dont want to delete it from database
        /// </summary>
        /// <param name="index"></param>
        /// <param name="pDeleteFromDB"></param>
        public void RemoveItem(int index, bool pDeleteFromDB)
        {
            if (pDeleteFromDB)
            {
                RemoveItem(index);
            }
            else
            {
                // Calling base.RemoveItem directly skips the database delete in the override
                // above.
                base.RemoveItem(index);
            }
        }

		public Base ItemFromCode(string pCode)
		{
			Base b = new Base();
            b.setParent(this);
            try
			{
				for (int i=0; i<this.Count;i++)
				{
					if (this [i].code.Equals(pCode,StringComparison.CurrentCultureIgnoreCase))
					{
						b = this [i];
						i = this.Count;
					}
				}
			}
			catch 
			{
			}
			return b;

		}

        public long FirstFreeID()
        {
            long l_MaxID=0;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].ID > l_MaxID) 
                    l_MaxID = this[i].ID;
            }
            // One more than the largest ID in the list, and 1 when the list is empty. Gaps left by
            // deleted items are not reused.
            return l_MaxID + 1;
        }

        private void BasesCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            _isEmpty = this.Count == 0;
        }

        protected override object AddNewCore()
        {
            // A base added through AddNew starts as new and dirty, with the next free ID, so
            // saving it inserts a row.
            Base b = new Base();
            b.ID = FirstFreeID();
            b.isDirty = true;
            b.setNew(true);
            b.setParent(this);
            this.Add(b);
            return b;
        
        }


	}
}

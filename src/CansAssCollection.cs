using System;
using System.ComponentModel;
using System.Globalization;

namespace Formula
{
    /// <summary>
    /// Collezione di CansAss
    /// </summary>
    public class CansAssCollection : BindingList<CansAss>
    {
                                        
        /// <summary>
        /// Number format with "." as decimal separator, shared by all instances and set once in the
        /// static constructor.
        /// </summary>
        public static NumberFormatInfo _nfi;
        static CansAssCollection()
        {
            _nfi = new NumberFormatInfo();
            _nfi.NumberDecimalSeparator = ".";
        }

        

        // Costruttori 
        public CansAssCollection():this(false)
        {            
        }
        public CansAssCollection(bool pLoad)
        {            
            _isEmpty = true;
            this.ListChanged +=new ListChangedEventHandler(CansAssCollection_ListChanged);
            if(pLoad)
            {
                this.loadCansAss();
            }                    
        }

        // Variabili            
        bool _isEmpty;
        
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
                return (! _isEmpty);
            }
        }
 
        /// <summary>
        /// Path del file mdb per caricare tutti i cans ass della collezione.
        /// Se _path è vuoto e il livello padre è impostato, la proprietà restituisce
        /// il path del padre seguito da "Formulas.mdb" per l'ultimo livello, 
        /// altrimenti da "Key.mdb".
        /// </summary>
        string _path;
        public string path
        {
            set
            {
                _path = value;
            }
            get
            {
                // A null or empty path falls back to the parent's folder: Formulas.mdb for the
                // last level, Key.mdb otherwise. Without a parent the empty value is returned as
                // is.
                if (_path == "" || _path == null)
				{
					if(_parent != null)
					{
                    if (_parent is LastLevel)
					{
						return _parent.path + "\\Formulas.mdb";
					}
					return _parent.path + "\\Key.mdb";
					}
				}

                return _path;
            }
        }

		
        AbstractLevel _parent;
		public AbstractLevel parent
		{ 
			set
			{
				_parent = value;
			}
			get
			{
				return _parent;
			}
		}
		
        /// <summary>
        /// Carica la tabella "Cans_Ass" dal database indicato da path.
        /// </summary>
        public void loadCansAss()
        {
            String SelectSQLCommand;

            SelectSQLCommand = "SELECT DISTINCTROW Cans_Ass.* FROM Cans_Ass ORDER BY [Can_ID], [Base_ID];";

            loadCansAss(SelectSQLCommand);
        }
        public void loadOrderCansAss()
        {
            String SelectSQLCommand;

            SelectSQLCommand = "SELECT DISTINCTROW Cans_Ass.* FROM Cans_Ass ORDER BY [BF_Quantity];";

            loadCansAss(SelectSQLCommand);
        }

        
        /// <summary>
        /// Carica la tabella "Cans_Ass" dal database indicato da path,
        /// aggiornandone la struttura se necessario.
        /// </summary>
        public void loadCansAss(string stSql)
        {            
            this.Clear();
            // Events are off during the load so the grid is not refreshed for every row; one event
            // is raised at the end.
            this.RaiseListChangedEvents = false;
            globalVariables.GdataAccess.setDbPath(this.path);
            WithNullDataReader dr = globalVariables.GdataAccess.restituisciDataReader(stSql);
            // The branch is picked by the column count of the table as read: 15 means the layout
            // without BarCode, 14 the older layout without BarCode and Unit_ID; anything else is
            // read as the current 16-column layout.
            switch (dr.FieldCount)
            {                
				case 15:
                    {
                        // The reader must be closed before the ALTER TABLE runs on the same
                        // database, and the table is read again so the new BarCode column is at
                        // index 15.
                        dr.Close();
						//previene il caso in cui venga inserita una cans_ass quando il campo non c'è, aggiungo questa riga come sicurezza.
                        globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Cans_Ass] ADD COLUMN [BarCode] NVARCHAR(255)");
                        dr = globalVariables.GdataAccess.restituisciDataReader(stSql);
                        while (dr.Read())
                        {
                            // Field order follows the table columns: Can_ID, Base_ID, Cost,
                            // Cost_byWeight, Price, Price_byWeight, Unit_ID, BF_Quantity,
                            // BF_byWeight, BF_All, FP_Quantity, FP_byWeight, FP_All, Users, Flags,
                            // BarCode.
                            CansAss ca = new CansAss(dr.GetInt32(0), dr.GetInt32(1), dr.GetFloat(2),
                                dr.GetBoolean(3), dr.GetFloat(4), dr.GetBoolean(5), dr.GetInt32(6), dr.GetFloat(7), 
                                dr.GetBoolean(8), dr.GetBoolean(9), dr.GetFloat(10), dr.GetBoolean(11), dr.GetBoolean(12), 
                                dr.GetInt32(13), dr.GetInt32(14), dr[15].ToString());
                            this.Add(ca);
                            ca.setParent(this);
                            ca.EndEditIntern();
                        }
                        dr.Close();
                        break;
                    }
                case 14:
                    {
                        while (dr.Read())
                        {
                            // In the 14-column layout Unit_ID is absent, so 0 is passed for it and
                            // every later index is one lower than in the current layout.
                            CansAss ca = new CansAss(dr.GetInt32(0), dr.GetInt32(1), dr.GetFloat(2),
                                dr.GetBoolean(3), dr.GetFloat(4), dr.GetBoolean(5), 0, dr.GetFloat(6), dr.GetBoolean(7),
                                dr.GetBoolean(8), dr.GetFloat(9), dr.GetBoolean(10), dr.GetBoolean(11), dr.GetInt32(12),
                                dr.GetInt32(13));
                            this.Add(ca);
                            ca.setParent(this);
                            // Marked as new so that saveAll inserts them into the table rebuilt
                            // below instead of updating rows that no longer exist.
                            ca.setNew(true);
                        }
                        dr.Close();
                        //effettua modifica struttura database
                        globalVariables.GdataAccess.eseguiNonQuery("DROP TABLE [Cans_Ass]");
                        // The table is dropped and recreated with the full layout; the rows kept
                        // in memory are the only copy until saveAll writes them back.
                        globalVariables.GdataAccess.eseguiNonQuery("CREATE TABLE [Cans_Ass] (Can_ID int, Base_ID int, Cost single, Cost_byWeight bit, Price single, Price_byWeight bit, Unit_ID int, BF_Quantity single, BF_byWeight bit, BF_All bit, FP_Quantity single, FP_byWeight bit, FP_All bit, Users int, Flags int, BarCode text(50)) ");
                        this.saveAll();
                        // The list is emptied and read again so its items match what was actually
                        // stored, now with the current column indexes.
                        this.Clear();

                        //effettua lettura nuova struttura db                        
                        dr = globalVariables.GdataAccess.restituisciDataReader(stSql);
                        while (dr.Read())
                        {
                            CansAss ca = new CansAss(dr.GetInt32(0), dr.GetInt32(1), dr.GetFloat(2),
                                dr.GetBoolean(3), dr.GetFloat(4), dr.GetBoolean(5), dr.GetInt32(6), dr.GetFloat(7),
                                dr.GetBoolean(8), dr.GetBoolean(9), dr.GetFloat(10), dr.GetBoolean(11), dr.GetBoolean(12),
                                dr.GetInt32(13), dr.GetInt32(14), dr[15].ToString());
                            this.Add(ca);
                            ca.setParent(this);
                            ca.EndEditIntern();
                        }
                        dr.Close();
                        break;
                    }
                default:
                    {
                        while (dr.Read())
                        {
                            CansAss ca = new CansAss(dr.GetInt32(0), dr.GetInt32(1), dr.GetFloat(2),
                                dr.GetBoolean(3), dr.GetFloat(4), dr.GetBoolean(5), dr.GetInt32(6), dr.GetFloat(7),
                                dr.GetBoolean(8), dr.GetBoolean(9), dr.GetFloat(10), dr.GetBoolean(11), dr.GetBoolean(12),
                                dr.GetInt32(13), dr.GetInt32(14), dr[15].ToString());
                            this.Add(ca);
                            ca.setParent(this);
                            ca.EndEditIntern();
                        }
                        dr.Close();
                        break;
                    }
            }
			
            this.RaiseListChangedEvents = true;
            // Raised because events were off while loading; the reset reaches bound controls and
            // updates _isEmpty.
            this.ResetBindings();
        }

        /// <summary>
        /// Cancella tutte le modifiche in memoria non ancora salvate
        /// </summary>
        public void cancelAll()
        {
            // Walks backwards since cancelling an edit may remove a new item from the list.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this.Items[i].isDirty)
                {
                    this.Items[i].CancelEdit();
                }
            }
        }

        /// <summary>
        /// setta tutti gli elementi della collezione come nuovi.
        /// </summary>
        /// <param name="value"></param>
        public void setNew(bool value)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Every item is set as new whatever value is passed.
                this[i].setNew(true);
            }
        }

        /// <summary>
        /// Salva tutti gli elementi della collezione su globalVariables.globalAccessDb 
        /// come nuovi.
        /// </summary>
        public void saveAllAsNew()
        {
            // With an empty list nothing is opened or written.
            if (this.Count > 0)
            {

                globalVariables.GdataAccess.setDbPath(this.path);
                globalVariables.GdataAccess.OpenStaticConnection();
                try
                {

                    foreach (CansAss ca in this)
                    {
                        ca.saveAsNew();
                    }
                }
                finally
                {
                    globalVariables.GdataAccess.CloseStaticConnection();
                }
            }
        }

        /// <summary>
        /// Salva tutti gli elementi della collezione su globalVariables.globalAccessDb.
        /// </summary>
        public void saveAll()
        {
            if (this.Count > 0)
            {
                globalVariables.GdataAccess.setDbPath(this.path);
                // One shared connection is opened for the whole loop and closed after the last
                // item is saved.
                globalVariables.GdataAccess.OpenStaticConnection();
                try
                {

                    foreach (CansAss ca in this)
                    {                    
                        //verifica se il record deve essere di base o finiti, per il momento avendo a disposizione solo l'interfaccia opposta si setta il campo a zero
                        if (ca.ISbaseQuantity)
                            ca.fpQuantity = 0;
                        else
                            ca.bfQuantity = 0;
                        ca.save();                    
                    }
                }
                finally
                {
                    globalVariables.GdataAccess.CloseStaticConnection();
                }
            }
        }
        
        /// <summary>
        /// Cerca nella collezione un CansAss avente su database un determinato 
        /// can_ID e base_ID.
        /// </summary>
        public int search(long pcan_ID, long pbase_ID)
        {            
            // Returns the index of the first match, or -1 if none is found.
            for (int i = 0; i < this.Count; i++)
            {
                CansAss ca = this.Items[i];
                if (ca.baseID == pbase_ID && pcan_ID == ca.canID)
                {
                    return i;
                }
            }
            return -1;
        }        

        void CansAssCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            _isEmpty = (this.Count == 0);
        }

        /// <summary>
        /// Items added from the grid start dirty and new, so the next save inserts them.
        /// </summary>
        protected override object AddNewCore()
        {
            CansAss ca = new CansAss();
            ca.isDirty = true;
            ca.setNew(true);
            ca.setParent(this);
            this.Add(ca);
            return ca;
        }

        /// <summary>
        /// An association added to the list belongs to it, so it saves and deletes in its database.
        /// </summary>
        protected override void InsertItem(int index, CansAss item)
        {
            item.setParent(this);
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Deletes the association from the database before it leaves the list.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            this.Items[index].delete();
            base.RemoveItem(index);
        }


        /// <summary>
        /// With pDeleteFromDB the overridable RemoveItem of this class is called; otherwise only
        /// the base list removal runs.
        /// </summary>
        public void RemoveItem(int index, bool pDeleteFromDB)
        {
           
            if (pDeleteFromDB)
            {
                RemoveItem(index);
            }
            else
            {
                
                base.RemoveItem(index);
                
            }
       
        }

        #region Validazione

        /// <summary>
        /// Cancella i cansAss contenenti riferimenti non validati nelle collezioni di Cans e di Bases.
        /// Se pRemuveIfFail == true, rimuove dalla collezione i CansAss non validati.
        /// </summary>
        /// <param name="pRemuveIfFail"></param>
        public bool validate(bool pRemuveIfFail, CansCollection pCans, BasesCollection pBases)
        {
            bool ris = true;
            bool caValidate = true;
            try
            {
                if (pRemuveIfFail)
                {
                    // Walks backwards because invalid items are removed while iterating.
                    for (int i = this.Count - 1; i >= 0; i--)
                    {
                        bool validated = this[i].Validate(pCans, pBases);
                        if (!validated)
                        {
                            this[i].delete();
                            this.RemoveAt(i);
                        }
                    }
                    caValidate = true;
                }
                else
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        caValidate = this[i].Validate(pCans, pBases);
                        if (!caValidate)
                        {
                            // Stops the loop at the first invalid item; the result stays false.
                            i = this.Count;
                        }
                    }
                }

                ris = caValidate;

                // Non devono esserci cansAss con la stessa coppia canId baseId
                for (int i = this.Count - 1; i >= 0; i--)
                {
                    long canId = this[i].canID;
                    // The key is canID and baseID joined as text, e.g. 12 and 3 give "12;3".
                    String key = canId.ToString() + ";" + this[i].baseID.ToString();

                    for (int j = i - 1; j >= 0; j--)
                    {
                        long otherCanId = this[j].canID;
                        String otherKey = otherCanId.ToString() + ";" + this[j].baseID.ToString();
                        // A pair is also rejected when its key starts with "0", meaning canID is
                        // 0.
                        if (key == otherKey || otherKey == "00" || otherKey.Substring(0, 1) == "0" 
                            || key == "00" || key.Substring(0, 1) == "0")
                        {
                            ris = false;
                            j = -1;
                        }
                    }
                    // When removing, only the later duplicate is dropped and the flag is reset so
                    // checking goes on for the rest.
                    if (pRemuveIfFail && !ris)
                    {
                        this.RemoveAt(i);
                        ris = true;
                    }
                }

            }
            catch
            {
                // Any exception during validation is reported as a failed validation.
                return false;
            }
            return ris;
        }

        /// <summary>
        /// Cancella i cansAss contenenti riferimenti non validati nelle collezioni di Cans e di Bases.
        /// Se pRemuveIfFail == true, rimuove dalla collezione i CansAss non validati.
        /// </summary>
        /// <param name="pRemuveIfFail"></param>
        public bool validate(bool pRemuveIfFail, CansCollection pCans)
        {
            try
            {
            // Bases are reloaded from the selected database structure before checking.
            BasesCollection b = globalVariables.GselectedDbStructure.bases;
            b.loadBases();
            return validate(pRemuveIfFail, pCans, b);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Cancella i cansAss contenenti riferimenti non validati nelle collezioni di Cans e di Bases.
        /// Se pRemuveIfFail == true, rimuove dalla collezione i CansAss non validati.
        /// </summary>
        /// <param name="pRemuveIfFail"></param>
        public bool validate(bool pRemuveIfFail, BasesCollection pBases)
        {
            try
            {
            // Cans are reloaded from the selected database structure before checking.
            CansCollection c = globalVariables.GselectedDbStructure.cans;
            c.loadCans();
            return validate(pRemuveIfFail, c, pBases);
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Cancella i cansAss contenenti riferimenti non validati nelle collezioni di Cans e di Bases.
        /// Se pRemuveIfFail == true, rimuove dalla collezione i CansAss non validati.
        /// </summary>
        /// <param name="pRemuveIfFail"></param>
        public bool validate(bool pRemuveIfFail)
        {
            try
            {
            BasesCollection b = globalVariables.GselectedDbStructure.bases;
            b.loadBases();
            CansCollection c = globalVariables.GselectedDbStructure.cans;
            c.loadCans();
            return validate(pRemuveIfFail, c, b);
            }
            catch (Exception e) { throw e; }
        }

        #endregion

        /// <summary>
        /// Utilizzato per ripristinare una riga cancellata durante un'annullamento di note DU.
        /// </summary>       
        public void AddUnivoc(CansAss pCansAss)
        {
           
            // Added only when no item with the same canID and baseID is already in the list.
            int index = this.search(pCansAss.canID, pCansAss.baseID);
            if (index < 0)
            {
                this.Add(pCansAss);
            }
        }

		
    }
}

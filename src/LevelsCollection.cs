using System;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;
using System.Collections.Generic;
using AMS.Profile;
using System.Windows.Forms;

namespace Formula
{
    /// <summary>
    /// Collection of generic levels used in the DbStructure and
    /// to manage the dependency among the levels levels.
    /// </summary>
    public class LevelsCollection : BindingList<AbstractLevel>
    {
        /// <summary>
        /// parent object
        /// </summary>
        public object parent;
        //---------- EVENT ---------//

        public delegate void ChangeEventHandler(object sender, ProgressStepEventArgs e);
        /// <summary>
        /// Backing delegate for Change. Subscription and unsubscription are serialised on this
        /// instance.
        /// </summary>
        private ChangeEventHandler ChangeEvent;
        public event ChangeEventHandler Change
        {
            add
            {
                lock ( this )
                {
                    this.ChangeEvent += value;
                }
            }
            remove
            {
                lock ( this )
                {
                    this.ChangeEvent -= value;
                }
            }
         }
        /// <summary>
        /// Constructor ( empty pParent indicates that it is root)
        /// </summary>
        public LevelsCollection(object pParent)
            : base()
        {
            parent = pParent;
        }
        /// <summary>
        /// position of the collection in the foumlas structure. 1 rappresents the first level (first collection)
        /// </summary>
        public int LevelPosition()
        {
            // Counts the steps up to the owning DbStructure. A collection owned directly by the
            // structure is 1, and its children's collections are 2. Any parent that is neither
            // type makes the cast throw.
            try
            {
                int nLevel = 1;
                object obj = parent;
                while (!(obj is DbStructure))
                {
                    nLevel++;
                    IntermediateLevel cat = (IntermediateLevel)obj;
                    // Climbs from the level to its owning collection, then to that collection's
                    // owner.
                    obj = cat.parent.parent;
                }
                return nLevel;
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// boolean, true if is intermediate level, false if is last level
        /// </summary>
        /// <returns></returns>
        public bool IsIntermediateLevelCollection()
        {
            try
            {
                int nSF = GetParentDbStructure.config.nSF;
                // With nSF = 4, positions 1 and 2 are intermediate and position 3 is the last
                // level.
                return (this.LevelPosition() < nSF - 1);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// delete an element and the database depending on it
        /// </summary>
        /// <param name="index">index of item to remove</param>
        protected override void RemoveItem(int index)
        {
            // Also deletes the database that depends on the level, not just the list entry.
            this.Items[index].delete(); //ELIMINA IL DATABASE AD ESSO DEPENDENTE
            base.RemoveItem(index);
        }
        /// <summary>
        /// delete an element with or without the option "Delete from DB"
        /// </summary>
        /// <param name="index">index of item to remove</param>
        /// <param name="pDeleteFromDB">IF true will be deleted the DB</param>
        public void RemoveItem(int index, bool pDeleteFromDB)
        {
            // Calling base.RemoveItem skips the overridden delete, so the level's database stays
            // on disk.
            if (pDeleteFromDB)
                this.RemoveItem(index);
            else
                base.RemoveItem(index);
        }
        /// <summary>
        /// returns the DbStructure the collection belongs to
        /// </summary>
        public DbStructure GetParentDbStructure
        {
            get
            {
                try
                {
                    LevelsCollection obj = this;
                    // Walks collection, level, collection upward until the owner is the
                    // DbStructure.
                    while (!(obj.parent is DbStructure))  // TROVA LA DISTINTA
                    {
                        IntermediateLevel cat = (IntermediateLevel)obj.parent;
                        obj = cat.parent;
                    }
                    return (DbStructure)obj.parent;  //rappresenta la distinta
                }
                catch (Exception ) 
                { 
                    // se la collection è inutilizzata, mi restituisce la SF di default
                    // se un utente la vuole usare mancheranno alcune informazioni
                    return globalVariables.GselectedDbStructure;
                }
            }
        }
        /// <summary>
        /// boolean, true if is the last level (last collection), false else
        /// </summary>
        /// <returns></returns>
        public bool IsLastLevelCollection()
        {
            int nSF = GetParentDbStructure.config.nSF;
            return (LevelPosition() == nSF - 1);
        }
        /// <summary>
        /// mange item if exists or create it
        /// </summary>
        public AbstractLevel ManageForPlugin(string pCode, string pDescription)
        {
            return ManageForPlugin(pCode, pDescription, false);
        }
        /// <summary>
        /// mange item if exists or create it
        /// </summary>
        public AbstractLevel ManageForPlugin(string pCode, string pDescription, bool pOverwrite)
        {
            try
            {
                bool isIntermediate = this.IsIntermediateLevelCollection();
                AbstractLevel cat = null;
                int n = 0;
                // Looks up by code first and falls back to description, both ignoring case.
                n = this.search(pCode);
                if (n < 0)
                    n = this.searchByDescription(pDescription);

                if (n >= 0)
                {
                    cat = this[n];
                    // Levels already marked modified are not reloaded, so earlier changes made
                    // through this method are kept.
                    if (!cat.modified)
                    {
                        if (isIntermediate)
                            (cat as IntermediateLevel).LoadForPlugin();
                        else
                        {
                            (cat as LastLevel).LoadForPlugin();
                            // Formulas are loaded only when not overwriting, so existing ones are
                            // kept together with the new data.
                            if (!pOverwrite) //SE NON DEVO PERDERE GLI ALTRI DATI,CARICO ANCHE LE FORMULE
                                (cat as LastLevel).formulas.loadFormulas();
                        }
                        if (pDescription != cat.code)
                            cat.description = pDescription;
                    }
                }
                else
                {
                    // When nothing matches, a new level of the kind this depth requires is created
                    // with the next free ID.
                    if (isIntermediate)
                        cat = new IntermediateLevel(this.FirstFreeID(), pCode, pDescription);
                    else
                        cat = new LastLevel(this.FirstFreeID(), pCode, pDescription);
                    this.Add(cat);
                }
                // Marks the level so a repeated call for the same code skips the reload above.
                cat.modified = true;

                return cat;
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// create item
        /// </summary>
        public void Add(AbstractLevel item)
        {
            // This hides, rather than overrides, the base Add. Calls made through the BindingList
            // type still get their parent set, because InsertItem does it too.
            item.parent = this;
            base.Add(item);
        }
        /// <summary>
        /// create item
        /// </summary>
        protected override object AddNewCore()    // IMPLEMENTAZIONE DI ADDNEW()
        {
            AbstractLevel item;

            // The depth of this collection decides whether a blank intermediate or last level is
            // created.
            if (IsIntermediateLevelCollection())
                item = new IntermediateLevel(this.FirstFreeID(), "", "");
            else
                item = new LastLevel(this.FirstFreeID(), "", "");

            item.parent = this;
            Add(item);
            return item;
        }
        /// <summary>
        /// insert item
        /// </summary>
        protected override void InsertItem(int index, AbstractLevel item)
        {
            item.parent = this;
            base.InsertItem(index, item);
        }
        /// <summary>
        /// modify item
        /// </summary>
        protected override void SetItem(int index, AbstractLevel item)
        {
            item.parent = this;
            base.SetItem(index, item);
        }
        /// <summary>
        /// path delle sottocategorie
        /// </summary>
        public string path
        {
            get
            {
                object obj;
                obj = this.parent;
                // An intermediate level or a DbStructure supplies the folder; any other owner
                // gives an empty path.
                if (obj is IntermediateLevel)
                    return (obj as IntermediateLevel).path;
                else if (obj is DbStructure)
                    return (obj as DbStructure).path;
                return "";
            }
        }
        /// <summary>
        /// returns a list of strings that contain the code and the description of a collection item.
        /// Returns string type - > format is code;description.
        /// </summary>
        /// <remarks>
        /// Generate a list of strings that contain the code and the description of a collection item.
        /// </remarks>
        /// <returns>List of strings that contain the code and the description
        /// of the items in the collection.</returns>
        public List<string> GetCode_DescriptionList()
        {
            // Each entry is code;description. Values that themselves contain ';' cannot be split
            // back reliably.
            List<string> oList = new List<string>();
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    oList.Add(this[i].code + ";" + this[i].description);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return oList;
        }
        /// <summary>
        /// load the levels from the DB
        /// </summary> 
        public void load()
        {
            // Clear does not call RemoveItem, so reloading deletes no databases.
            this.Clear();
            string path = this.path;

            // Main.mdb is used when it exists; otherwise Key.mdb is used.
            if (System.IO.File.Exists(path + "\\Main.mdb"))
            {
                globalVariables.GdataAccess.setDbPath(path + "\\Main.mdb");   // setDbPath INIZIALIZZA IL DB IN BASE AL PARAMENTRO PASSATO CHE E' COSTITUITO DALLA CHIAVE PRIMARIA.
            }
            else
            {
                globalVariables.GdataAccess.setDbPath(path + "\\Key.mdb");   // setDbPath INIZIALIZZA IL DB IN BASE AL PARAMENTRO PASSATO CHE E' COSTITUITO DALLA CHIAVE PRIMARIA.
            }

            // Rows come back ordered by Code, then by Flags in descending order.
            string stSql = "SELECT DISTINCTROW SF.* FROM SF ORDER BY Code,Flags DESC;";

            WithNullDataReader oleDataReader = globalVariables.GdataAccess.restituisciDataReader(stSql);

            while (oleDataReader.Read())   
            {
                    long ID = oleDataReader.GetInt32(0);
                    string Code = oleDataReader[1].ToString();
                    string Description = oleDataReader[2].ToString();
                    string ExtCode = oleDataReader[3].ToString();
                    string Note1 = oleDataReader[5].ToString();

                    string Note2 = oleDataReader[6].ToString();
                    string Note3 = oleDataReader[7].ToString();

                    long Flags = 0;
                    // An empty Flags column means 0. Any other value must parse as a long, or
                    // the load throws.
                    if (oleDataReader[10].ToString() != "")
                    {
                        Flags = long.Parse(oleDataReader[10].ToString());
                    }

                    string barcode = "";
                    // On the first row a missing BarCode column is added, the query reopened and
                    // the same first row read again.
                    try
                    {
                        barcode = oleDataReader[11].ToString();
                    }
                    catch
                    {
                        oleDataReader.Close();
                        globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [SF] ADD COLUMN [BarCode] NVARCHAR(255)");
                        oleDataReader = globalVariables.GdataAccess.restituisciDataReader(stSql);
                        oleDataReader.Read();
                        barcode = "";
                    }


                    AbstractLevel item = null;

                    // The files in the SF<ID> subfolder decide the type. Key.mdb means
                    // intermediate and wins over Formulas.mdb. A row with neither file is skipped.
                    if ((System.IO.File.Exists(path + "\\SF" + ID.ToString() + "\\Key.mdb")))
                    {
                        item = new IntermediateLevel(ID, Code, Description,
                                            ExtCode, Note1, Note2, Note3, Flags, barcode);
                    }
                    else if ((System.IO.File.Exists(path + "\\SF" + ID.ToString() + "\\Formulas.mdb")))
                    {
                        item = new LastLevel(ID, Code, Description,
                                            ExtCode, Note1, Note2, Note3, Flags, barcode);
                    }
                    if (item != null)
                    {
                        this.Add(item);
                        item.parent = this;
                    }
            } 

            oleDataReader.Close();
        }
        /// <summary>
        /// load all categories
        /// </summary>
        public void LoadAll()
        {
            ProgressStepEventArgs p = null;
            IntermediateLevel cat = null;
            LastLevel catLast = null;
            try
            {
                // Loads this depth, then for each level its associations and either its sub-levels
                // recursively or its formulas.
                this.load();
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i] is IntermediateLevel)
                    {
                        cat = (IntermediateLevel)this[i];
                        cat.cansAss.loadCansAss();
                        cat.nextLevels.LoadAll();
                        cat = null;
                    }
                    else
                    {
                        catLast = (LastLevel)this[i];
                        catLast.cansAss.loadCansAss();
                        catLast.formulas.loadFormulas();
                        catLast = null;
                    }

                    p = new ProgressStepEventArgs();
                    // Integer division. With 3 items the steps are 33, 66 and 99. With more than
                    // 100 items every step is 0.
                    int nUnitProgress = 100 / this.Count;
                    p.step = (nUnitProgress * (i + 1));
                    OnChange(p);
                    // Lets the UI repaint and lets the user clear eseguiLoadAll to stop the load.
                    Application.DoEvents();
                    if (globalVariables.eseguiLoadAll == false)
                        break;
                }
                //Aggiunto quest'if xk in presenza di 0 sottocategorie non veniva settato il ProressBar a 100
                if (p == null || p.step != 100)
                {
                    p = new ProgressStepEventArgs();
                    p.step = 100;
                    OnChange(p);
                }

            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// save categories
        /// </summary>
        public void save()
        {
            foreach (AbstractLevel item in this)
            {
                item.save();
            }
        }
        /// <summary>
        /// return the indec of element searched from code, -1 else
        /// </summary>
        /// <param name="pCod">code to search or the collection</param>        
        public int search(string pCod)
        {
            for (int i = 0; i < this.Count; i++)
	        {   
                AbstractLevel k = this.Items[i];
                // Ordinal, case-insensitive. An item with a null code throws.
                if (k.code.Equals(pCod, StringComparison.OrdinalIgnoreCase))
                    return i;
	        };

            return -1;
        }
        /// <summary>
        /// return the indec of element searched from description, -1 else
        /// </summary>
        /// <param name="pDesc">description to search in the collection</param>        
        public int searchByDescription(string pDesc)
        {
            for (int i = 0; i < this.Count; i++)
            {
                AbstractLevel k = this.Items[i];
                // An item with a null description throws.
                if (k.description.Equals(pDesc, StringComparison.OrdinalIgnoreCase))
                    return i;
            };
            return -1;
        }
        /// <summary>
        /// ger class item from a info key
        /// </summary>
        /// <param name="pInfo"></param>
        /// <returns></returns>
        public AbstractLevel ItemFromInfo(string pInfo)
        {
            AbstractLevel c=null;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].info == pInfo)
                    {
                        c = this[i];
                        i = this.Count;
                    }
                }
            }
            catch { }
                
            return c;
        }
        /// <summary>
        /// get class item from a ID
        /// </summary>
        /// <param name="pID"></param>
        /// <returns></returns>
        public AbstractLevel ItemFromID(long pID)
        {
            AbstractLevel c=null;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == pID)
                    {
                        c = this[i];
                        i = this.Count;
                    }
                }
            }
            catch{}

            return c;
        }
        /// <summary>
        /// return the indec of info key, -1 else
        /// </summary>
        /// <param name="pInfo"></param>
        /// <returns></returns>
        public int searchInfo(string pInfo)
        {
            for (int i = 0; i < this.Count; i++)
            {
                AbstractLevel k = this.Items[i];
                // An item with a null info throws. ItemFromInfo instead compares exactly.
                if (k.info.Equals(pInfo, StringComparison.OrdinalIgnoreCase))
                    return i;
            };
            return -1;
        }
        /// <summary>
        /// calculate first free ID available and return it
        /// </summary>
        /// <returns></returns>
        public long FirstFreeID()
        {
            // Maximum loaded ID plus one. Gaps are not reused, and an empty collection gives 1.
            long nFirstFreeId = 0;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].ID > nFirstFreeId)
                {
                    nFirstFreeId = this[i].ID;
                }
            }
            return nFirstFreeId + 1;
        }
        /// <summary>
        /// raise the progress status
        /// </summary>
        /// <param name="e"></param> 
        protected virtual void OnChange(ProgressStepEventArgs e)
        {
            // Raised only when someone is subscribed; the sender is this collection.
            if (ChangeEvent != null)
                ChangeEvent(this, e);  // raise the event
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using Formula;
using HERO_Utilities;
using System.IO;

namespace Formula
{
        public abstract class AbstractLevel : ICloneable
    {
        public static NumberFormatInfo _nfi;
        /// <summary>
        /// Classe astratta rappresentante uno dei livelli (intermedi o finali) della struttura di un formulario.
        /// Deve essere ereditata dalle classi concrete che rappresentano il singolo livello.
        /// 
        /// Per creare una struttura di livelli e sottolivelli utilizzare la classe LevelsCollection</summary>
        /// <param name="pID">id del livello</param>
        /// <param name="pCode">codice del livello</param>
        /// <param name="pDescription">descrizione del livello</param>
        public AbstractLevel(long pID, string pCode, string pDescription) : this(pID, pCode, pDescription, "", "", "", "",0,"") {}

        /// <summary>
        /// Classe astratta rappresentante uno dei livelli (intermedi o finali) della struttura di un formulario.
        /// Deve essere ereditata dalle classi concrete che rappresentano il singolo livello.
        /// 
        /// Per creare una struttura di livelli e sottolivelli utilizzare la classe LevelsCollection</summary>
        /// <param name="pID">id del livello</param>
        /// <param name="pCode">codice del livello</param>
        /// <param name="pDescription">descrizione del livello</param>
        /// <param name="pExtCode">codice esterno del livello</param>
        /// <param name="pNote1">nota 1</param>
        /// <param name="pNote2">nota 2</param>
        /// <param name="pNote3">nota 3</param>
        /// <param name="pFlags">flags</param>
        public AbstractLevel(long pID, string pCode, string pDescription, string pExtCode, string pNote1, string pNote2, string pNote3, long pFlags, string pBarCode)
        {
            ID = pID;
            code = pCode;
            description = pDescription;
            extCode = pExtCode; 
            note1 = pNote1;
            note2 = pNote2;
            note3 = pNote3;
            barcode=pBarCode;
            flags = pFlags;

            cansAss = new CansAssCollection();
            cansAss.parent = this;
        }
        LevelsCollection _parent;
        public long ID;
        bool _modified;
        string _code;
        string _description;
        string _extCode;
        string _note1;
        string _note2;
        string _note3;
        string _info;
        string _barcode;
        long _flags;
        string _path;
        public CansAssCollection cansAss;
        public string path
        {
            get
            {
                // The path is built bottom-up: each IntermediateLevel ancestor adds "SF<ID>\\" in
                // front, and the DbStructure at the top adds its own root path.
                string path = "SF" + ID.ToString();
                object owner;

                try
                {
                    // With no parent, or a broken chain, the NullReferenceException is caught and
                    // whatever relative part was built so far is returned.
                    owner = _parent.parent;
                    while (owner is IntermediateLevel)             //se e'figlio
                    {
                         path = "SF" + ((IntermediateLevel)owner).ID + "\\" + path;
                         owner = ((IntermediateLevel)owner).parent.parent;
                    }
                    if (owner is DbStructure)
                    {
                        path = ((DbStructure)owner).path + "\\" + path;
                    }
                    return path;
                }
                catch (NullReferenceException e)
                {
                    return path;
                }
            }
            // The setter only stores _path; the getter never reads it and always rebuilds the path
            // from IDs.
            set { _path = value; }
        }
        /// <summary>
        /// metodo per creare una directory vuota
        /// </summary>
        public void CreateEmptyDirectory()
        {
            CreateEmptyDirectory(true);
        }

        #region GESTIONE CLONA LIVELLI
        /// <summary>
        /// metodo per clonare il livello
        /// </summary>
        public void CloneLevel()
        {
            AbstractLevel Livello=null;
            if(this is IntermediateLevel)
            {
                Livello = new IntermediateLevel(parent.FirstFreeID(), "", "");
            }
            else
            {
                Livello = new LastLevel(parent.FirstFreeID(), "", "");
            }

            int i = -1;
            string newCode = code;

            // Looks for a code not used by a sibling: "X" becomes "CopyOf_X", then "Copy(1)Of_X",
            // "Copy(2)Of_X", and so on.
            while (parent.search(newCode) != -1)
            {
                i++;
                if (i == 0)
                {
                    newCode = "CopyOf_" + code;
                }
                else
                {
                    newCode = "Copy(" + i.ToString() + ")Of_" + code;
                }
            }
            string sPath = path;

            
                Livello.code = newCode;
                Livello.description = description;
                Livello.extCode = extCode;
                Livello.note1 = note1;
                // FirstFreeID is read again on each use, so it must return the same value until
                // the new level is added below.
                Livello.path = "SF" + parent.FirstFreeID();

                // This level's folder name "SF<ID>" is cut off; the copied folder is named after the
                // first free ID.
                Utilities.copyDirectory(sPath, sPath.Remove(sPath.Length - ("SF" + ID).Length) + "SF" + parent.FirstFreeID(), true);

                // The level is added before save so that save can resolve the parent's database
                // path.
                _parent.Add(Livello);
                Livello.save();
                // The clone reads its own records from the copied folder, as LoadAll does.
                Livello.cansAss.loadCansAss();
                if (Livello is IntermediateLevel)
                {
                    ((IntermediateLevel)Livello).nextLevels.LoadAll();
                }
                else
                {
                    ((LastLevel)Livello).formulas.loadFormulas();
                }
        }

        /// <summary>
        /// metodo per copiare il livello e i suoi CansAss
        /// </summary>
        public void CopyCansAss()
        {
            globalVariables.GcansAss = new CansAssCollection();
            cansAss.loadCansAss();
            // The global clipboard ends up referencing this level's own collection, not a copy, so
            // later changes to this level's cans assortments also show up in what gets pasted.
            globalVariables.GcansAss = cansAss;
            globalVariables.GcansAss.saveAll();
        }
        /// <summary>
        /// metodo per incollare il livello e i suoi CansAss
        /// </summary>
        public void PasteCansAss()
        {
            List<CansAss> copies = new List<CansAss>();
            for (int i = 0; i < globalVariables.GcansAss.Count; i++)
            {
                CansAss c = globalVariables.GcansAss[i];
                // Each pasted CansAss is a copy, so the two levels do not share objects.
                copies.Add(new CansAss(c.canID, c.baseID, c.cost, c.costByWeight, c.price, c.priceByWeight, c.unitId, c.bfQuantity, c.bfByWeight, c.bfAll, c.fpQuantity, c.fpByWeight, c.fpAll, c.users, c.flags, c.barcode));
            }
            // This level's stored associations are deleted before the copies are pasted.
            cansAss.loadCansAss();
            for (int i = cansAss.Count - 1; i >= 0; i--)
                cansAss.RemoveAt(i);
            foreach (CansAss copy in copies)
                cansAss.Add(copy);
            // Marking them new makes saveAll insert them into this level's database rather than
            // update rows that belong to the source.
            cansAss.setNew(true);
            this.save();
            cansAss.saveAll();
        }
        /// <summary>
        /// metodo per copiare il livello
        /// </summary>
        public void CopyLevel()
        {
            if (this is IntermediateLevel)
            {
                // Only code, description, extCode and note1 are carried over; the other notes,
                // flags, barcode and the contents are not copied.
                globalVariables.GlevelCopy = new IntermediateLevel(parent.FirstFreeID(), this.code,this.description);
            }
            else
            {
                globalVariables.GlevelCopy = new LastLevel(parent.FirstFreeID(), this.code, this.description);
            }

            globalVariables.GlevelCopy.extCode = extCode;
            globalVariables.GlevelCopy.note1 = note1;
            globalVariables.GlevelCopy.path = "SF" + parent.FirstFreeID();
            // The copy keeps the parent of the level it was taken from until PasteLevel adds it to
            // the current level's parent, which may be a different collection.
            globalVariables.GlevelCopy.parent = this.parent;

        }
        /// <summary>
        /// metodo per incollare il livello
        /// </summary>
        public void PasteLevel()
        {
            // The pasted level is numbered in the collection it lands in.
            globalVariables.GlevelCopy.ID = parent.FirstFreeID();
            parent.Add(globalVariables.GlevelCopy);
        }
        #endregion

        public void CreateEmptyDirectory(bool OverwriteIfExists)
        {
            string sPath = this.path;
            string filename="";
            string sourceFile="";

            if (Directory.Exists(sPath))
            {
                if (OverwriteIfExists)
                {
                    // With overwrite the folder is deleted with everything under it, sub-levels
                    // included, before it is recreated.
                    Directory.Delete(sPath, true);
                    Directory.CreateDirectory(sPath);
                }
            }
            else
            {
                Directory.CreateDirectory(sPath);
            }
            // Intermediate collections use a Key.mdb template taken from SFi; last-level
            // collections use Formulas.mdb from SFi\\SFi.
            if (this.parent.IsIntermediateLevelCollection())
            {
                filename = "Key.mdb";
                sourceFile = globalVariables._baseDirectory + "\\" + "SFi" + "\\" + filename;
            }
            else
            {
                filename = "Formulas.mdb";
                sourceFile = globalVariables._baseDirectory + "\\" + "SFi" + "\\" +"SFi"+ "\\" + filename;
            }

            if (File.Exists(sPath + "\\" + filename))
            {
                if (OverwriteIfExists)
                {
                    File.Delete(sPath + "\\" + filename);
                    File.Copy(sourceFile, sPath + "\\" + filename);
                }
            }
            else
            {
                File.Copy(sourceFile, sPath + "\\" + filename);
            }
        }
        public void delete()
        {
            try
            {
                string sql = "DELETE * FROM SF WHERE [ID]=" + this.ID;
                try
                {
                    // Tries Key.mdb first; if that query throws, the database is switched to
                    // Main.mdb and the DELETE is run again below. On success it also runs a second
                    // time against Key.mdb, which deletes nothing more.
                    globalVariables.GdataAccess.setDbPath(this.parent.path + "\\" + "Key.mdb");
                    globalVariables.GdataAccess.eseguiNonQuery(sql);
                }
                catch
                {
                    globalVariables.GdataAccess.setDbPath(this.parent.path + "\\" + "Main.mdb");
                }
                globalVariables.GdataAccess.eseguiNonQuery(sql);
            }
            catch
            {
            }

        }
        /// <summary>
        /// Carica il livello con tutti i dati ad esso associati
        /// </summary>
        public virtual void load()
        {
            if (parent != null)
            {
                if (File.Exists(parent.path + "\\Main.mdb"))
                {
                    globalVariables.GdataAccess.setDbPath(parent.path + "\\Main.mdb");
                }
                else
                {
                    globalVariables.GdataAccess.setDbPath(parent.path + "\\Key.mdb");
                }

                string sql;
                sql = "SELECT DISTINCTROW SF.* FROM SF WHERE ID=" + this.ID;
                WithNullDataReader rs = globalVariables.GdataAccess.restituisciDataReader(sql);
                if (rs.Read())
                {
                    this.ID = rs.GetInt32(0);
                    this._code = rs[1].ToString();
                    this._description = rs[2].ToString();
                    this._extCode = rs[3].ToString();
                    // Index 4 is skipped and note2, note3 and flags are not read back, so they
                    // keep their values in memory.
                    this._note1 = rs[5].ToString();
                    try
                    {
                        _barcode = rs[11].ToString();
                    }
                    catch
                    {
                        _barcode = "";
                        rs.Close();
                        globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [SF] ADD COLUMN [BarCode] NVARCHAR(255)");
                    }
                    
                }
                rs.Close();
            }
        }
        /// <summary>
        /// Controlla in tutte le formule se c'è un colorante e lo cancella
        /// </summary>
        /// <param name="Comp_ID">componente da cancellare</param>
        public void DeleteColorant(long Comp_ID, bool pDelete)
        {
            try
            {
                if (this is LastLevel)
                {
                    RemoveComponent(Comp_ID, pDelete);
                }
                else
                {
                    IntermediateLevel l;
                    l = (IntermediateLevel)this;
                    // Children are loaded first so the walk covers every formula below this level,
                    // at any depth.
                    l.nextLevels.LoadAll();
                    for (int i = 0; i < l.nextLevels.Count; i++)
                    {
                        if (l.nextLevels[i] is LastLevel)
                        {
                            l.nextLevels[i].RemoveComponent(Comp_ID, pDelete);
                        }
                        else
                        {
                            l.nextLevels[i].DeleteColorant(Comp_ID, pDelete);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // throw e rethrows the same exception but resets its stack trace to this point.
                throw e;
            }
        }
        /// <summary>
        /// Controlla in tutte le formule se c'è un colorante e lo cancella
        /// </summary>
        /// <param name="Comp_ID">componente da cancellare</param>
        public void RemoveComponent(long pComp_ID, bool pDelete)
        {
            LastLevel ll;
            ll = (LastLevel) this;
            ll.formulas.loadFormulas();
            for (int i = 0; i < ll.formulas.Count; i++)
            {
                bool ContieneColorante = ExistComp(ll.formulas[i].formula, pComp_ID);
                if (ContieneColorante)
                {
                     if (pDelete)                                                       //cancello tutta la formula
                     {
                         // Removing shifts the later formulas down by one, so i is stepped back to
                         // revisit the same index; the block below then reads the formula that
                         // moved into slot i.
                         ll.formulas.Remove(ll.formulas[i]);
                         i--;
                     }
                }
                // Only reached when the component is kept but removed from the string; with
                // pDelete the whole formula is already gone.
                if (ContieneColorante && !pDelete)                                      //rimuovo il componente e le relative quantita'
                {
                    string[] comp;
                    string formula = ll.formulas[i].formula;
                    // A formula is a flat "id;qty;id;qty;" string, so even indexes are component
                    // ids and the trailing empty element after the last ";" is skipped by stopping
                    // at Length - 1.
                    comp = formula.Split(';');
                    string new_formula = "";
                    int skipQuantity = 0;
                    for (int j = 0; j < comp.Length - 1;j++ )
                    {
                        // When the id matches, skipQuantity is raised so the next element (its
                        // quantity) is dropped too; any other element is copied through unchanged.
                        if (j % 2 == 0 && comp[j] == pComp_ID.ToString())
                            skipQuantity++;
                        else if (skipQuantity > 0)
                        {
                            skipQuantity = 0;
                        }
                        else
                        {
                            new_formula = new_formula + comp[j] + ";";
                            skipQuantity = 0;
                        }
                    }
                    // The rebuilt string keeps the "id;qty;" layout with a trailing ";", so later
                    // Split calls still see an empty last element.
                    ll.formulas[i].formula = new_formula;
                }
            }
            ll.formulas.saveAll();
        }
        /// <summary>
        /// indica se nella stringa c'e il componente
        /// </summary>
        /// <param name="pFormula">formula</param>
        /// <param name="pComp_ID">componente</param>
        /// <returns>true se il componente e nella formula</returns>
        private bool ExistComp(string pFormula, long pComp_ID)
        {
            string[] comp;
            comp = pFormula.Split(';');
            for (int i = 0; i < comp.Length; i++)
            {

                // Only even positions are compared, so a quantity that happens to equal the id as
                // text never counts as a match.
                if (i % 2 == 0)
                {
                    if (comp[i] == pComp_ID.ToString())
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sostituisce il BaseID in tutte le formule di questo livello
        /// </summary>
        /// <param name="pBaseIDold"></param>
        /// <param name="pBaseIDnew"></param>
        /// <param name="pReplaceCansAss"></param>
        public void ReplaceBase_ID(long pBaseIDold, long pBaseIDnew, bool pReplaceFormulas, bool pReplaceCansAss)
        {
            try
            {
                IntermediateLevel il;
                if (pReplaceFormulas)
                {
                    if (this is LastLevel)
                        ReplaceBase_IDfromFormulas(pBaseIDold, pBaseIDnew);
                    else
                    {
                        il = (IntermediateLevel)this;
                        // Cans assortments are replaced for this level and its LastLevel
                        // children; deeper sub-levels are called with the same flag.
                        if (pReplaceCansAss)
                        {
                            il.ReplaceBase_IDfromCansAss(pBaseIDold, pBaseIDnew);
                            il.cansAss.saveAll();
                        }
                        // nextLevels is not loaded here, unlike the other tree walks, so only
                        // children already in memory are visited.
                        for (int i = 0; i < il.nextLevels.Count; i++)
                        {
                            if (il.nextLevels[i] is LastLevel)
                            {
                                LastLevel ll = (LastLevel)il.nextLevels[i];
                                if (pReplaceCansAss)
                                {
                                    ll.ReplaceBase_IDfromCansAss(pBaseIDold, pBaseIDnew);
                                    ll.cansAss.saveAll();
                                }
                                il.nextLevels[i].ReplaceBase_IDfromFormulas(pBaseIDold, pBaseIDnew);
                            }
                            else
                                il.nextLevels[i].ReplaceBase_ID(pBaseIDold, pBaseIDnew, true, pReplaceCansAss);
                        }
                    }
                }
                // For an IntermediateLevel with both flags set, its own cans assortments were
                // already replaced above; this second pass finds nothing left to change but saves
                // again.
                if (pReplaceCansAss)
                {
                    ReplaceBase_IDfromCansAss(pBaseIDold, pBaseIDnew);
                    this.cansAss.saveAll();
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// sostituisce il BaseID in tutte le formule di questo livello
        /// </summary>
        /// <param name="pBaseIDold"></param>
        /// <param name="pBaseIDnew"></param>
        private void ReplaceBase_IDfromFormulas(long pBaseIDold, long pBaseIDnew)
        {
            try
            {
                LastLevel ll = (LastLevel)this;
                // Formulas are not loaded here, so only formulas already in memory are changed and
                // saved.
                for (int j = 0; j < ll.formulas.Count; j++)
                {
                    if (ll.formulas[j].baseId == pBaseIDold)
                        ll.formulas[j].baseId = pBaseIDnew;
                }
                ll.formulas.saveAll();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Moltiplica per il fattore la quantità della base pBaseID. Se pBaseID=-1 viene moltiplicata per il base quantity di ogni formula
        /// </summary>
        /// <param name="pBaseID"></param>
        /// <param name="pFactor"></param>
        public void MoltiplicaBase_qty(long pBaseID, double pFactor)
        {
            if (this is LastLevel)
                LastMoltiplicaBase_qty(pBaseID, pFactor);
            else
            {
                IntermediateLevel il;
                il = (IntermediateLevel)this;
                // As in ReplaceBase_ID, children and formulas are not loaded, so this relies on
                // them already being in memory.
                for (int i = 0; i < il.nextLevels.Count; i++)
                {
                    if (il.nextLevels[i] is LastLevel)
                        il.nextLevels[i].LastMoltiplicaBase_qty(pBaseID, pFactor);
                    else
                        il.nextLevels[i].MoltiplicaBase_qty(pBaseID, pFactor);
                }
            }
        }
        private void LastMoltiplicaBase_qty(long pBaseID, double pFactor)
        {
            try
            {
                LastLevel ll = (LastLevel)this;
                // -1 scales every formula; any other id scales only that base. A factor of 2 turns
                // a base quantity of 500 into 1000.
                if (pBaseID != -1)
                {
                    for (int j = 0; j < ll.formulas.Count; j++)
                    {
                        if (ll.formulas[j].baseId == pBaseID)
                            ll.formulas[j].baseQuantity = ll.formulas[j].baseQuantity * pFactor;
                    }
                }
                else
                {
                    for (int j = 0; j < ll.formulas.Count; j++)
                        ll.formulas[j].baseQuantity = ll.formulas[j].baseQuantity * pFactor;
                }
                ll.formulas.saveAll();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sostituisce il BaseID in tutte i cans assortiment di questo livello
        /// </summary>
        /// <param name="pBaseIDold"></param>
        /// <param name="pBaseIDnew"></param>
        private void ReplaceBase_IDfromCansAss(long pBaseIDold, long pBaseIDnew)
        {
            try
            {
                for (int j = 0; j < cansAss.Count; j++)
                {
                    if (cansAss[j].baseID == pBaseIDold)
                        cansAss[j].baseID = pBaseIDnew;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Cancella una Base da tutte le formule di questo livello
        /// </summary>
        /// <param name="pBaseIDold"></param>
        public void DeleteFromBase_ID(long pBaseID,bool pFormule, bool pCansAss)
        {
            try
            {
                if (pFormule)
                {
                    IntermediateLevel il;
                    if (this is LastLevel)
                        DeleteFormulaFromBase_ID(pBaseID);
                    else
                    {
                        il = (IntermediateLevel)this;
                        il.cansAss.loadCansAss();
                        il.nextLevels.LoadAll();
                        // Cans assortments are changed here and for LastLevel children; deeper
                        // levels are called with the same flag.
                        if (pCansAss)
                        {
                            il.DeleteCansAssFromBase_ID(pBaseID);
                            il.cansAss.saveAll();
                        }
                        for (int i = 0; i < il.nextLevels.Count; i++)
                        {
                            if (il.nextLevels[i] is LastLevel)
                            {
                                LastLevel ll = (LastLevel)il.nextLevels[i];
                                if (pCansAss)
                                {
                                    ll.DeleteCansAssFromBase_ID(pBaseID);
                                    ll.cansAss.saveAll();
                                }
                                il.nextLevels[i].DeleteFormulaFromBase_ID(pBaseID);
                            }
                            else
                                il.nextLevels[i].DeleteFromBase_ID(pBaseID, true, pCansAss);
                        }
                    }
                }
                if (pCansAss)
                {
                    DeleteCansAssFromBase_ID(pBaseID);
                    this.cansAss.saveAll();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Cancella una Base da tutte le formule di questo livello
        /// </summary>
        /// <param name="pBaseIDold"></param>
        private void DeleteFormulaFromBase_ID(long pBaseID)
        {
            try
            {
                LastLevel ll = (LastLevel)this;
                ll.formulas.loadFormulas();
                // Walks backwards so that RemoveAt does not shift formulas not yet checked.
                for (int j = ll.formulas.Count; j > 0; j--)
                {
                    if (ll.formulas[j - 1].baseId == pBaseID)
                    {
                        ll.formulas.RemoveAt(j - 1);
                    }
                }
                ll.formulas.saveAll();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Cancella una Base da tutte i cansAss di questo livello
        /// </summary>
        /// <param name="pBaseIDold"></param>
        private void DeleteCansAssFromBase_ID(long pBaseID)
        {
            try
            {
                // Backwards for the same reason: removing an entry would otherwise skip the one
                // after it.
                for (int j = cansAss.Count - 1; j >= 0; j--)
                {
                    if (cansAss[j].baseID == pBaseID)
                        cansAss.RemoveAt(j);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        
        /// <summary>
        /// controlla se la somma delle quantita' dei componenti in pComponents e' 100%
        /// </summary>
        /// <param name="pComponents">components da controllare</param>
        /// <returns></returns>
        public static bool validaComponenti(List<Component_Qta> pComponents)
        {
            double somma = 0D;
            for(int i=0; i< pComponents.Count; i++)
            {
                somma = somma + pComponents[i].comp_Qta;
            }
            // Rounded, so that sums like 33.3 + 33.3 + 33.4 pass despite floating point.
            if(Math.Round(somma, 6) == 100)
            {
                return true;
            } else {
                return false;
            }
        }
        /// <summary>
        /// Controlla in tutte le formule se c'è un dato comp (IDoldComp) e lo modifica (vedi rewriteFormula).
        /// </summary>
        /// <param name="pFactor">fattore di moltiplicazione da applicare alle qta inserite (è il valore da togliere dal comp)</param>
        /// <param name="pBase_ID">se<0 toglie la comp solo da quella base</param>
        public void ReplaceComponent(double pFactor, long IDoldComp, List<Component_Qta> pComponents,long pBase_ID)
        {
            try
            {
                if (this is LastLevel)
                {
                    rewriteFormula(pFactor, IDoldComp, pComponents, pBase_ID);
                }
                else
                {
                    IntermediateLevel l;
                    l = (IntermediateLevel)this;
                    l.nextLevels.LoadAll();
                    for (int i = 0; i < l.nextLevels.Count; i++)
                    {
                        if (l.nextLevels[i] is LastLevel)
                        {
                            l.nextLevels[i].rewriteFormula(pFactor, IDoldComp, pComponents, pBase_ID);
                        }
                        else
                        {
                            l.nextLevels[i].ReplaceComponent(pFactor, IDoldComp, pComponents, pBase_ID);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Controlla in tutte le formule se c'è un dato comp (IDoldComp) e lo modifica (vedi rewriteFormula).
        /// </summary>
        /// <param name="pFactor">fattore di moltiplicazione da applicare alle qta inserite (è il valore da togliere dal comp)</param>
        /// <param name="pBase_ID">se<0 toglie la comp solo da quella base</param>
        public void ReplaceComponent(long IDoldComp, List<Component_Qta> pComponents)
        {
            this.ReplaceComponent(1, IDoldComp, pComponents, -1);
        }
        /// <summary>
        /// Controlla in tutte le formule se c'è un dato comp (IDoldComp) e lo modifica (vedi rewriteFormula).
        /// </summary>
        /// <param name="pFactor">fattore di moltiplicazione da applicare alle qta inserite (è il valore da togliere dal comp)</param>
        /// <param name="pBase_ID">se<0 toglie la comp solo da quella base</param>
        public void ReplaceComponent(double pFactor, long IDoldComp, List<Component_Qta> pComponents)
        {
            this.ReplaceComponent(pFactor, IDoldComp, pComponents, -1);
        }
        /// <summary>
        /// Controlla in tutte le formule se c'è un dato comp (IDoldComp) e lo modifica (vedi rewriteFormula).
        /// </summary>
        /// <param name="pFactor">fattore di moltiplicazione da applicare alle qta inserite (è il valore da togliere dal comp)</param>
        /// <param name="pBase_ID">se<0 toglie la comp solo da quella base</param>
        public void ReplaceComponent(long IDoldComp, List<Component_Qta> pComponents,long pBase_ID)
        {
            this.ReplaceComponent(1, IDoldComp, pComponents, pBase_ID);
        }
        /// <summary>
        /// Modifica la formula pFormula aggiornando le quantita' 
        /// </summary>
        /// <param name="pFactor">fattore di moltiplicazione da applicare alle qta inserite (è il valore da togliere dal comp)</param>
        /// <param name="pBase_ID">se<0 toglie la comp solo da quella base</param>
        private void rewriteFormula(double pFactor, long IDoldComp, List<Component_Qta> pComponents,long pBase_ID)
        {
            try
            {
                string formula;
                LastLevel ll = (LastLevel)this;
                ll.formulas.loadFormulas();
                for (int i = 0; i < ll.formulas.Count; i++)
                {
                    // Here any pBase_ID of 0 or more filters by base, unlike AddComp_Last, which
                    // needs more than 0; only a negative value applies to every formula.
                    if (pBase_ID >= 0)
                    {
                        if (ll.formulas[i].baseId == pBase_ID)
                        {
                            formula = ll.formulas[i].formula;
                            ll.formulas[i].formula = this.GetNewFormula(formula, pFactor, IDoldComp, pComponents);
                        }
                    }
                    else
                    {
                        formula = ll.formulas[i].formula;
                        ll.formulas[i].formula = this.GetNewFormula(formula, pFactor, IDoldComp, pComponents);
                    }
                }
                ll.formulas.saveAll();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private string GetNewFormula(string sFormula, double pFactor, long IDoldComp, List<Component_Qta> pComponents)
        {
            string[] components;
            string newFormula = "";
            double QuantitaDaTogliere;

            try
            {
                _nfi = new NumberFormatInfo();
                _nfi.NumberDecimalSeparator = ".";
                 
                components = sFormula.Split(';');

                //ciclo per ricostruire la formula togliendo da essa l'elemento (IDoldComp)
                for (int j = 0; j < components.Length - 1; j++)
                {
                    
                    if (j % 2 == 0)
                    {
                        if (components[j] == IDoldComp.ToString())
                        {
                            //se il comp e' quello da togliere prende la percentuale e la divide per il numero di comp per cui
                            //quella percentuale.
                            QuantitaDaTogliere = Double.Parse(components[j + 1].Replace(",", "."), _nfi) * pFactor;
                            for (int i = 0; i < pComponents.Count; i++)
                            {
                                // Each replacement gets its share of the removed quantity: with 30
                                // removed and a replacement at 40 (percent), it receives 40 * 30 /
                                // 100 = 12. The shares only add back to the removed amount when
                                // the replacement percentages sum to 100, which validaComponenti
                                // checks.
                                newFormula = newFormula + pComponents[i].comp_ID + ";" + (pComponents[i].comp_Qta * QuantitaDaTogliere / 100) + ";";
                            }
                        }
                        else
                        {
                            // Components other than IDoldComp are copied as they are, quantity
                            // text included.
                            newFormula = newFormula + components[j] + ";" + components[j + 1] + ";";
                        }
                    }
                }
                // Replacements may repeat ids already in the formula, so duplicates are merged
                // here.
                return correggiFormula(newFormula);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Ordina i componenti dal formato formatoAlfabetico al formatoStandard
        /// </summary>
        /// <param name="pFormula">Stringa contenente i componenti in formatoAlfabetico</param>
        /// <returns>Stringa contenente i componenti in formatoStandard</returns>
        public string correggiFormula(string pFormula)
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            Component_Qta cq = new Component_Qta();
            Component_Qta cqsearch = null;
            bool Agg = true;
            List<Component_Qta> Components =new List<Component_Qta>();
            string[]  comp = pFormula.Split(';');
            // Walks "id;qty" pairs; cq holds the pair being built and Agg says whether cq still
            // has to be added to the list.
            for (int i = 0; i < comp.Length - 1; i++)
            {
                if (i % 2 == 0)
                {
                    cq.comp_ID = long.Parse(comp[i]);
                }
                else
                {
                    // Quantities are added to cq rather than assigned, so when cq is an entry
                    // found again for a repeated id, its earlier quantity is kept and the new one
                    // is summed into it.
                    cq.comp_Qta = cq.comp_Qta + double.Parse(comp[i].Replace(",", "."), nfi);
                    if(Agg==true)
                    {
                        Components.Add(cq);
                        Agg=false;
                    }
                    try
                    {
                    // Looks ahead at the next id; on the last pair comp[i + 1] is the empty
                    // trailing element, long.Parse throws and the loop ends.
                    cqsearch=search(long.Parse(comp[i + 1]), Components);
                    }
                      catch
                    {
                        break;
                    }
                    if (cqsearch == null)
                    {
                    if(Agg==true) Components.Add(cq);
                    cq=new Component_Qta();
                    Agg=true;
                    }
                    else
                    {
                        // The next id is already in the list, so its entry is taken out and
                        // becomes cq again; the next quantity is summed into it and it is added
                        // back at the end. For "5;10;7;2;5;3;" the result is "5;13;7;2;", where id
                        // 5 moves to the end.
                        cq = cqsearch;
                        Components.Remove(cq);
                        Agg = true;
                    }
                }
            }
            string temp = "";
            for (int i = 0; i < Components.Count; i++)
            {
                // Quantities are written with the current culture's ToString, so the decimal
                // separator depends on the machine.
                temp = temp + Components[i].comp_ID + ";" + Components[i].comp_Qta + ";";
            }
            return temp;
        }

        /// <summary>
        /// ricarca all'interno dell'array params il componente comp_ID ritornando null se non lo trova
        /// </summary>
        /// <param name="comp_ID">componente da cercare</param>
        /// <param name="components">array dove cercare</param>
        /// <returns>null se non trova il componente altrimenti il componente</returns>
        public Component_Qta search(long comp_ID, List<Component_Qta> Components)
        {
            for (int i = 0; i < Components.Count; i++)
            {
                if (Components[i].comp_ID == comp_ID)
                {
                    return Components[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Controlla in tutte le formule se non c'è il componente pComp_ID e lo aggiunge (vedi AddComp_Last).
        /// </summary>
        /// <param name="pFactor">fattore di moltiplicazione da applicare alle qta inserite</param>
        /// <param name="pComp_ID">comp da aggiungere</param>
        public void AddComponent(double pFactor, long pComp_ID,long pBase_ID)
        {
            try
            {
                if (this is LastLevel)
                {
                    this.AddComp_Last(pFactor, pComp_ID,pBase_ID);
                }
                else
                {
                    IntermediateLevel l;
                    l = (IntermediateLevel)this;
                    // Calls load rather than LoadAll, unlike the other tree walks; what that
                    // difference covers is decided by LevelsCollection.
                    l.nextLevels.load();
                    for (int i = 0; i < l.nextLevels.Count; i++)
                    {
                        if (l.nextLevels[i] is LastLevel)
                        {
                            l.nextLevels[i].AddComp_Last(pFactor, pComp_ID, pBase_ID);
                        }
                        else
                        {
                            l.nextLevels[i].AddComponent(pFactor, pComp_ID, pBase_ID);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        private void AddComp_Last(double pFactor, long pComp_ID, long pBase_ID)
        {
            LastLevel ll;
            ll = (LastLevel)this;
            ll.formulas.loadFormulas();
            for (int i = 0; i < ll.formulas.Count; i++)
            {
                // Only ids above zero filter by base; 0 or -1 applies the component to every
                // formula.
                if (pBase_ID > 0)
                {
                    if (ll.formulas[i].baseId == pBase_ID)
                    {
                        // The added quantity scales with the formula's base quantity: a base
                        // quantity of 1000 and pFactor 0.5 give 1000 * 0.5 / 100 = 5.
                        ll.formulas[i].formula = ll.formulas[i].formula + pComp_ID.ToString() + ";" + ((ll.formulas[i].baseQuantity * pFactor) / 100).ToString() + ";";
                    }
                }
                else
                {
                    ll.formulas[i].formula = ll.formulas[i].formula + pComp_ID.ToString() + ";" + ((ll.formulas[i].baseQuantity * pFactor) / 100).ToString() + ";";
                }
                // Merged straight away, so adding a component the formula already has sums the
                // quantities instead of leaving a duplicate pair.
                ll.formulas[i].formula = correggiFormula(ll.formulas[i].formula);

            }
            ll.formulas.saveAll();
        }
        public void AddComponent(double pFactor, long pComp_ID)
        {
            this.AddComponent(pFactor, pComp_ID,-1);
        }

        public virtual void save()
        {
            // Without the Tintometro license flag the barcode is blanked before every save, so it
            // is never stored.
            if(!globalVariables.Glicense.GetFlag(HERO_License.SoftwareLicenses.E_TintWiseLabLicenseFlags.Tintometro))
            {
                _barcode = "";
            }

            // Main.mdb is preferred if present; otherwise the parent's Key.mdb holds the SF table.
            if (File.Exists(this.parent.path + "\\" + "Main.mdb"))
                globalVariables.GdataAccess.setDbPath(this.parent.path + "\\" + "Main.mdb");
            else
                globalVariables.GdataAccess.setDbPath(this.parent.path + "\\" + "Key.mdb");

            // An existing row is detected by its ID, whatever its Code holds.
            object check_id = globalVariables.GdataAccess.eseguiScalare("SELECT Code FROM SF WHERE ID=" + this.ID);
            if (check_id != null)
            {
                globalVariables.GdataAccess.eseguiNonQuery("UPDATE SF SET [ID]=" + this.ID +
                                                                            ", [Code]='" + this.code.Replace("'", "''") +
                                                                            "', [Description]='" + this.description.Replace("'", "''") +
                                                                            "', [Path]='SF" + this.ID +
                                                                            "', [Ext_Code]='" + this.extCode.Replace("'", "''") +
                                                                            "', [Note1]='" + this.note1.Replace("'", "''") +
                                                                            "', [Note2]='" + this.note2.Replace("'", "''") +
                                                                            "', [Note3]='" + this.note3.Replace("'", "''") +
                                                                            "', [Flags]='" + this.flags + 
                                                                            "', [BarCode]='" + this.barcode.Replace("'", "''") + 
                                                                            "' WHERE [ID]=" + this.ID);
            }
            else
            {
                globalVariables.GdataAccess.eseguiNonQuery("INSERT INTO SF (ID, Code, Description, Path, Ext_Code, Note1, Note2, Note3, Flags, BarCode) VALUES (" + 
                                                                            this.ID + ", '" +
                                                                            this.code.Replace("'", "''") + "', '" +
                                                                            this.description.Replace("'", "''") + "', 'SF" + this.ID + "', '" +
                                                                            this.extCode.Replace("'", "''") + "', '" +
                                                                            this.note1.Replace("'", "''") + "', '" +
                                                                            this.note2.Replace("'", "''") + "', '" +
                                                                            this.note3.Replace("'", "''") + "', '" +
                                                                            this.flags + "', '" +
                                                                            this.barcode.Replace("'", "''") + "');");
            }
        }

        #region Properties
        public LevelsCollection parent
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
        public string code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        public bool modified
        {
            set
            {
                _modified = value;
            }
            get
            {
                return _modified;
            }
        }
        public string extCode
        {
            get { return _extCode; }
            set { _extCode = value; }
        }
        public string note1
        {
            get { return _note1; }
            set {_note1 = value; }
        }
        public string note2
        {
            get { return _note2; }
            set { _note2 = value; }
        }
        public string note3
        {
            get { return _note3; }
            set { _note3 = value; }
        }
        public string barcode
        {
            get { return _barcode; }
            set { _barcode = value; }
        }
        public long flags
        {
            get { return _flags; }
            set { _flags = value; }
        }
        public string info
        {
            get { return _info; }
            set { _info = value; }
        }
        #endregion

        #region Implementation of ICloneable
        public object Clone()
        {
            // Shallow copy: the clone shares the same cansAss, parent and child collections as the
            // original.
            return this.MemberwiseClone();
        }
        #endregion
    }
    public class IntermediateLevel : AbstractLevel
    {
        public LevelsCollection nextLevels;        //riferimento a LevelsCollection contenente i level intermedi o finali figli

        public IntermediateLevel(long pID, string pCode, string pDescription) : this(pID, pCode, pDescription, "", "", "", "",0,"") {}
        //rappresenta un Intermediate Level che puo avere < nextLevels > figli intermedi o finali
        public IntermediateLevel(long pID, string pCode, string pDescription, string pExtCode, string pNote1, string pNote2, string pNote3,long pFlags, string pBarCode)
            : base(pID, pCode, pDescription, pExtCode, pNote1, pNote2, pNote3, pFlags,pBarCode)
        {
            nextLevels = new LevelsCollection(this);
        }
        #region IMPOSTAZIONE DEI CANS ASSORTMENT
        /// <summary>
        /// Sposta tutti i CansAss suo subLevel
        /// </summary>
        public void MoveNextLevelsCansAss()
        {
        try
            {
            nextLevels.load();
            if (nextLevels.Count > 0)
                {
                this.cansAss.loadCansAss();

                CansAssCollection canTemp = null;
                for (int i = 0; i < nextLevels.Count; i++)
                {
                    nextLevels[i].cansAss.loadCansAss();
                    canTemp = nextLevels[i].cansAss;
                    // Walks each child's list backwards; each item is deleted from the child's
                    // database before it joins this level, and the items end up in reverse order.
                    for (int j = canTemp.Count-1; j >= 0; j--)
                    {
                        CansAss moved = canTemp[j];
                        canTemp.RemoveAt(j);
                        cansAss.Add(moved);
                        // Marked new so they are inserted into this level's database instead of
                        // updating the child's rows.
                        cansAss[cansAss.Count-1].setNew(true);
                    }
                }
                cansAss.validate(true);
                cansAss.saveAll();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public override void load()
        {
            base.load();
            cansAss.loadCansAss();
        }
        public void LoadForPlugin()
        {
            nextLevels.load();
            cansAss.loadCansAss();
        }

        public void saveAll()
        {

            // The database is removed and the SFi template copied in, so the level and its child
            // rows are rewritten from empty.
            if (File.Exists(this.path + "\\" + "Key.mdb"))
                File.Delete(this.path + "\\" + "Key.mdb");

            string baseFile = globalVariables._baseDirectory + "\\SFi";
            // Without overwrite, other files already in the folder are kept.
            Utilities.copyDirectory(baseFile, path, false);

            base.save();
            
                globalVariables.GdataAccess.setDbPath(path + "\\" + "Key.mdb");
                // Everything is saved as new since the database was just recreated.
                cansAss.saveAllAsNew();
                nextLevels.save();
        }
        #endregion
    }
    public class LastLevel : AbstractLevel
    {
        public FormulasCollection formulas;         //refernce a FormulasCollection contenente le formule relative a questo LastLevel
        //rappresenta un Last Level puo avere < Formulas.Count > formule
        public LastLevel(long pID, string pCode, string pDescription) : this(pID, pCode, pDescription, "", "", "", "",0,"") {}
        public LastLevel(long pID, string pCode, string pDescription, string pExtCode, string pNote1, string pNote2, string pNote3,long pFlags, string pBarCode) : base(pID,pCode,pDescription,pExtCode, pNote1, pNote2, pNote3,pFlags,pBarCode)
        {
            formulas = new FormulasCollection(this);
        }
        #region IMPOSTAZIONE DELLE FORMULE
        /// <summary>
        /// copia le formule
        /// </summary>
        public void copyFormule()
        {
            globalVariables.GFormuleColl = new FormulasCollection();
            this.formulas.loadFormulas();
            // As with cans assortments, the clipboard becomes this level's own collection, not a
            // copy.
            globalVariables.GFormuleColl = this.formulas;
            this.formulas.saveAll();
        }
        public void pasteFormule()
        {
            // Clearing before loading suggests loadFormulas appends, so this avoids duplicates;
            // the pasted formulas are added on top of the reloaded ones.
            this.formulas.Clear();
            this.formulas.loadFormulas();
            // The clipboard may be this very collection, so only the formulas it holds now are
            // pasted.
            int count = globalVariables.GFormuleColl.Count;
            for (int i = 0; i < count; i++)
            {
                Formula Formula1 = new Formula();
                // Each pasted formula gets a fresh ID from this collection, so it does not clash
                // with existing formulas.
                Formula1.ID = this.formulas.FirstFreeID();
                Formula1.baseByWeight = globalVariables.GFormuleColl[i].baseByWeight;
                Formula1.baseId = globalVariables.GFormuleColl[i].baseId;
                Formula1.baseQuantity = globalVariables.GFormuleColl[i].baseQuantity;
                Formula1.canId = globalVariables.GFormuleColl[i].canId;
                Formula1.color = globalVariables.GFormuleColl[i].color;
                Formula1.cost = globalVariables.GFormuleColl[i].cost;
                Formula1.costByWeight = globalVariables.GFormuleColl[i].costByWeight;
                Formula1.date = globalVariables.GFormuleColl[i].date;
                Formula1.extCode = globalVariables.GFormuleColl[i].extCode;
                Formula1.flags = globalVariables.GFormuleColl[i].flags;
                Formula1.formula = globalVariables.GFormuleColl[i].formula;
                Formula1.formulaByWeight = globalVariables.GFormuleColl[i].formulaByWeight;
                Formula1.key1 = globalVariables.GFormuleColl[i].key1;
                Formula1.key2 = globalVariables.GFormuleColl[i].key2;
                Formula1.key3 = globalVariables.GFormuleColl[i].key3;
                Formula1.kind = globalVariables.GFormuleColl[i].kind;
                Formula1.note1 = globalVariables.GFormuleColl[i].note1;
                Formula1.note2 = globalVariables.GFormuleColl[i].note2;
                Formula1.note3 = globalVariables.GFormuleColl[i].note3;
                Formula1.price = globalVariables.GFormuleColl[i].price;
                Formula1.priceByWeight = globalVariables.GFormuleColl[i].priceByWeight;
                Formula1.sw = globalVariables.GFormuleColl[i].sw;
                Formula1.unitId = globalVariables.GFormuleColl[i].unitId;
                Formula1.users = globalVariables.GFormuleColl[i].users;

                this.formulas.Add(Formula1);
                Formula1.save();
            }
            // The formulas were saved one by one; the level record itself is then saved.
            this.save();
        }
        public void LoadForPlugin()
        {
            cansAss.loadCansAss();
        }
        public override void load()
        {
            base.load();
            cansAss.loadCansAss();
            formulas.loadFormulas();
        }
        public void saveAll()
        {

            // Same rebuild as the intermediate saveAll but with the Formulas.mdb template from
            // SFi\\SFi; cans assortments and formulas are both written as new.
            if (File.Exists(this.path + "\\" + "Formulas.mdb"))
                File.Delete(this.path + "\\" + "Formulas.mdb");

            string baseFile = globalVariables._baseDirectory + "\\SFi\\SFi";
            Utilities.copyDirectory(baseFile, path, false);

            base.save();
            globalVariables.GdataAccess.setDbPath(path + "\\" + "Formulas.mdb");
            cansAss.saveAllAsNew();
            formulas.saveAllAsNew();
        }
        #endregion

    }
}

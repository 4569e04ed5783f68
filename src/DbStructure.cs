/*
 * Holds a formula database in memory (bases, components, cans, config and a tree of levels),
 * writes it back to a folder of Access databases, and exports it to a spreadsheet. Saving rebuilds
 * the destination from templates in the application base directory. Main.mdb receives the flat
 * collections, then saveSFAndCreateDirs walks the level tree and creates one SF folder per level,
 * with a Key.mdb for intermediate levels and a Formulas.mdb for last levels. Every database write
 * goes through the shared globalVariables.GdataAccess, whose path is switched before each batch,
 * so the order of setDbPath and save calls matters. ExportOnStandardHERO runs the sheet writers in
 * a fixed order and stops at the first failure, each writer acting only while eseguiWriteExcel is
 * true. Progress is reported through the ProgressBarUpdateSave and WriteExcel events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms ;
using System.IO;
using HERO_UnitText;
using HERO_Utilities;
using System.Drawing;

namespace Formula
{
    public class DbStructure
    {
        #region Progressbar Update Event

        /// <summary>
        /// Multicast delegate behind ProgressBarUpdateSave; it is null while nobody subscribes,
        /// which OnProgressBarUpdateSave checks before raising it.
        /// </summary>
        private ProgressBarUpdateEvent _progressBarUpdateSave ;
        /// <summary>
        /// Running percentage for the current save: reset to 0 by saveAll, raised to 1, then
        /// increased once per top-level level and capped at 100.
        /// </summary>
        private float _ProgressBarValuePercSave = 0;
        /// <summary>
        /// Percentage added for each top-level level; saveAll computes it before the level walk
        /// starts.
        /// </summary>
        private float _ProgressBarIncrement;

        public event ProgressBarUpdateEvent ProgressBarUpdateSave
        {
            add
            {
                _progressBarUpdateSave += value;
            }
            remove
            {
                _progressBarUpdateSave -= value;
            }
        }

        /// <summary>
        /// Raises the save progress event with this structure as sender, a value from 0 to 100 and
        /// the event type; with no subscribers nothing happens.
        /// </summary>
        protected virtual void OnProgressBarUpdateSave(float pValue, PluginProgressBarEventType pType)
        {
            if (_progressBarUpdateSave != null)
            {
                _progressBarUpdateSave(this, pValue, pType);
            }
        }

        #endregion

        #region WriteExcel Event

        private WriteExcelEventHandler _writeExcel;
        /// <summary>
        /// Gate for every sheet writer below: while it is false they write nothing. It is public
        /// and is read again after each WriteExcel event, so a subscriber can set it to false to
        /// stop WriteFormulasOnStandardHERO before the next top-level level.
        /// </summary>
        public bool eseguiWriteExcel = false;

        public event WriteExcelEventHandler WriteExcel
        {
            add
            {
                _writeExcel += value;
            }
            remove
            {
                _writeExcel -= value;
            }
        }

        /// <summary>
        /// Raises WriteExcel with this as sender; the export calls it once per top-level level and
        /// once per formula, each time with a percentage Step.
        /// </summary>
        protected virtual void OnWriteExcel(WriteExcelEventArgs e)
        {
            if (_writeExcel != null)
            {
                _writeExcel(this, e);
            }
        }

        #endregion

        #region Declarations

        /// <summary>
        /// La directory di base dell'applicativo
        /// </summary>
        private string _baseDirectory;

        /// <summary>
        /// Il percorso su cui è salvata la struttura di Database
        /// </summary>
        private string _path;

        /// <summary>
        /// La base Collection
        /// </summary>
        private BasesCollection _bases;

        /// <summary>
        /// La Components Collection
        /// </summary>
        private ComponentsCollection _components;

        /// <summary>
        /// La Cans Collection
        /// </summary>
        private CansCollection _cans;

        /// <summary>
        /// La Config Collection
        /// </summary>
        private Config _config;

        /// <summary>
        /// Il primo livello di SF
        /// </summary>
        private LevelsCollection _firstLevels;

        /// <summary>
        /// Number format whose decimal separator is '.'. Quantities first have ',' turned into '.'
        /// and are then parsed with this format, so '3,5' and '3.5' both read as 3.5 whatever the
        /// machine culture is.
        /// </summary>
        private System.Globalization.NumberFormatInfo _nfi = new System.Globalization.NumberFormatInfo();

        #endregion

        /// <summary>
        /// Builds empty collections and gives each one a back-reference to this structure; nothing
        /// is read until LoadForPlugin or loadAll runs. The base directory comes from
        /// globalVariables and holds the templates Main.mdb, SFi and SFi\SFi that saving copies.
        /// </summary>
        public DbStructure(string path)
        {
            _nfi.NumberDecimalSeparator = "."; 
            _baseDirectory = globalVariables._baseDirectory;
            _path = path;
            _bases = new BasesCollection();
            _bases.parent = this;
            _components = new ComponentsCollection();
            _components.parent = this;
            _cans = new CansCollection();
            _cans.parent = this;
            _config = new Config();
            _config.parent = this;
            _firstLevels = new LevelsCollection(this);
        }

        #region Proprietà
        /// <summary>
        /// Restituisce o imposta il percorso fisico su cui è salvata la struttura di database
        /// </summary>
        public string path
        {
            get { return _path ; }
            set { _path = value ; }
        }

           /// <summary>
        /// Restituisce la Base Collection
        /// </summary>
        public BasesCollection bases
        {
            get { return _bases; }
        }

        /// <summary>
        /// Restituisce la Components Collection
        /// </summary>
        public ComponentsCollection components
        {
            get { return _components; }
        }

        /// <summary>
        /// Restituisce la Cans Collection
        /// </summary>
        public CansCollection cans
        {
            get { return _cans; }
        }

        /// <summary>
        /// Restituisce la Config Collection
        /// </summary>
        public Config config
        {
            get { return _config; }
        }

        /// <summary>
        /// Restituisce la LevelsCollection al primo Livello
        /// </summary>
        public LevelsCollection firstLevels
        {
            get { return _firstLevels; }
        }
        #endregion

        #region Metodi di salvataggio

        /// <summary>
        /// Carica Le collection in Memoria
        /// </summary>
        public void LoadForPlugin()
        {
            // Loads the same collections as loadAll, except that the level tree is loaded through
            // load rather than LoadAll.
            bases.loadBases();
            cans.loadCans();
            components.loadComponents();
            config.load();
            firstLevels.load();
        }

        /// <summary>
        /// Salva l'intera Struttura su db
        /// </summary>
        public void saveAll()
        {
            // Saves in place with no original database, so every level is rebuilt from memory
            // rather than copied.
            saveAll("",path);
        }

        /// <summary>
        /// Saves to another folder, again with no original database, so every level is rebuilt.
        /// </summary>
        public void saveAll(string pPathDestination)
        {
            saveAll("",pPathDestination);
        }

        /// <summary>
        /// Salva l'intera struttura su Db
        /// </summary>
        public void saveAll(string pPathDBoriginal, string pPathDBDestination)
        {
            // Progress starts at 0, and the event fires at once so a listener sees the save begin.
            _ProgressBarValuePercSave = 0;
            OnProgressBarUpdateSave (0,PluginProgressBarEventType.Saving);
            try
            {
                // ************************
                // Se cambiato percorso rimuovo il vecchio download e ne creo uno nuovo
                // Quando salvo le formule su un'altra DB distruggo lo zip vecchio e lo creo nuovo
                // ************************
                _path = pPathDBDestination;
                // Clears the destination before rebuilding it: the old Main.mdb goes, and so does
                // every direct subdirectory that holds a Formulas.mdb or a Key.mdb. A destination
                // that does not exist yet makes GetDirectories throw DirectoryNotFoundException;
                // that exception is ignored, and the folder is created just below.
                if (File.Exists(_path + @"\Main.mdb"))
                    File.Delete (_path + @"\Main.mdb");
                string[] paths = Directory.GetDirectories(_path);
                foreach(string dir in paths)
                {
                    if (File.Exists(dir + @"\Formulas.mdb") || File.Exists(dir + @"\Key.mdb"))
                        Directory.Delete(dir, true);
                }
            }
            catch (DirectoryNotFoundException) { }
            // Creates the folder when the catch above skipped it and does nothing when it already
            // exists; the old Main.mdb was deleted above, so the copy without overwrite meets no
            // existing file.
            Directory.CreateDirectory(_path);
            //su questa directory ci sono proprio i db Vuoti senza formule e senza nulla
            File.Copy(_baseDirectory + @"\Main.mdb", _path + @"\Main.mdb");
            // Points the shared data access at the new Main.mdb. Bases, components, cans and
            // config below are all written there, so these saves must stay before
            // saveSFAndCreateDirs, which moves the path to the level databases.
            globalVariables.GdataAccess.setDbPath(_path + @"\Main.mdb"); 
            // Each item is flagged new before its collection saves, because the target is a fresh
            // copy of the empty template; the same pattern repeats for components, cans and
            // config.
            for (int el = 0; el < _bases.Count; el++)
            {
                _bases[el].setNew(true);
            }
            _bases.saveAll();
            for (int el = 0; el < _components.Count; el++)
            {
                _components[el].setNew(true);
            }        
            _components.saveAll();
            for (int el = 0; el < _cans.Count; el++)
            {
                _cans[el].setNew(true);
            }
            _cans.saveAll();
            _config.setNew(true);
            _config.save();
            
            // Integer division: 100 / Count truncates before the result is stored as a float, so 3
            // top-level levels give 33 per level and the bar tops out at 1 + 99 = 100, while 7
            // levels give 14 each and end at 99. With no top-level levels there is nothing to step.
            _ProgressBarIncrement = 100 / Math.Max(firstLevels.Count, 1);
            _ProgressBarValuePercSave++;
            // The walk starts at the root folder with the top-level levels and passes the original
            // database path down unchanged.
            saveSFAndCreateDirs(_path, _firstLevels, pPathDBoriginal);
            // Ends the bar at 100 even when the per-level steps stop short of it.
            OnProgressBarUpdateSave(100, PluginProgressBarEventType.Saving);
        }

    
        /// <summary>
        /// Salva Tutte Le Levels Collection e crea le directories corrispondenti copiando le directories dalla base
        /// </summary>
        /// <param name="pDestination">La directory di destinazione</param>
        /// <param name="pLevels">La collection dei Livelli</param>
        private void saveSFAndCreateDirs(string pDestination, LevelsCollection pLevels, string pPathDBoriginal)
        {
            if (pLevels.Count > 0)
            {
                foreach (AbstractLevel level in pLevels)
                {
                    // Each level gets a folder named SF plus its ID under its parent's folder;
                    // level 5 at the root lands in root\SF5, and its child 12 lands in
                    // root\SF5\SF12.
                    string pathDestination = pDestination + @"\SF" + level.ID;
                    // Intermediate levels take the SFi template and last levels the nested SFi\SFi
                    // one; copying without overwrite keeps any file already present in the
                    // destination.
                    string directorySF = _baseDirectory + (level is IntermediateLevel ? @"\SFi" : @"\SFi\SFi");
                    Utilities.copyDirectory(directorySF, pathDestination, false);  //false dice di non sovrascrivere
                    // The SF row goes into the parent's database: level.save picks Main.mdb at the
                    // root and the parent level's Key.mdb below it.
                    level.save();
                    
                    // Either rebuilds the level's own database from memory or copies its folder
                    // from the original database. With no original path every level is rebuilt;
                    // with one, only modified levels are rebuilt and the others are copied as they
                    // are.
                    if (pPathDBoriginal == "" || level.modified )  // SE non c'è dblocazione oppure il livello stato modificato (anche se proviene da un db remoto.. cambiano i riferimenti.. vedi write macro)
                    {
                        if (level is IntermediateLevel)
                        {
                            // From here the shared path points at this level's Key.mdb, so the
                            // associated cans are written there; the recursive call then uses this
                            // folder as the parent of the next levels.
                            globalVariables.GdataAccess.setDbPath(pathDestination + @"\Key.mdb");
                            IntermediateLevel lev = (IntermediateLevel)level;
                            for (int el = 0; el < level.cansAss.Count; el++)
                            {
                                level.cansAss[el].setNew(true);
                            }
                            level.cansAss.saveAll();
                            // Recursion goes down only through rebuilt intermediate levels; the
                            // children of a copied level are not visited.
                            saveSFAndCreateDirs(pathDestination, lev.nextLevels,pPathDBoriginal);
                        }
                        else
                        {
                            // A last level keeps both its associated cans and its formulas in its
                            // Formulas.mdb, and each item is flagged new because the template is
                            // empty.
                            globalVariables.GdataAccess.setDbPath(pathDestination + @"\Formulas.mdb");
                            LastLevel lev = (LastLevel)level;
                            for (int el = 0; el < lev.cansAss.Count; el++)
                            {
                                lev.cansAss[el].setNew(true);
                            }
                            lev.cansAss.saveAll();
                            for (int el = 0; el < lev.formulas.Count; el++)
                            {
                                lev.formulas[el].setNew(true);
                            }
                            lev.formulas.saveAll();
                            // Optional compaction, controlled by the global setting, run on the
                            // file named by formulas.path once its formulas are written.
                            if (globalVariables.GCompattaDatabase)
                                Utilities.CompactAccessDB("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + lev.formulas.path + ";Persist Security Info=False", lev.formulas.path);
                        }
                    }
                    else   // eseguo la copa di tutto il file perche se è associato ad un'altra dblocazione nn va riscrittoi
                    {
                        // Maps the destination path onto the original tree by swapping the root.
                        // path is the destination set in saveAll, so with root Dest and original
                        // Orig, Dest\SF5\SF12 becomes Orig\SF5\SF12. Overwrite is forced so the
                        // copied files replace the empty templates copied above.
                        string originalPath = pPathDBoriginal + pathDestination.Substring(path.Length);
                        Utilities.copyDirectory(originalPath, pathDestination, true);  // forza la sovrascrittura a true: prende da nativo.. quindi copio sempre
                    }

                    // Only levels whose collection hangs directly off a DbStructure, as
                    // firstLevels does, move the bar, so progress counts top-level levels and
                    // nested levels saved inside the recursion add nothing.
                    if (level.parent.parent is DbStructure)
                    {
                        _ProgressBarValuePercSave += _ProgressBarIncrement;
                        // Clamped because the initial 1 plus the steps can pass 100: a single
                        // level gives 1 + 100 = 101.
                        if (_ProgressBarValuePercSave > 100)
                            _ProgressBarValuePercSave = 100;
                        OnProgressBarUpdateSave(_ProgressBarValuePercSave, PluginProgressBarEventType.Saving);
                    }
                }
            }
        }
        #endregion

        #region Scrittura Dati su HERO Standard


        /// <summary>
        /// scrive su tabella colorants
        /// </summary>
        public bool WriteComponentOnStandardHERO(string pDestinationPath)
        {
            // Returns false when eseguiWriteExcel is off or any statement throws; it is true only
            // after every component row was sent.
            bool result = false;
            try
            {
                if (eseguiWriteExcel == true)
                {

                    result = true;
                    string SQLString = "";
                    string valoriRGB = "";
                    DataAccess da = new DataAccess();
                    da.setXLSPathWrite(pDestinationPath);
                    components.loadComponents();
                    for (int el = 0; el < components.Count; el++)
                    {
                        // A negative color means no color, and such rows leave R, G and B out.
                        // Otherwise the color is split into channels joined as R','G','B so they
                        // fit between the surrounding quotes; channels 255, 128 and 0 end the
                        // values as '255','128','0'.
                        if (components[el].color >= 0)
                        {
                            System.Drawing.Color clr = Utilities.GetColorFromLong(components[el].color);
                            valoriRGB = clr.R + "','";
                            valoriRGB = valoriRGB + clr.G + "','";
                            valoriRGB = valoriRGB + clr.B;
                            // Single quotes in code and description are doubled, which is how a
                            // quote is written inside an SQL string literal.
                            SQLString = "INSERT INTO [Colorants$] ([Code],[Description],[SpecificWeight(g/ml)], [R], [G], [B]) " +
                                "VALUES ('" + components[el].code.Replace("'", "''") + "','" + components[el].description.Replace("'", "''") + "','" + components[el].sw + "','" + valoriRGB + "');";
                        }
                        else
                            // Scrittura su tabella colorants
                            SQLString = "INSERT INTO [Colorants$] ([Code],[Description],[SpecificWeight(g/ml)]) " +
                                "VALUES ('" + components[el].code.Replace("'", "''") + "','" + components[el].description.Replace("'", "''") + "','" + components[el].sw + "');";
                        // One insert per component, sent through the writer opened on the
                        // destination sheet file.
                        da.eseguiNonQuery(SQLString);
                    }
                }
            }
            catch
            {
                result = false;
            }

            return result;

        }

        /// <summary>
        /// Esporta impostazioni, colorants, basi, barattoli e formule
        /// </summary>
        public string ExportOnStandardHERO(string pDestinationPath)
        {
            // inizializzo l'export
            string ExportResult = "";

            // Scrittura su tabella Settings
            bool result1 = WriteSettingsOnStandardHERO(pDestinationPath);

            // The steps run in the order settings, colorants, bases, cans, formulas, and each
            // starts only if the previous one returned true. The first failure shows its message
            // and sets the result to "1", while an empty string means every step succeeded. With
            // eseguiWriteExcel false the settings step returns false, so the export reports
            // Settings Error.
            if (result1 == true)
            {
                // Scrittura su tabella Colorants
                bool result2 = WriteComponentOnStandardHERO(pDestinationPath);

                if (result2 == true)
                {
                    // Scrittura su tabella Bases
                    bool result3 = WriteBasesOnStandardHERO(pDestinationPath);

                    if (result3 == true)
                    {
                        // Scrittura su tabella Cans
                        bool result4 = WriteCansOnStandardHERO(pDestinationPath);

                        if (result4 == true)
                        {
                            // Scrittura su tabella Formulas
                            bool result5 = WriteFormulasOnStandardHERO(pDestinationPath);

                            // WriteFormulasOnStandardHERO starts from true, so this branch is
                            // reached only when an exception ends its loop.
                            if (result5 == false)
                            {
                                MessageBox.Show("Formulas Error");
                                ExportResult = "1";
                            }

                        }
                        else
                        {
                            MessageBox.Show("Can List Error");
                            ExportResult = "1";
                        }

                    }
                    else
                    {
                        MessageBox.Show("Base List Error");
                        ExportResult = "1";
                    }
                }
                else
                {
                    MessageBox.Show("Component List Error");
                    ExportResult = "1";
                }
            }
            else
            {
                MessageBox.Show("Settings Error");
                ExportResult = "1";
            }


            return ExportResult;
        }
        /// <summary>
        /// Reloads the bases and writes one Bases row for each; returns false when eseguiWriteExcel
        /// is off or an insert throws.
        /// </summary>
        public bool WriteBasesOnStandardHERO(string pDestinationPath)
        {
            bool result = false;
            try
            {
                if (eseguiWriteExcel == true)
                {
                    result = true;
                    string SQLString = "";
                    DataAccess da = new DataAccess();
                    da.setXLSPathWrite(pDestinationPath);
                    bases.loadBases();
                    for (int el = 0; el < bases.Count; el++)
                    {

                        
                        // Scrittura su tabella bases
                        SQLString = "INSERT INTO [Bases$] ([Code],[Description],[SpecificWeight(g/ml)]) " +
                            "VALUES ('" + bases[el].code.Replace("'", "''") + "','" + bases[el].description.Replace("'", "''") + "','" + bases[el].sw + "');";
                        da.eseguiNonQuery(SQLString);
                    }
                }
            }
            catch
            {
                result = false;
            }

            return result;

        }

        /// <summary>
        /// Cans are loaded through loadOrderCans rather than loadCans before writing, one row per
        /// can with its capacity.
        /// </summary>
        public bool WriteCansOnStandardHERO(string pDestinationPath)
        {
            bool result = false;
            try
            {
                if (eseguiWriteExcel == true)
                {

                    result = true;
                    string SQLString = "";
                    DataAccess da = new DataAccess();
                    da.setXLSPathWrite(pDestinationPath);
                    cans.loadOrderCans();
                    for (int el = 0; el < cans.Count; el++)
                    {
                        // Scrittura su tabella cans
                        SQLString = "INSERT INTO [Cans$] ([Code],[Description],[Capacity ml]) " +
                            "VALUES ('" + cans[el].code.Replace("'", "''") + "','" + cans[el].description.Replace("'", "''") + "','" + cans[el].capacity + "');";
                        da.eseguiNonQuery(SQLString);
                    }
                }
            }
            catch
            {
                result = false;
            }

            return result;

        }

        /// <summary>
        /// Fills the Settings sheet by updating the row whose COLONNA1 holds each label; every
        /// statement sets one cell, mostly COLONNA2.
        /// </summary>
        public bool WriteSettingsOnStandardHERO(string pDestinationPath)
        {
            bool result = false;
            try
            {
                if (eseguiWriteExcel == true)
                {
                    result = true;
                    config.load();

                    string SQLString = "";
                    DataAccess da = new DataAccess();
                    da.setXLSPathWrite(pDestinationPath);

                    // Scrittura Numero di Livelli
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + config.nSF.ToString() + "' WHERE [COLONNA1]='Level Structure';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Nome del Primo Livello
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + config.sf1.Replace("'", "''") + "' WHERE [COLONNA1]='Level1 Name';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Nome del Secondo Livello
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + config.sf2.Replace("'", "''") + "' WHERE [COLONNA1]='Level2 Name';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Unità di Misura  Formula
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + (double.Parse(globalVariables.GUnitOfFormula.Factor.ToString().Replace(",", "."), _nfi)) + "' WHERE [COLONNA1]='Formula';";
                    da.eseguiNonQuery(SQLString);


                    // COLONNA15 of the Formula row is 1 when formulas are by weight and 0
                    // otherwise.
                    if (globalVariables.GUnitOfFormula.ByWeight == true)
                    {
                        SQLString = "UPDATE [Settings$] SET [COLONNA15]='1' WHERE [COLONNA1]='Formula';";
                        da.eseguiNonQuery(SQLString);
                    }
                    else
                    {
                        SQLString = "UPDATE [Settings$] SET [COLONNA15]='0' WHERE [COLONNA1]='Formula';";
                        da.eseguiNonQuery(SQLString);
                    }
                    SQLString = "UPDATE [Settings$] SET [COLONNA4]='" + (double.Parse(globalVariables.GUnitOfFormula.FirstFraction.ToString().Replace(",", "."), _nfi)) + "' WHERE [COLONNA1]='Formula';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Unità di Misura  Base
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + (double.Parse((globalVariables.GUnitOfBase.Factor / globalVariables.GUnitOfBase.FirstFraction).ToString().Replace(",", "."), _nfi)) + "' WHERE [COLONNA1]='Base Quantity Conversion Factor';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Nome del Terzo Livello
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + config.sf3.Replace("'", "''") + "' WHERE [COLONNA1]='Level3 Name';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Nome del Quarto Livello
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + config.sf4.Replace("'", "''") + "' WHERE [COLONNA1]='Level4 Name';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Nome Key1
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + config.key1.Replace("'", "''") + "' WHERE [COLONNA1]='Key1 Name';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Nome Key2
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + config.key2.Replace("'", "''") + "' WHERE [COLONNA1]='Key2 Name';";
                    da.eseguiNonQuery(SQLString);

                    // Scrittura Nome Key3
                    SQLString = "UPDATE [Settings$] SET [COLONNA2]='" + config.key3.Replace("'", "''") + "' WHERE [COLONNA1]='Key3 Name';";
                    da.eseguiNonQuery(SQLString);
                }
            }
            catch
            {
                result = false;
            }

            return result;

        }

        /// <summary>
        /// The result starts true, so with eseguiWriteExcel off it returns true without writing
        /// anything; only an exception inside the loop turns it false.
        /// </summary>
        public bool WriteFormulasOnStandardHERO(string pDestinationPath)
        {

            bool result = true;
            // Widest component count seen so far, never below 10; it is written to the settings
            // after the loop even when the loop failed.
            int maxColumn = 10;
            int maxLength = 0;

            if (eseguiWriteExcel == true)
            {
                try
                {
                    //prima di tutto carico i componenti e le basi che mi servono in memoria.. 
                    //cosi non mi tocca ricaricarle per ogni cosa
                    components.loadComponents();
                    // Components and general bases are loaded once up front, and ScriviLastLevel
                    // then looks each formula's components and base up by ID in the selected
                    // structure.
                    bases.loadGeneralBases();

                 
                    
                    //inizio caricamento
                    firstLevels.LoadAll();
                    

                    
                    for (int el = 0; el < firstLevels.Count; el++)
                    {

                        // Step is 100 divided by the number of top-level levels in integers, so 3
                        // levels report 33 each; with no levels the loop body never runs, so the
                        // division is never reached.
                        WriteExcelEventArgs exc = new WriteExcelEventArgs();
                        exc.Step = 100 / firstLevels.Count;
                        OnWriteExcel(exc);

                        //mi fermo se le formule sono finite
                        if (eseguiWriteExcel == false)
                        {
                            break;
                        }

                        config.load();
                        // The level depth from config decides how the tree is walked. For 2 the
                        // top levels are last levels, for 3 there is one intermediate layer, and
                        // for 4 there are two. Any other depth exports no formulas. A cast that
                        // does not match the real tree throws, ends the loop and fails the export.
                        switch (config.nSF)
                        {
                            case 2:
                                LastLevel lev2 = (LastLevel)firstLevels[el];
                                // At depth 2 the top levels are the last levels, and no level
                                // descriptions are passed.
                                maxLength = ScriviLastLevel("", "", lev2, pDestinationPath);
                                if (maxLength > maxColumn)
                                {
                                    maxColumn = maxLength;
                                }
                                break;
                            case 3:
                                IntermediateLevel lev31 = (IntermediateLevel)firstLevels[el];
                                for (int s = 0; s < lev31.nextLevels.Count; s++)
                                {
                                    LastLevel lev3 = (LastLevel)lev31.nextLevels[s];
                                    // At depth 3 the intermediate level's code is passed as the
                                    // second-level description.
                                    maxLength = ScriviLastLevel("", lev31.code, lev3, pDestinationPath);
                                    if (maxLength > maxColumn)
                                    {
                                        maxColumn = maxLength;
                                    }
                                }
                                break;
                            case 4:
                                IntermediateLevel lev4 = (IntermediateLevel)firstLevels[el];
                                for (int s = 0; s < lev4.nextLevels.Count; s++)
                                {
                                    IntermediateLevel lev41 = (IntermediateLevel)lev4.nextLevels[s];
                                    for (int z = 0; z < lev41.nextLevels.Count; z++)
                                    {
                                        LastLevel lev4Last = (LastLevel)lev41.nextLevels[z];
                                        // At depth 4 the outer level's code becomes the main
                                        // description and the middle level's code the second one.
                                        maxLength = ScriviLastLevel(lev4.code, lev41.code, lev4Last, pDestinationPath);
                                        if (maxLength > maxColumn)
                                        {
                                            maxColumn = maxLength;
                                        }
                                    }
                                }
                                break;
                        }
                        
                    }
                }
                catch
                {
                    result = false;
                }
                
                // Aggiorno Max Colonna
                Utilities.WriteSettingsMaxColumn(pDestinationPath, maxColumn);
            }

            return result;

        }


        /// <summary>
        /// Restituisce la lunghezza massima di componenti per le colonne
        /// </summary>
        /// <param name="pMainLevelDesc"></param>
        /// <param name="pSecondLevelDesc"></param>
        /// <param name="pLastLevel"></param>
        /// <param name="pDestinationPath"></param>
        /// <returns></returns>
        public int ScriviLastLevel(string pMainLevelDesc, string pSecondLevelDesc, LastLevel pLastLevel , string pDestinationPath)
        {
            // Counts only components found by ID, so the width matches the Col/Qty pairs actually
            // written.
            int maxComponenti = 0;
            string qtaBase = "";
            
            if (eseguiWriteExcel == true)
            {
                try
                {
                    // Column names read from the Formulas sheet; indexes 0 to 2 name the level
                    // columns used by the inserts below, so the sheet needs as many of them as the
                    // depth uses.
                    List<string> nomiCol = Utilities.RestituisciNomiColonne(pDestinationPath, "Formulas");
                    
                    HERO_UnitText.E_UnitShowType oldshowUnit = globalVariables.GUnitOfFormula.UnitShowType;
                    // Switches the formula unit to NoUnit while exporting, so GetStringFromG and
                    // GetStringFromMl format quantities under that mode; the saved mode is
                    // restored after the loop.
                    globalVariables.GUnitOfFormula.UnitShowType = E_UnitShowType.NoUnit;


                    //Export formule
                    DataAccess da = new DataAccess();
                    da.setXLSPathWrite(pDestinationPath);
                    string SQLString = "";
                    // One connection stays open across all formulas of this level and is closed
                    // after the loop.
                    da.OpenStaticConnection();

                    WriteExcelEventArgs exc = new WriteExcelEventArgs();
                    
                    if (pLastLevel.formulas.Count > 0)
                    {
                        // Step per formula is 100 over the formula count in integers, so 4
                        // formulas give 25; with no formulas the step keeps its default and the
                        // loop does not run.
                        exc.Step = 100 / pLastLevel.formulas.Count;
                    }

                    for (int i = 0; i < pLastLevel.formulas.Count; i++)
                    {
                        OnWriteExcel(exc);

                        List<Component_Desc> arrayCompo = new List<Component_Desc>();
                        string formuladb = pLastLevel.formulas[i].formula;
                        // The stored formula is a ';'-separated list of component ID and quantity
                        // pairs ending with ';'. For 12;3,5;40;1.25; the split has five items and
                        // the loop stops before the empty last one. The even positions give
                        // component 12 with 3.5 and component 40 with 1.25, and IDs not found in
                        // the selected structure are dropped along with their quantity.
                        string[] splitArray = formuladb.Split(';');
                        string colonne = "";
                        string valori = "";

                        if (pLastLevel.formulas[i].key2 == "")
                            pLastLevel.formulas[i].key2 = "";

                        if (pLastLevel.formulas[i].key3 == "")
                            pLastLevel.formulas[i].key3 = "";

                        for (int s = 0; s < splitArray.Length - 1; s++)
                        {
                            if (s % 2 == 0)
                            {
                                Component_Desc comp = new Component_Desc();
                                Component cmp = globalVariables.GselectedDbStructure.components.ItemFromID(long.Parse(splitArray[s]));
                                if (cmp != null)
                                {
                                    comp.CompDesc = cmp.code;
                                    comp.sw = cmp.sw;
                                    // The quantity is parsed through _nfi after ',' is turned into
                                    // '.', so both separators are accepted.
                                    comp.comp_Qta = double.Parse(splitArray[s + 1].Replace(",", "."), _nfi);
                                    arrayCompo.Add(comp);
                                }
                            }
                        }
                        
                        //Aggiorno la lunghezza massima di componenti
                        if (arrayCompo.Count > maxComponenti)
                            maxComponenti = arrayCompo.Count;

                        for (int s = 0; s < arrayCompo.Count; s++)
                        {
                            // Builds matching column and value lists. Two components give
                            // ,[Col1],[Qty1],[Col2],[Qty2] and the values
                            // ','CODE1','q1','CODE2','q2, which continue straight after the base
                            // quantity in the insert.
                            colonne = colonne + ",[Col" + (s + 1) + "],[Qty"+ (s + 1) + "]";
                            string quantitàLavoro = "";
                            // formulaByWeight chooses GetStringFromG or GetStringFromMl, each
                            // given the component's quantity and specific weight.
                            if (pLastLevel.formulas[i].formulaByWeight == true)
                            {
                                quantitàLavoro = globalVariables.GUnitOfFormula.GetStringFromG(arrayCompo[s].comp_Qta, (arrayCompo[s].sw), false);
                            }
                            else
                            {
                                quantitàLavoro = globalVariables.GUnitOfFormula.GetStringFromMl(arrayCompo[s].comp_Qta, (arrayCompo[s].sw), false);
                            }
                            // The base quantity is divided by 1000 and labelled KG or LT according
                            // to baseByWeight; qtaBase is assigned only inside this component
                            // loop.
                            if (pLastLevel.formulas[i].baseByWeight == true)
                            {
                                qtaBase = (pLastLevel.formulas[i].baseQuantity / 1000).ToString() + " KG";
                            }
                            else
                            {
                                qtaBase = (pLastLevel.formulas[i].baseQuantity / 1000).ToString() + " LT";
                            }
                            valori = valori + "','" + arrayCompo[s].CompDesc.Replace("'", "''") + "','" + quantitàLavoro;
                        }

                        // Base looked up by ID in the selected structure; it may be null, and the
                        // first statement below then writes an empty base code.
                        Base bs = globalVariables.GselectedDbStructure.bases.ItemFromID(pLastLevel.formulas[i].baseId);

                        // Statement that uses the configured key names as column headers. The
                        // switch below replaces it for depths 2, 3 and 4; for any other depth this
                        // one is executed, without colour or notes.
                        SQLString = "INSERT INTO [Formulas$] ([" + nomiCol[1] + "],[" + nomiCol[0] + "],[" + globalVariables.GselectedDbStructure.config.key1.Replace("'", "''") + "],[" + globalVariables.GselectedDbStructure.config.key2.Replace("'", "''") + "],[" +
                        globalVariables.GselectedDbStructure.config.key3.Replace("'", "''") + "],[Base],[Base_Qty]" + colonne + ") VALUES ('" +
                        pLastLevel.code.Replace("'", "''") + "','" + pSecondLevelDesc.Replace("'", "''") + "','" + pLastLevel.formulas[i].key1.Replace("'", "''") + "','" + pLastLevel.formulas[i].key2.Replace("'", "''") + "','" + pLastLevel.formulas[i].key3.Replace("'", "''") + "','" + (bs != null ? bs.code.Replace("'", "''") : "") + "','" + qtaBase + valori + "');";

                        try
                        {

                            // A color of -1 marks a formula with no colour. Otherwise R, G and B
                            // columns are appended, and the values start with ',' so they follow
                            // the last component value.
                            string valoriRGB = "";

                            //  Se il colore della formula è diverso da "nessun colore" (-1)

                            if (pLastLevel.formulas[i].color != -1)
                        {

                            // Aggiungo la formazione della stringa di colore
                            valoriRGB = valoriRGB + "','";
                            System.Drawing.Color clr = Utilities.GetColorFromLong(pLastLevel.formulas[i].color);
                            valoriRGB = valoriRGB + clr.R + "','";
                            valoriRGB = valoriRGB + clr.G + "','";
                            valoriRGB = valoriRGB + clr.B;

                            // Aggiungo RGB alla SQL string
                            colonne = colonne + ", [R], [G], [B]";

                        }

                         
                            // Each non-empty note adds its column and its value in the order
                            // Note1, Note2, Note3, while an empty note adds neither, so columns
                            // and values stay paired.
                            string valoriNote = "";

                            // Note
                            if (pLastLevel.formulas[i].note1 != "")
                            {
                                colonne = colonne + ", [Note1]";
                                valoriNote = valoriNote + "','";
                                valoriNote = valoriNote + pLastLevel.formulas[i].note1.Replace("'", "''");
                            }

                            if (pLastLevel.formulas[i].note2 != "")
                            {
                                colonne = colonne + ", [Note2]";
                                valoriNote = valoriNote + "','";
                                valoriNote = valoriNote + pLastLevel.formulas[i].note2.Replace("'", "''");
                            }

                            if (pLastLevel.formulas[i].note3 != "")
                            {
                                colonne = colonne + ", [Note3]";
                                valoriNote = valoriNote + "','";
                                valoriNote = valoriNote + pLastLevel.formulas[i].note3.Replace("'", "''");
                            }

                            // Config is reloaded for every formula, and its depth picks the final
                            // statement. At depth 2 the last-level code goes in nomiCol[0]; at
                            // depth 3 it goes in nomiCol[1], with the second-level description in
                            // nomiCol[0].
                            config.load();
                            switch (config.nSF)
                            {
                                case 2:

                                    SQLString = "INSERT INTO [Formulas$] ([" + nomiCol[0] + "],[Key1],[Key2],[key3],[Base],[Base_Qty]" + colonne + ") VALUES ('" +
                                    pLastLevel.code.Replace("'", "''") + "','" + pLastLevel.formulas[i].key1.Replace("'", "''") + "','" + pLastLevel.formulas[i].key2.Replace("'", "''") + "','" +
                                    pLastLevel.formulas[i].key3.Replace("'", "''") + "','" + bs.code.Replace("'", "''") + "','" + qtaBase + valori + valoriRGB + valoriNote + "');";
                                    break;

                                case 3:
                                    // in caso di case 3 potrebbe non essere stata scelta la base.. in questo caso assegno una base vuota..
                                    if (bs == null)
                                    {
                                        bs = new Base();
                                        bs.code = "";
                                    }

                                    SQLString = "INSERT INTO [Formulas$] ([" + nomiCol[1] + "],[" + nomiCol[0] + "],[Key1],[Key2],[key3],[Base],[Base_Qty]" + colonne + ") VALUES ('" +
                                    pLastLevel.code.Replace("'", "''") + "','" + pSecondLevelDesc.Replace("'", "''") + "','" + pLastLevel.formulas[i].key1.Replace("'", "''") + "','" + pLastLevel.formulas[i].key2.Replace("'", "''") + "','" + pLastLevel.formulas[i].key3.Replace("'", "''") + "','" +
                                    bs.code.Replace("'", "''") + "','" + qtaBase + valori + valoriRGB + valoriNote + "');";
                                    break;
                                // Depth 4 puts the second-level description in nomiCol[1], the
                                // main description in nomiCol[0] and the last-level code in
                                // nomiCol[2].
                                case 4:
                                    SQLString = "INSERT INTO [Formulas$] ([" + nomiCol[1] + "],[" + nomiCol[0] + "],[" + nomiCol[2] + "],[Key1],[Key2],[key3],[Base],[Base_Qty]" + colonne + ") VALUES ('" +
                                    pSecondLevelDesc.Replace("'", "''") + "','" + pMainLevelDesc.Replace("'", "''") + "','" + pLastLevel.code.Replace("'", "''") + "','" + pLastLevel.formulas[i].key1.Replace("'", "''") + "','" + pLastLevel.formulas[i].key2.Replace("'", "''") + "','" +
                                    pLastLevel.formulas[i].key3.Replace("'", "''") + "','" + bs.code.Replace("'", "''") + "','" + qtaBase + valori + valoriRGB + valoriNote + "');";
                                    break;
                            }

                            // Lets the Windows message loop run between inserts so the form keeps
                            // responding during a long export.
                            System.Windows.Forms.Application.DoEvents();
                            
                            da.eseguiNonQuery(SQLString);
                        }
                        catch { throw; }

                    }

                    da.CloseStaticConnection();
                    // Puts back the unit display mode saved before the loop.
                    globalVariables.GUnitOfFormula.UnitShowType = oldshowUnit;
                }
                catch
                {
                    // A formula that cannot be written fails the export of the formulas.
                    throw;
                }
            }
            
            // Returns the largest number of found components in any formula of this level, or 0
            // when there are none or eseguiWriteExcel is off.
            return maxComponenti;

        }

        #endregion

        
        #region Car Service Procedures

        /// <summary>
        /// Carica la struttura di database
        /// </summary>
        public void loadAll()
        {
            // Loads the whole structure, with the levels through LoadAll, the same call
            // WriteFormulasOnStandardHERO makes before walking the tree.
            bases.loadBases();
            cans.loadCans();
            components.loadComponents();
            config.load();
            firstLevels.LoadAll();
        }


        #endregion
  }
}

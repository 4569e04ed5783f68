/*
 * Static helpers for the formula database tool, covering maintenance, diagnostics, merging, export
 * and the advanced-search build. Most of them read or change the level tree of a DbStructure,
 * usually globalVariables.GselectedDbStructure: intermediate levels hold child levels, last levels
 * hold formulas, and both hold can-to-base associations, which most methods load before walking.
 * Diagnostics run in three steps: CreateDiagnostic builds a Diagnostica tree with per-base counts,
 * DeleteEmptyDiagnostic prunes it, and a GetDiagnosticResult overload renders it as text or tree
 * nodes. MergingDataBases combines several structures into one by shifting or remapping their IDs,
 * and WriteXml records that merge. The export methods gather database folders and hand them to
 * ExportDBforLab, which fills a script template and runs a compiler on it. The advanced-search
 * build shares the myDataForAdvSearch field: CreaAdvSearchDB opens it, and the filling methods it
 * calls write through it before it is closed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using HERO_UnitText;
using AMS.Profile;
using System.Text;
using System.Runtime.InteropServices;

namespace Formula
{
    public class Utilities {
        /// <summary>
        /// Set to a new culture-independent NumberFormatInfo each time ImpostaPrimaUnit runs. The
        /// factor, with its commas turned into dots, then parses the same on any system locale, so
        /// "0,5" becomes 0.5.
        /// </summary>
        public static System.Globalization.NumberFormatInfo _nfi;
        /// <summary>
        /// Connection shared by the advanced-search build. CreaAdvSearchDB creates and opens it,
        /// caricaDBstructureForADVsearch, RiempiAdvSearch and RiempiTabelleID write through it, and
        /// the same method then closes it. Calling the filling methods on their own uses whatever
        /// it last held, which is null at start.
        /// </summary>
        private static DataAccess myDataForAdvSearch;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern int GetLongPathName(
               [MarshalAs(UnmanagedType.LPTStr)]
               string path,
               [MarshalAs(UnmanagedType.LPTStr)]
               StringBuilder longPath,
               int longPathLength
        );

        /// <summary>
        /// Used by GetShortPath. The Win32 call writes the short form of an existing path into the
        /// buffer and returns its length, or 0 when it fails.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
            string path,
            [MarshalAs(UnmanagedType.LPTStr)]
            StringBuilder shortPath,
            int shortPathLength
       );




       static Utilities()
       {
           myDataForAdvSearch = null;
       }
       /// <summary>
       /// Sets COLONNA2 to the given number, as text, on the Settings sheet row whose COLONNA1
       /// reads "Maximum number of colorants"; a value of 12 is written as '12'. When no row
       /// carries that label, the UPDATE changes nothing.
       /// </summary>
       public static void WriteSettingsMaxColumn(string pDestinationPath, int myCurrentMax) {
           string sql = "";
           DataAccess myData = new DataAccess();
           myData.setXLSPathWrite(pDestinationPath);
           sql = "UPDATE " +
                        "[Settings$]" +
                 " SET " +
                        "[COLONNA2]='" + myCurrentMax.ToString()+ "' " +
                  "WHERE [COLONNA1]='" +
                        "Maximum number of colorants';";
           myData.eseguiNonQuery(sql);
       }

       /// <summary>
       /// Returns a new collection holding the entries whose baseID equals pBaseId, in their input
       /// order. The input is not changed, and no match or an empty input gives an empty
       /// collection.
       /// </summary>
       public static CansAssCollection GetCansAssFromBaseID(CansAssCollection pCansAssColl, long pBaseId) {
           CansAssCollection retVal = new CansAssCollection();
           
           for (int i = 0; i < pCansAssColl.Count; i++) {
               if (pCansAssColl[i].baseID == pBaseId) {
                   retVal.Add(pCansAssColl[i]);
               }
           }
           return retVal;
       }


       /// <summary>
       /// Lists every level of the selected structure whose can associations mention pCanID,
       /// checking each first level and then each of its child levels. Every first level is cast to
       /// IntermediateLevel, so a structure whose first level is a last level throws here. The
       /// returned total is the number of matches found overall.
       /// </summary>
       public static Can_LevelList DiagnosticaLatte(long pCanID) {
           //NEW DIAGNOSTCA
           int total = 0;
           int singleCheck = 0;
           Can_LevelList retListCanLevel = new Can_LevelList();
           globalVariables.GselectedDbStructure.firstLevels.load();
           for (int i = 0; i < globalVariables.GselectedDbStructure.firstLevels.Count; i++) {
               // singleCheck restarts for each level, so an entry's total is its position among
               // the matches of its own level: a level listing the can twice yields entries with
               // total 1 and 2.
               singleCheck = 0;
               IntermediateLevel myCurrentIntermediate = (IntermediateLevel)globalVariables.GselectedDbStructure.firstLevels[i];
               // The associations are loaded before they are read; the inner loop below reads them
               // through the same first-level object.
               myCurrentIntermediate.cansAss.loadCansAss();

               //CICLO LIVELLI 1 (INTERMEDIATE)
               for (int j = 0; j < globalVariables.GselectedDbStructure.firstLevels[i].cansAss.Count; j++) {
                   if (globalVariables.GselectedDbStructure.firstLevels[i].cansAss[j].canID == pCanID) {
                       singleCheck++;
                       Can_Level myCanLevel = new Can_Level();

                       Can CurrentCan = globalVariables.GselectedDbStructure.cans.ItemFromID(pCanID);

                       myCanLevel.CanDescription = CurrentCan.description;
                       myCanLevel.levelDescription = globalVariables.GselectedDbStructure.firstLevels[i].description;
                       myCanLevel.total = singleCheck;
                       retListCanLevel.myList.Add(myCanLevel);
                       total++;
                   }
               }
               //CICLO LIVELLI 2 (lastlevel)
               myCurrentIntermediate.nextLevels.load();
               // The child levels are loaded just above, and each child's associations are loaded
               // before its matches are counted. Child entries are labelled "[parent]---child", so
               // the same child name under two parents stays distinct.
               for (int j = 0; j < myCurrentIntermediate.nextLevels.Count; j++) {
                   myCurrentIntermediate.nextLevels[j].cansAss.loadCansAss();
                   singleCheck = 0;
                   for (int k = 0; k < myCurrentIntermediate.nextLevels[j].cansAss.Count; k++) {
                       if (myCurrentIntermediate.nextLevels[j].cansAss[k].canID == pCanID) {
                           singleCheck++;
                           Can_Level myCanLevel = new Can_Level();

                           Can CurrentCan = globalVariables.GselectedDbStructure.cans.ItemFromID(pCanID);
                           myCanLevel.CanDescription = CurrentCan.description;
                           myCanLevel.levelDescription = "[" + myCurrentIntermediate.description + "]---" + myCurrentIntermediate.nextLevels[j].description;
                           myCanLevel.total = singleCheck;
                           retListCanLevel.myList.Add(myCanLevel);
                           total++;
                       }
                   }
               }
           }
           retListCanLevel.total = total;
           return retListCanLevel;
       }
       /// <summary>
       /// Removes every last level that has no formulas, then saves the whole structure from its
       /// own path to pDestPath. Formulas are loaded per level so the count reflects stored data.
       /// Each first level must be an IntermediateLevel and each of its children a LastLevel;
       /// otherwise the casts throw before anything is saved.
       /// </summary>
       public static void DeleteEmptyLastLevels(DbStructure pStruct, string pDestPath) {
           pStruct.firstLevels.load();
           for (int i = 0; i <= pStruct.firstLevels.Count - 1; i++) {
               IntermediateLevel myIntLev = (IntermediateLevel)pStruct.firstLevels[i];
               myIntLev.nextLevels.load();
               // Walking the children from the end means a removal only shifts indexes already
               // visited. With children A (empty), B and C (empty), the loop removes C at 2, keeps
               // B, then removes A at 0, and no child is skipped.
               for (int j = myIntLev.nextLevels.Count - 1; j >= 0; j--) {
                   LastLevel myCurrentLast = (LastLevel)myIntLev.nextLevels[j];
                   myCurrentLast.formulas.loadFormulas();
                   if (myCurrentLast.formulas.Count == 0) {
                       myIntLev.nextLevels.RemoveItem(j, true);
                   }
               }
           }
           pStruct.saveAll(pStruct.path ,pDestPath);
       }
       /// <summary>
       /// Prunes the given in-memory level tree without loading anything from storage: last levels
       /// with no formulas go, and so do intermediates left with no children. Returns false when an
       /// entry is neither kind or when anything throws; the loop then stops and leaves the rest
       /// unvisited. A null collection is accepted and returns true.
       /// </summary>
       public static bool DeleteEmptyLevels(LevelsCollection pLevels) {
           bool isOk = false;
           try {
               isOk = true;
               if (pLevels != null) {
                   // Backward traversal keeps RemoveAt from shifting entries not yet visited. The
                   // isOk test stops the pass at the first failure, including one reported by a
                   // nested call.
                   for (int i = pLevels.Count - 1; i >= 0 && isOk != false; i--) {
                       //se l'elemento corrente nella collection è un lastlevel
                       if (pLevels[i] is LastLevel) {
                           LastLevel myCurrentLast = (LastLevel)pLevels[i];
                           if (myCurrentLast.formulas == null || myCurrentLast.formulas.Count == 0) {
                               pLevels.RemoveAt(i);
                           }
                       }
                       //se è un Intermediate
                       else if (pLevels[i] is IntermediateLevel) {
                           IntermediateLevel myCurrentIntermediate = (IntermediateLevel)pLevels[i];
                           // An intermediate with a null child list is removed. One with an empty
                           // list is removed only while no earlier failure set isOk to
                           // false.
                           if (myCurrentIntermediate.nextLevels != null) {
                               if (myCurrentIntermediate.nextLevels.Count > 0) {
                                   // Children are pruned first, so an intermediate emptied by the
                                   // recursion is removed in the same pass. With two formula-less
                                   // last levels below it, the call removes both and Count drops
                                   // to 0; the check below then removes the intermediate when the
                                   // call returned true.
                                   isOk = DeleteEmptyLevels(myCurrentIntermediate.nextLevels);
                               }
                               if (myCurrentIntermediate.nextLevels.Count == 0) {
                                   if (isOk) {
                                       pLevels.RemoveAt(i);
                                   }
                               }
                           }
                           else {
                               pLevels.RemoveAt(i);
                           }
                       }
                       else {
                           isOk = false;
                       }
                   }
               }
           }
           catch {
               isOk = false;
           }
           return isOk;
       }
       /// <summary>
       /// Overload that wraps both paths in DirectoryInfo. It inherits the behaviour of the
       /// overload below, including its silent failure.
       /// </summary>
       public static void copyDirectory(string srcPath, string destPath, bool recursive) {
           copyDirectory(new DirectoryInfo(srcPath), new DirectoryInfo(destPath), recursive);
       }
       /// <summary>
       /// Deletes the section of Units.xml whose Code equals pUnit, then renumbers the ID of the
       /// remaining sections from 1, in the order GetSectionNames gives them. With IDs 1, 2 and 3
       /// and the second removed, the remaining two become 1 and 2. Only the first matching section
       /// goes, and when none matches the IDs are left as they were. Any exception is swallowed, so
       /// a failure can leave the removal done but the renumbering partial.
       /// </summary>
       public static void rimuoviFormula(string pUnit) {
           try {
               AMS.Profile.Xml profile = new AMS.Profile.Xml(globalVariables.GsystemPath + "\\..\\AppData\\Units.xml");
               bool hasFind = false;
               string[] profileSect = profile.GetSectionNames();
               for (int i = 0; i < profileSect.Length; i++) {
                   // The value is compared through ToString, so the match is on exact text.
                   if (profile.GetValue(profileSect[i], "Code").ToString() == pUnit) {
                       profile.RemoveSection(profileSect[i]);
                       hasFind = true;
                       break;
                   }
               }
               if (hasFind) {
                   profileSect = profile.GetSectionNames();
                   for (int i = 0; i < profileSect.Length; i++) {
                       profile.SetValue(profileSect[i], "ID", i + 1);
                   }
               }
           }
           catch {
           }
       }
       /// <summary>
       /// Compacts an Access database through the Jet replication COM object, created late-bound
       /// from its ProgID. CompactDatabase takes the source connection string and a destination
       /// connection string; the compacted copy goes to a fixed temporary file, which is then moved
       /// over mdwfilename.
       /// </summary>
       public static void CompactAccessDB(string connectionString, string mdwfilename) {
           object[] connectionProperties;
           Type providertype;
           object jroEngine;

           providertype = Type.GetTypeFromProgID("JRO.JetEngine");
           jroEngine = Activator.CreateInstance(providertype);
           connectionProperties = new object[]{connectionString
						,"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\tempdb.mdb;Jet OLEDB:Engine Type=5"
					};
           // InvokeMember with InvokeMethod calls the COM method by name, and the array supplies
           // its two arguments, source first.
           jroEngine.GetType().InvokeMember("CompactDatabase",System.Reflection.BindingFlags.InvokeMethod, null, jroEngine, connectionProperties);
           // The old file is deleted first because File.Move throws when the destination already
           // exists.
           File.Delete(mdwfilename);
           File.Move("C:\\tempdb.mdb",mdwfilename);
           // Releases the COM reference right away rather than leaving it to garbage collection.
           Marshal.ReleaseComObject(jroEngine);
           jroEngine = null;
           MessageBox.Show("OK");
       }
       /// <summary>
       /// Builds a Unit from the first section of Units.xml and stores it in GUnitOfFormula when
       /// the argument is exactly "formula", or in GUnitOfBase for any other value. Every value is
       /// stored as text and parsed here; booleans go through bool.Parse, so they must read true or
       /// false. A missing file, an empty section list or a value that fails to parse ends in the
       /// empty catch, leaving the target unit as it was.
       /// </summary>
       public static void ImpostaPrimaUnit(string FormulaORbase) {
           try {
               _nfi = new System.Globalization.NumberFormatInfo();
               AMS.Profile.Xml profile = new AMS.Profile.Xml(globalVariables.GsystemPath + "\\..\\AppData\\Units.xml");
               //Dichiarazione della variabile locale
               string[] profileSect = profile.GetSectionNames();
               // Factor is read separately because its decimal comma is first turned into a dot
               // for parsing with _nfi, so "1,25" gives 1.25 whatever the machine's culture.
               string factor = (string)profile.GetValue(profileSect[0], "Factor");
               if (FormulaORbase == "formula") {
                   //Istanziamento Gunit
                   globalVariables.GUnitOfFormula = new HERO_UnitText.Unit(long.Parse((string)profile.GetValue(profileSect[0], "ID"))
                                                                          , (string)profile.GetValue(profileSect[0], "Code")
                                                                          , (string)profile.GetValue(profileSect[0], "Description")
                                                                          , (E_UnitShowType)int.Parse((string)profile.GetValue(profileSect[0], "UnitShowType"))
                                                                          , double.Parse(factor.Replace(",", "."), _nfi)
                                                                          , int.Parse((string)profile.GetValue(profileSect[0], "FirstFraction"))
                                                                          , int.Parse((string)profile.GetValue(profileSect[0], "NumberFractions"))
                                                                          , (string)profile.GetValue(profileSect[0], "EntireSymbol")
                                                                          , int.Parse((string)profile.GetValue(profileSect[0], "MinDigitsShown"))
                                                                          , int.Parse((string)profile.GetValue(profileSect[0], "MaxDigitsShown"))
                                                                          , bool.Parse((string)profile.GetValue(profileSect[0], "ByWeight"))
                                                                          , bool.Parse((string)profile.GetValue(profileSect[0], "viewZero")));
               }
               else {
                   //Istanziamento Gunit
                   globalVariables.GUnitOfBase = new HERO_UnitText.Unit(long.Parse((string)profile.GetValue(profileSect[0], "ID"))
                                                                        , (string)profile.GetValue(profileSect[0], "Code")
                                                                        , (string)profile.GetValue(profileSect[0], "Description")
                                                                        , (E_UnitShowType)int.Parse((string)profile.GetValue(profileSect[0], "UnitShowType"))
                                                                        , double.Parse(factor.Replace(",", "."), _nfi)
                                                                        , int.Parse((string)profile.GetValue(profileSect[0], "FirstFraction"))
                                                                        , int.Parse((string)profile.GetValue(profileSect[0], "NumberFractions"))
                                                                        , (string)profile.GetValue(profileSect[0], "EntireSymbol")
                                                                        , int.Parse((string)profile.GetValue(profileSect[0], "MinDigitsShown"))
                                                                        , int.Parse((string)profile.GetValue(profileSect[0], "MaxDigitsShown"))
                                                                        , bool.Parse((string)profile.GetValue(profileSect[0], "ByWeight"))
                                                                        , bool.Parse((string)profile.GetValue(profileSect[0], "viewZero")));
               }
           }
           catch {
           }
       }

       /// <summary>
       /// Creates the destination when it is missing and copies each source file into it,
       /// overwriting files of the same name. When recursive, it repeats this for each subfolder,
       /// under a destination subfolder of the same name. Any exception is swallowed, so a failure
       /// leaves a partial copy and gives the caller no signal.
       /// </summary>
       public static void copyDirectory(DirectoryInfo srcPath, DirectoryInfo destPath, bool recursive) {
           try {
               // Check if the target directory exists, if not, create it.
               if (destPath.Exists == false) {
                   destPath.Create();
               }
               FileInfo[] myFile = srcPath.GetFiles();
               // Copy each file into it’s new directory.
               foreach (FileInfo fi in myFile) {
                   fi.CopyTo(Path.Combine(destPath.FullName, fi.Name), true);
               }
               // If recursive and copying subdirectories, recursively call this method
               if (recursive) {
                   DirectoryInfo[] mySourcePath = srcPath.GetDirectories();
                   foreach (DirectoryInfo srcSubDir in mySourcePath) {
                       // Each subfolder maps to destination\name, which keeps the shape of the
                       // source tree; the recursive call creates the folder.
                       DirectoryInfo nextPath = new DirectoryInfo(Path.Combine(destPath.FullName, srcSubDir.Name));
                       copyDirectory(srcSubDir, nextPath, recursive);
                   }
               }
           }
           catch {
           }
       }
       /// <summary>
       /// Returns the short form of an existing path, or "" when the Win32 call fails, for instance
       /// for a path that does not exist. ExportDBforLab uses it for the paths it puts on the
       /// compiler command line.
       /// </summary>
       public static string GetShortPath(string stFullPath) {
           try {
               //Dichiarazioni
               int nRet, cchBuffer;
               StringBuilder retStructure;
               // The buffer holds up to 4096 characters, and the same size is passed to the API as
               // the limit.
               cchBuffer = 4096;
               retStructure = new StringBuilder(cchBuffer);
               //Richiamata all'API
               nRet = GetShortPathName(stFullPath, retStructure, cchBuffer);
               //Se va a buon fine...
               if (nRet > 0) {
                   return retStructure.ToString();
               }
               //Altrimenti
               return "";
           }
           catch (Exception ex) {
               throw ex;
           }
       }
       /// <summary>
       /// Builds the folder path "pPath\description ID.update.revision" and raises pRevision until
       /// no folder of that name exists. It returns that path and, through the ref, the revision
       /// used. For description "My:DB", ID 7, update 2 and revision 0, when "My_DB 7.2.0" already
       /// exists under pPath, the result ends in "My_DB 7.2.1". The folder is not created here.
       /// </summary>
       public static string newDBname(string pPath, string pDescription, long pID, int pUpDate, ref int pRevision) {
           try {
               pDescription = ValidFileorFolderName(pDescription);
               while (Directory.Exists(pPath + "\\" + pDescription + " " + pID + "." + pUpDate + "." + pRevision)) {
                   pRevision = pRevision + 1;
               }
               return pPath + "\\" + pDescription + " " + pID + "." + pUpDate + "." + pRevision;
           }
           catch (Exception ex) {
               throw ex;
           }
       }
       /// <summary>
       /// Replaces each character listed by Path.GetInvalidFileNameChars with an underscore, so
       /// "a/b:c" becomes "a_b_c". An empty result becomes "_" so the name never vanishes. A null
       /// argument throws.
       /// </summary>
       public static string ValidFileorFolderName(string pPath) {
           try {
               foreach (char c in Path.GetInvalidFileNameChars()) {
                   pPath = pPath.Replace(c, '_');
               }
               if (pPath == "") {
                   pPath = "_";
               }
               return pPath;
           }
           catch (Exception ex) {
               throw ex;
           }
       }
       /// <summary>
       /// Loads HERO.ico from the given folder; a missing or unreadable file reaches the caller as
       /// an exception.
       /// </summary>
       public static Icon setIcon(string pApplicationPath) {
           try {
               return new Icon(pApplicationPath + "\\HERO.ico");
           }
           catch (Exception ex) {
               throw ex;
           }
       }
       /// <summary>
       /// Packs the colour as B*65536 + G*256 + R, dropping alpha. R=10, G=20, B=30 gives 30*65536
       /// + 20*256 + 10 = 1971210, and GetColorFromLong turns 1971210 back into the same colour
       /// with full alpha.
       /// </summary>
       public static long GetLongFromColor(Color pColor) {
           try {
               //Restituisce un valore numerico rappresentativo della
               //variabile Color, che potrà essere utilizzato in input
               //ad una funzione corrispondente per la decodifica
               //Color GetColorFromLong(long)
               // Int32.Parse with AllowHexSpecifier turns "10000" into 65536 and "100" into 256.
               return pColor.B * Int32.Parse("10000", System.Globalization.NumberStyles.AllowHexSpecifier) +
                                       pColor.G * Int32.Parse("100", System.Globalization.NumberStyles.AllowHexSpecifier) +
                                       pColor.R;

           }
           catch (Exception ex) {
               throw ex;
           }
       }
       /// <summary>
       /// Reverses GetLongFromColor: the low byte is red, the next green and the third blue, and
       /// higher bits are ignored. For 1971210: 1971210 &amp; 255 = 10, (1971210 &amp; 65280)/256 =
       /// 20, and (1971210 &amp; 16711680)/65536 = 30. FromArgb with three values sets alpha to
       /// 255.
       /// </summary>
       public static Color GetColorFromLong(long pLong) {
           try {
               //Restituisce una variabile Color leggendo i dati all'interno
               //della variabile Long di input
               return System.Drawing.Color.FromArgb((int)(pLong & 255L)
                                                         , (int)((pLong & 65280) / 256L)
                                                         , (int)((pLong & 16711680) / 65536L)
                                                         );
           }
           catch (Exception ex) {
               throw ex;
           }
       }
       /// <summary>
       /// Fills pDiagnostic to mirror the level tree under pLev. An intermediate gets its code, a
       /// fresh child list with one Diagnostica per child level, and a Totale raised by each
       /// child's Totale; a last level is filled by GetDiagnosticLastLevel. Whichever of pComp,
       /// pBase and pCan is non-null decides what gets counted. The same object is returned,
       /// already changed.
       /// </summary>
       public static Diagnostica CreateDiagnostic(Diagnostica pDiagnostic, AbstractLevel pLev, Component pComp, Base pBase, Can pCan) {
           try {
               if (pLev is IntermediateLevel) {
                   IntermediateLevel myCurInt = (IntermediateLevel)pLev;
                   pDiagnostic.nomeSF = myCurInt.code;
                   // Replacing the list drops any children from an earlier fill, so indexes in
                   // myList line up with nextLevels.
                   pDiagnostic.myList = new List<Diagnostica>();
                   myCurInt.nextLevels.load();
                   //CICLO I FIGLI DEL LEVELS
                   for (int i = 0; i < myCurInt.nextLevels.Count; i++) {
                       pDiagnostic.myList.Add(new Diagnostica());
                       //SE STO STAMPANDO I RISULTATI DEL COLORANTE, CICLO PRIMA I CAMBI, CHE SONO SUL LIVELLO 1
                       if (pCan != null) {
                           // The intermediate's own can associations are rescanned for every
                           // child, and only when it has at least one child. An intermediate with
                           // no children therefore records no bases for the can.
                           pLev.cansAss.loadCansAss();
                           for (int j = 0; j < pLev.cansAss.Count; j++) {
                               bool notExist = true;
                               if (pLev.cansAss[j].canID == pCan.ID) {
                                   //CONTO LE BASI PRESENTI OGNI VOLTA, PER EVENTUALMENTE AGGIUNFERLE ALL'ARRAY
                                   Base myCurrentBase = globalVariables.GselectedDbStructure.bases.ItemFromID(pLev.cansAss[j].baseID);
                                   string baseCode = myCurrentBase.code;
                                   //CERCO IL CODICE BASE CORRISPONDENTE, PER UN AGGIORNAMENTO DEL CONTATORE
                                   for (int k = 0; k < pDiagnostic.BaseName.Count; k++) {
                                       if (pDiagnostic.BaseName[k].BaseName == baseCode) {
                                           // The count is set, not raised, so repeated rescans
                                           // keep an entry at 1: at intermediate level a base is
                                           // recorded as present rather than counted.
                                           pDiagnostic.BaseName[k].BaseCount = 1;
                                           notExist = false;
                                       }
                                   }
                                   //SE IL CODICE NON E' PRESENTE, LO AGGIUNGO
                                   if (notExist) {
                                       BaseName_Count myBaseName = new BaseName_Count();
                                       myBaseName.BaseName = baseCode;
                                       myBaseName.BaseCount = 1;
                                       pDiagnostic.BaseName.Add(myBaseName);
                                   }
                               }
                           }
                       }
                       //CHIAMATA RICORSIVA, PER PASSARE AL DIAGNOSTIC COLLEGATO
                       CreateDiagnostic(pDiagnostic.myList[i], myCurInt.nextLevels[i], pComp, pBase, pCan);
                       // The call above fills the child before its Totale is added. The
                       // intermediate's own base entries do not enter its Totale; only its
                       // children contribute.
                       pDiagnostic.Totale = pDiagnostic.Totale + pDiagnostic.myList[i].Totale;
                   }
               } else {
                   LastLevel myCurLast = (LastLevel)pLev;
                   GetDiagnosticLastLevel(pDiagnostic, myCurLast, pComp, pBase, pCan);
               }
           }
           catch (Exception ex) {
               throw ex;
           }
           return pDiagnostic;
       }
       /// <summary>
       /// Removes nodes that have neither children nor base entries, walking backward so removals
       /// skip nothing, and recurses into the nodes it keeps. A node is checked before its children
       /// are pruned, so a parent emptied by the recursion survives that pass. The pass repeats nSF
       /// times, and each nested call repeats it too, so emptied parents are caught later. Example:
       /// a list holding one node whose only child is empty loses the child in the first pass and
       /// the node in the second.
       /// </summary>
       public static List<Diagnostica> DeleteEmptyDiagnostic(List<Diagnostica> pDiagnosticList) {
           try {
               for (int i = 0; i < globalVariables.GselectedDbStructure.config.nSF; i++) {
                   for (int j = pDiagnosticList.Count - 1; j >= 0; j--) {
                       if (pDiagnosticList[j].myList.Count == 0 && pDiagnosticList[j].BaseName.Count == 0) {
                           pDiagnosticList.RemoveAt(j);
                       }
                       else {
                           DeleteEmptyDiagnostic(pDiagnosticList[j].myList);
                       }
                   }
               }
           }
           catch (Exception ex) {
               throw ex;
           }
           return pDiagnosticList;
       }
       /// <summary>
       /// Appends a text report of the tree to pResult and returns it; the return value and the ref
       /// hold the same text. pLap is shared through the ref by the whole recursion: every call
       /// lowers it by one, which deepens the indent of the next node printed, and a component leaf
       /// resets it. When only pCan is set, intermediates recurse and leaves add nothing.
       /// </summary>
       public static string GetDiagnosticResult(Diagnostica pDiagnostic, Component pComp, Base pBase, Can pCan, ref string pResult, ref long pLap) {
           try {
               string indent = "";
               // The indent is "--" repeated nSF - pLap times. With nSF 4 and pLap 2 it is "----",
               // and the next call, with pLap 1, uses "------". A pLap at or above nSF gives no
               // indent.
               for (int j = 0; j < globalVariables.GselectedDbStructure.config.nSF - pLap; j++) {
                   indent = indent + "--";
               }
               pLap = pLap - 1;
               //IN QUESTO CASO RESTITUISCO SOLO I LVL INTERMEDIATE
               if (pDiagnostic.BaseName.Count == 0) {
                   if (pComp != null) {
                       pResult = pResult + indent + "Level: " + pDiagnostic.nomeSF + "\r\n";
                   }
                   if (pBase != null) {
                       pResult = pResult + "Level: " + pDiagnostic.nomeSF + "\r\n";
                   }
                   for (int i = 0; i < pDiagnostic.myList.Count; i++) {
                       pResult = GetDiagnosticResult(pDiagnostic.myList[i], pComp, pBase, pCan, ref pResult, ref pLap);
                   }
               } else {
                   //STAMPO I RISULATTI PER I COMPONENTI
                   if (pComp != null) {
                       pResult = pResult + indent + "Level: " + pDiagnostic.nomeSF + "\r\n";
                       for (int j = 0; j < pDiagnostic.BaseName.Count; j++) {
                           pResult = pResult + indent + "-----Base: " + (j + 1).ToString() + " " + pDiagnostic.BaseName[j].BaseName + " - Total: " + pDiagnostic.BaseName[j].BaseCount + "\r\n";
                       }
                       // After a component leaf the next node printed starts again at a single
                       // "--", since the next call computes nSF minus nSF - 1. Returning up the
                       // recursion does not otherwise restore pLap.
                       pLap = globalVariables.GselectedDbStructure.config.nSF - 1;
                   }
                   //STAMPO I RISULTATI PER LE BASI
                   else if (pBase != null) {
                       // A base leaf prints its name and its Totale, which counts that level's
                       // formulas on the base.
                       pResult = pResult + "--Level: " + pDiagnostic.nomeSF + "\r\n";
                       pResult = pResult + "-------------------Totale: " + pDiagnostic.Totale.ToString() + "\r\n";
                   }
               }
           }
           catch (Exception ex) {
               throw ex;
           }
           return pResult;
       }
       /// <summary>
       /// Adds one tree node for pDiagnostic to pNodes, then adds its children below it. The label
       /// is the name followed, in brackets, by the number of base entries for a can report or by
       /// Totale otherwise. The new node is reached as the last entry of pNodes, which holds while
       /// the tree view does not sort its nodes. Returns pNodes.
       /// </summary>
       public static TreeNodeCollection GetDiagnosticResult(Diagnostica pDiagnostic, Component pComp, Base pBase, Can pCan, TreeNodeCollection pNodes) {
           try {
               if (pCan != null)
                   pNodes.Add(pDiagnostic.nomeSF + " (" + pDiagnostic.BaseName.Count + ")");
               else
                   pNodes.Add(pDiagnostic.nomeSF + " (" + pDiagnostic.Totale + ")");
               // Nodes with a zero Totale are drawn black; the others keep the colour the tree
               // view gives them.
               if (pDiagnostic.Totale == 0) {
                   pNodes[pNodes.Count - 1].ForeColor = System.Drawing.Color.Black;
               }
               //CICLO RICORSIVO AL TRONCO DELLA DIGANOSTICA
               if (pDiagnostic.myList.Count > 0) {
                   for (int i = 0; i < pDiagnostic.myList.Count; i++) {
                       if (pCan != null) {
                           try {
                               // In a can report, children nest under the node just added; if that
                               // throws, the child goes into the same collection as its parent
                               // instead.
                               GetDiagnosticResult(pDiagnostic.myList[i], pComp, pBase, pCan, pNodes[pNodes.Count - 1].Nodes);
                           } catch {
                               GetDiagnosticResult(pDiagnostic.myList[i], pComp, pBase, pCan, pNodes);
                           }
                       } else {
                           // Outside a can report, children are shown only for nodes without base
                           // entries, so a node that carries base counts ends its branch.
                           if (pDiagnostic.BaseName.Count == 0) {
                               GetDiagnosticResult(pDiagnostic.myList[i], pComp, pBase, pCan, pNodes[pNodes.Count - 1].Nodes);
                           }
                       }
                   }
               }
               //SE QUESTO CONTIENE SOLO RIFERIMENTI AD ARRAY BASI, CONTINUO A CICLARE
               else if (pComp != null) {
                   // A component leaf lists each base entry as a black child node labelled with
                   // the code and, in brackets, the count.
                   for (int j = 0; j < pDiagnostic.BaseName.Count; j++) {
                       pNodes[pNodes.Count - 1].Nodes.Add(pDiagnostic.BaseName[j].BaseName + " (" + pDiagnostic.BaseName[j].BaseCount + ")");
                       pNodes[pNodes.Count - 1].Nodes[pNodes[pNodes.Count - 1].Nodes.Count - 1].ForeColor = System.Drawing.Color.Black;
                   }
               }
           }
           catch (Exception ex) {
               throw ex;
           }
           return pNodes;
       }
       /// <summary>
       /// Fills a leaf of the diagnostic tree from one last level. Its code becomes the name, its
       /// formulas and can associations are counted per base code in BaseName, and the sum of those
       /// counts is added to Totale. Each counted item either raises the entry for its base code or
       /// adds a new entry. Totale is added to, not reset, so filling the same object twice doubles
       /// it.
       /// </summary>
       public static Diagnostica GetDiagnosticLastLevel(Diagnostica pDiagnostic, LastLevel pLev, Component pComp, Base pBase, Can pCan) {
           try {
               //SE TROVO L'ID PROPRIO ALLA RIGA, INSERISCO IL VALORE ALL'INTERNO DELLA VARIABILE
               pDiagnostic.nomeSF = pLev.code;
               pLev.formulas.loadFormulas();
               for (int i = 0; i < pLev.formulas.Count; i++) {
                   //SE STO STAMPANDO DIAGNOSTICA PER IL COMPONENTE...
                   bool exists = false;
                   if (pComp != null) {
                       // A formula uses a component when the component's ID text sits at an even
                       // position of its "ID;quantity;" list, and such a formula is counted under
                       // its own base's code. Three formulas that use the component, two on base A
                       // and one on base B, leave A counted twice and B once.
                       if (Utilities.ExistComp(pLev.formulas[i].formula, pComp.ID.ToString())) {
                           //CONTO LE BASI PRESENTI OGNI VOLTA, PER EVENTUALMENTE AGGIUNFERLE ALL'ARRAY
                           Base myCurrentBase = globalVariables.GselectedDbStructure.bases.ItemFromID(pLev.formulas[i].baseId);
                           string baseCode = myCurrentBase.code;
                           //CERCO IL CODICE BASE CORRISPONDENTE, PER UN AGGIORNAMENTO DEL CONTATORE
                           for (int j = 0; j < pDiagnostic.BaseName.Count; j++) {
                               if (pDiagnostic.BaseName[j].BaseName == baseCode) {
                                   pDiagnostic.BaseName[j].BaseCount = pDiagnostic.BaseName[j].BaseCount + 1;
                                   exists = true;
                               }
                           }
                           //SE IL CODICE NON E' PRESENTE, LO AGGIUNGO
                           if (!exists) {
                               BaseName_Count myBaseName = new BaseName_Count();
                               myBaseName.BaseName = baseCode;
                               myBaseName.BaseCount = myBaseName.BaseCount + 1;
                               pDiagnostic.BaseName.Add(myBaseName);
                           }
                       }
                   }
                   if (pBase != null) {
                       // In a base report only formulas on that base count, all under its code, so
                       // this loop adds at most one entry to BaseName.
                       if (pLev.formulas[i].baseId == pBase.ID) {
                           string baseCode = pBase.code;
                           for (int j = 0; j < pDiagnostic.BaseName.Count; j++) {
                               if (pDiagnostic.BaseName[j].BaseName == baseCode) {
                                   pDiagnostic.BaseName[j].BaseCount = pDiagnostic.BaseName[j].BaseCount + 1;
                                   exists = true;
                               }
                           }
                           //SE IL CODICE NON E' PRESENTE, LO AGGIUNGO
                           if (!exists) {
                               BaseName_Count myBaseName = new BaseName_Count();
                               myBaseName.BaseName = baseCode;
                               myBaseName.BaseCount = myBaseName.BaseCount + 1;
                               pDiagnostic.BaseName.Add(myBaseName);
                           }
                       }
                   }
               }
               //FINE CICLO LAST LEVELS
               //CONTROLLO ADESSO SE C'E' UN INFORMAZIONE NELLA TABELLA CANSASS
               if (pCan != null) {
                   // Can associations are counted into the same BaseName list, each association
                   // naming the can raising the entry of its base.
                   pLev.cansAss.loadCansAss();
                   for (int i = 0; i < pLev.cansAss.Count; i++) {
                       bool notExist = true;
                       if (pLev.cansAss[i].canID == pCan.ID) {
                           //CONTO LE BASI PRESENTI OGNI VOLTA, PER EVENTUALMENTE AGGIUNFERLE ALL'ARRAY
                           Base myCurrentBase = globalVariables.GselectedDbStructure.bases.ItemFromID(pLev.cansAss[i].baseID);
                           string baseCode = myCurrentBase.code;
                           //CERCO IL CODICE BASE CORRISPONDENTE, PER UN AGGIORNAMENTO DEL CONTATORE
                           for (int j = 0; j < pDiagnostic.BaseName.Count; j++) {
                               if (pDiagnostic.BaseName[j].BaseName == baseCode) {
                                   pDiagnostic.BaseName[j].BaseCount = pDiagnostic.BaseName[j].BaseCount + 1;
                                   notExist = false;
                               }
                           }
                           //SE IL CODICE NON E' PRESENTE, LO AGGIUNGO
                           if (notExist) {
                               BaseName_Count myBaseName = new BaseName_Count();
                               myBaseName.BaseName = baseCode;
                               myBaseName.BaseCount = myBaseName.BaseCount + 1;
                               pDiagnostic.BaseName.Add(myBaseName);
                           }
                       }
                   }
               }
               // Totale grows by the sum over all entries, so A counted twice and B once add 3.
               for (int i = 0; i < pDiagnostic.BaseName.Count; i++) {
                   pDiagnostic.Totale = pDiagnostic.Totale + pDiagnostic.BaseName[i].BaseCount;
               }
           }
           catch (Exception ex) {
               throw ex;
           }
           return pDiagnostic;
       }


       /// <summary>
       /// Builds a merged structure in a new folder under LAB\Merging from the given sources, one
       /// system name per source in mySystemColl, then saves it and makes it the selected
       /// structure. Each source's base IDs are raised by idOffset, which grows by 1000 per source.
       /// Cans and components are merged by code and renumbered, and the old-to-new pairs kept in
       /// RefreshID lists are used to rewrite associations and formulas. A top level per source
       /// system sits above the source's own levels, so nSF becomes 4.
       /// </summary>
       public static DbStructure MergingDataBases(List<DbStructure> myDBcollection, List<string> mySystemColl, string MergeName, bool isRefresh) {
           DbStructure retDb = null;
           string[] allfolders = null;
           int numFolders = 0;
           try {
               numFolders = 0;
               try {
                   foreach (string pCurrentDB in Directory.GetDirectories(globalVariables.GstDataPath + "\\LAB\\Merging\\")) {
                       DirectoryInfo directoryMER = new DirectoryInfo(pCurrentDB);
                       //il direttorio deve metter anche A04 e non A004
                       int currentNum = 0;
                       if (directoryMER.Name.Length == 8) {
                           currentNum = int.Parse(directoryMER.Name.Substring(directoryMER.Name.Length - 1, 1));
                       }
                       else {
                           currentNum = int.Parse(directoryMER.Name.Substring(directoryMER.Name.Length - 2, 2));
                       }
                       if (numFolders < currentNum) {
                           numFolders = currentNum;
                       }
                   }
               }
               catch {
               }
               allfolders = Directory.GetDirectories(globalVariables.GstDataPath + "\\LAB\\Merging\\");
               int myNewLas = 0; //nome sarà posizionato in maniera pregressiva
               // A new merge is named after the count of existing merge folders plus one: with two
               // folders present and MergeName "Mix", the path ends in "Mix 3.0.0".
               if (!isRefresh) {
                   string[] mergeFolders = Directory.GetDirectories(globalVariables.GstDataPath + "\\LAB\\Merging\\");
                   myNewLas = mergeFolders.Length + 1;

                   //attenzione! se si cambia questo pezzo, ricordarsi di cambiare tutte le parti successive
                   //-> La struttura della cartella di merging e le scritture sul file xml, lo salva in questo modo
                   //Systems\\<nome_del_Merging\<nome_del_Merging <systemAppartenenza><revision>.<update.<ultima release>
                   retDb = new DbStructure(globalVariables.GstDataPath + "\\LAB\\Merging\\" + MergeName + " " + myNewLas + ".0.0");
                   retDb.config.ID = myNewLas;
               }
               else {
                   // On refresh, MergeName must end in "update.revision.x", each part a single
                   // digit. For "Mix 3.1.0", the digit at Length-3 is 1 and the digit at Length-5
                   // is 3, and the Replace leaves "Mix ". The new folder is therefore "Mix 3.2.0",
                   // with updateVersion 2.
                   int myRev = int.Parse(MergeName.Substring(MergeName.Length - 3, 1));
                   int myUpd = int.Parse(MergeName.Substring(MergeName.Length - 5, 1));
                   MergeName = MergeName.Replace(MergeName.Substring(MergeName.Length - 5), "");
                   retDb = new DbStructure(globalVariables.GstDataPath + "\\LAB\\Merging\\" + MergeName + myUpd + "." + (myRev + 1) + ".0");
                   retDb.config.ID = myUpd;
                   retDb.config.updateVersion = myRev + 1;
               }

               // Keys and level captions come from the first source. The merged structure takes
               // "Systems" as its top caption and shifts the source's first three captions down
               // one place.
               myDBcollection[0].config.load();
               string key1 = myDBcollection[0].config.key1;
               string key2 = myDBcollection[0].config.key2;
               string key3 = myDBcollection[0].config.key3;
               retDb.config.ID = 1;
               retDb.config.isMerge = true;
               // On refresh, MergeName has already been cut to its stem, such as "Mix " with its
               // trailing space, so code and description carry no version.
               retDb.config.code = MergeName;
               retDb.config.description = MergeName;
               retDb.config.nSF = 4;
               retDb.config.sf1 = "Systems";
               retDb.config.sf2 = myDBcollection[0].config.sf1;
               retDb.config.sf3 = myDBcollection[0].config.sf2;
               retDb.config.sf4 = myDBcollection[0].config.sf3;
               retDb.config.key1 = key1;
               retDb.config.key2 = key2;
               retDb.config.key3 = key3;
               retDb.config.date = (long)DateTime.Today.ToOADate();

               int idOffset = 0;
               long countBase = 0;
               long oldCompID = 0;
               List<RefreshID> OldNewIDcansColl = new List<RefreshID>();
               List<RefreshID> OldNewIDCompColl = new List<RefreshID>();
               for (int i = 0; i < myDBcollection.Count; i++) {
                   // The pairs of earlier sources keep their codes and new IDs but no longer match
                   // an old ID, so lookups for this source find only its own pairs.
                   foreach (RefreshID r in OldNewIDcansColl) {
                       r.OldID = -1;
                   }
                   foreach (RefreshID r in OldNewIDCompColl) {
                       r.OldID = -1;
                   }
                   myDBcollection[i].loadAll();
                   // Only key1 is compared, and a mismatch only shows a message; the merge goes
                   // on.
                   if (i > 0 && key1 != myDBcollection[i].config.key1) {
                       MessageBox.Show("Keys value are different from the selected databases");
                   }
                   // sf1 becomes the source's position plus one, and the old sf1 to sf3 move to
                   // sf2 to sf4. The ID is raised by the offset, so base 7 of the second source
                   // becomes 1007. Base IDs stay distinct across sources only while each source's
                   // IDs are below 1000.
                   for (int j = 0; j < myDBcollection[i].bases.Count; j++) {
                       long asf1 = myDBcollection[i].bases[j].sf1;
                       long asf2 = myDBcollection[i].bases[j].sf2;
                       long asf3 = myDBcollection[i].bases[j].sf3;
                       myDBcollection[i].bases[j].sf1 = i + 1;
                       myDBcollection[i].bases[j].sf2 = asf1;
                       myDBcollection[i].bases[j].sf3 = asf2;
                       myDBcollection[i].bases[j].sf4 = asf3;
                       myDBcollection[i].bases[j].ID = idOffset + myDBcollection[i].bases[j].ID;
                       retDb.bases.Add(myDBcollection[i].bases[j]);
                   }
                   // A can with a new code gets the offset plus its position as ID, so the third
                   // can of the second source becomes 1003 whatever its old ID was. The old and
                   // new IDs are recorded with the code so this source's references can be
                   // rewritten.
                   for (int j = 0; j < myDBcollection[i].cans.Count; j++) {
                       Can myCurrentCan = retDb.cans.ItemFromCode(myDBcollection[i].cans[j].code);
                       if (myCurrentCan == null) {
                           RefreshID myID = new RefreshID();
                           myID.OldID = myDBcollection[i].cans[j].ID;
                           myDBcollection[i].cans[j].ID = idOffset + (j + 1);
                           retDb.cans.Add(myDBcollection[i].cans[j]);
                           myID.Code = myDBcollection[i].cans[j].code;
                           myID.NewID = myDBcollection[i].cans[j].ID;
                           OldNewIDcansColl.Add(myID);
                       }
                       else {
                           for (int a = 0; a < OldNewIDcansColl.Count; a++) {
                               if (OldNewIDcansColl[a].Code == myDBcollection[i].cans[j].code) {
                                   OldNewIDcansColl[a].OldID = myDBcollection[i].cans[j].ID;
                                   break;
                               }
                           }
                       }
                   }
                   //aggiungo Basi e Coloranti
                   for (int j = 0; j < myDBcollection[i].components.Count; j++) {
                       oldCompID = myDBcollection[i].components[j].ID;
                       long newCompID = idOffset + (j+1);
                       // search returns -1 when no merged component has this code; numbering then
                       // works as for cans, the offset plus the position.
                       if (retDb.components.search(myDBcollection[i].components[j].code) == -1) {
                            myDBcollection[i].components[j].ID = idOffset + (j + 1);
                            retDb.components.Add(myDBcollection[i].components[j]);
                            RefreshID myRes = new RefreshID();
                            myRes.NewID = newCompID;
                            myRes.OldID = oldCompID;
                            myRes.Code = myDBcollection[i].components[j].code;
                            int refresh = -1;
                            // If a pair already has the same old ID, it is pointed at the new ID
                            // instead of a second pair being added. Lookups take the first match
                            // only.
                            for (int a = 0; a < OldNewIDCompColl.Count; a++) {
                                if (OldNewIDCompColl[a].OldID == oldCompID) {
                                    OldNewIDCompColl[a].NewID = newCompID;
                                    refresh = a;
                                    break;
                                }
                            }
                            if (refresh >= 0) {
                                OldNewIDCompColl[refresh].NewID = newCompID;
                            }
                            else {
                                OldNewIDCompColl.Add(myRes);
                            }
                       }
                       else {
                            // A component already merged by code keeps its ID, and the pair with
                            // that code takes this source's ID as its OldID, as for cans.
                            Component myCurrentComp = retDb.components.ItemFromCode(myDBcollection[i].components[j].code);
                            oldCompID = myCurrentComp.ID;
                            newCompID = myCurrentComp.ID;
                            for (int a = 0; a < OldNewIDCompColl.Count; a++) {
                                if (OldNewIDCompColl[a].Code == myDBcollection[i].components[j].code) {
                                    OldNewIDCompColl[a].OldID = myDBcollection[i].components[j].ID;
                                    break;
                                }
                            }
                       }
                                  
                   }
                   // Each source gets its own top level named after its system, and the source's
                   // first levels become its children.
                   IntermediateLevel myIntLev = new IntermediateLevel(retDb.firstLevels.FirstFreeID(), mySystemColl[i], mySystemColl[i]);
                   retDb.firstLevels.Add(myIntLev);
                   myDBcollection[i].firstLevels.load();
                   for (int j = 0; j < myDBcollection[i].firstLevels.Count; j++) {
                       IntermediateLevel myInt = (IntermediateLevel)myIntLev.nextLevels.ManageForPlugin(myDBcollection[i].firstLevels[j].code, myDBcollection[i].firstLevels[j].description);
                       myDBcollection[i].firstLevels[j].cansAss.loadCansAss();
                       for (int k = 0; k < myDBcollection[i].firstLevels[j].cansAss.Count; k++) {
                           // Can IDs are mapped through the old-to-new pairs and base IDs are
                           // raised by the offset; an unmapped can ID becomes 0. An association
                           // equal to one already under the target level is not added again.
                           CansAss ca = new CansAss(Utilities.GetNewIDFromOld(OldNewIDcansColl, myDBcollection[i].firstLevels[j].cansAss[k].canID), myDBcollection[i].firstLevels[j].cansAss[k].baseID + idOffset);
                           int foundIndex = myInt.cansAss.IndexOf(ca);
                           if (foundIndex < 0) {
                               ca.price = myDBcollection[i].firstLevels[j].cansAss[k].price;
                               myInt.cansAss.Add(ca);
                           }
                       }
                       ((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels.load();
                       for (int z = 0; z < ((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels.Count; z++) {
                           LastLevel myLast = (LastLevel)myInt.nextLevels.ManageForPlugin(((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z].code, ((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z].description);
                           ((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z].cansAss.loadCansAss();
                           for (int k = 0; k < ((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z].cansAss.Count; k++) {
                               CansAss ca = new CansAss(Utilities.GetNewIDFromOld(OldNewIDcansColl, ((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z].cansAss[k].canID), ((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z].cansAss[k].baseID + idOffset);
                               int foundIndex = myLast.cansAss.IndexOf(ca);
                               if (foundIndex < 0) {
                                   ca.price = ((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z].cansAss[k].price;
                                   myLast.cansAss.Add(ca);
                               }
                           }
                           ((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas.loadFormulas();
                           // Each formula is moved into the merged last level after its base ID is
                           // offset, its can ID is remapped and its component IDs are rewritten.
                           for (int x = 0; x < ((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas.Count; x++) {
                               ((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas[x].baseId = ((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas[x].baseId + idOffset ;
                               ((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas[x].canId =  Utilities.GetNewIDFromOld(OldNewIDcansColl, ((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas[x].canId);
                               //SE LA FORMULA CONTIENE UTLIZZO UN CODICE E DUNQUE BISOGNA CAMBIARE L'ID FORMULA
                               string myFormula = ((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas[x].formula;
                               // Formulas are "componentID;quantity;" pairs ending in ";".
                               // "12;3.5;40;1;" splits into five parts, and the loop bound drops
                               // the empty last part. The IDs 12 and 40 at even positions are
                               // mapped, while the quantities are copied. A last part without a
                               // closing ";" is not copied.
                               string[] myArrayFormula = myFormula.Split(';');
                               string myNewFormula = "";
                               for (int pFor = 0; pFor < myArrayFormula.Length - 1; pFor++) {
                                   if (pFor % 2 == 0) {
                                       myNewFormula = myNewFormula + Utilities.GetNewIDFromOld(OldNewIDCompColl, long.Parse(myArrayFormula[pFor])) + ";";
                                   }
                                   else {
                                       myNewFormula = myNewFormula + myArrayFormula[pFor] + ";";
                                   }
                               }
                               ((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas[x].formula = myNewFormula;
                               myLast.formulas.Add(((LastLevel)((IntermediateLevel)myDBcollection[i].firstLevels[j]).nextLevels[z]).formulas[x]);
                           }

                       }
                   }
                   // The next source's IDs start 1000 higher.
                   idOffset = idOffset + 1000;
               }
               // The merged structure is saved and made the selected one before the success
               // message; exceptions are rethrown to the caller.
               retDb.saveAll();
               globalVariables.GselectedDbStructure = retDb;
               MessageBox.Show("Database Result created correctly");
           }
           catch (Exception ex) {
               throw ex;
           }
           return retDb;
       }
       /// <summary>
       /// Records a merge in LAB\AppData\MergingDatabases.xml. The merge's section holds its name,
       /// the number of paths, and one numbered path and system name for each system with at least
       /// one checked database. pPathColl is read in step with that numbering, so it needs one path
       /// per such system, in order. A new merge's section is "MergeName N.0.0", with N the digit
       /// found below; a refresh parses MergeName as MergingDataBases does and bumps the revision.
       /// </summary>
       public static void WriteXml(List<Sistema_DB> pMyListSystem_DB, List<string> pPathColl, string pMergeName, bool pIsRefresh) {
           int COUNTER = 0;
           bool hasChecked = false;
           string[] allfolders = Directory.GetDirectories(globalVariables.GstDataPath + "\\LAB\\Merging\\");
           int myNewLas = allfolders.Length + 1;
           int maxUpdate = 1;
           int folderUpdate = 1;
           // Takes the largest single digit at Length-5 over all merge folders, starting from 1,
           // as the version of the newest merge folder, which names the section and its merge.
           for (int i = 0; i < allfolders.Length; i++) {
               // Each folder name must end in "d.d.d" with single digits, or int.Parse throws; the
               // method has no catch.
               folderUpdate = int.Parse(allfolders[i].Substring(allfolders[i].Length - 5, 1));
               if (folderUpdate > maxUpdate) {
                   maxUpdate = folderUpdate;
               }
           }




           AMS.Profile.Xml myXml = new AMS.Profile.Xml(globalVariables.GstDataPath + "\\LAB\\AppData\\MergingDatabases.xml");
           if (!pIsRefresh) {
               /******************* APPENDI ************************/
               myXml.SetValue(pMergeName + " " + maxUpdate + ".0.0", "Merging Name", pMergeName + " " + maxUpdate + ".0.0");
               for (int i = 0; i < pMyListSystem_DB.Count; i++) {
                   // Several checked databases in one system write the same System Path key with
                   // the same value, because COUNTER moves only once per system.
                   for (int j = 0; j < pMyListSystem_DB[i].databases.Count; j++) {
                       if (pMyListSystem_DB[i].databases[j].isChecked) {
                           myXml.SetValue(pMergeName + " " + maxUpdate + ".0.0", "CountDB", pPathColl.Count);
                           myXml.SetValue(pMergeName + " " + maxUpdate + ".0.0", "System Path" + (COUNTER + 1), pPathColl[COUNTER]);
                           hasChecked = true;
                       }
                   }
                   if (hasChecked == true) {
                       myXml.SetValue(pMergeName + " " + maxUpdate + ".0.0", "System Name" + (COUNTER + 1), pMyListSystem_DB[i].sistema);
                       COUNTER = COUNTER + 1;
                       hasChecked = false;
                   }
               }
           }
           else {
               /******************* REFRESH ************************/
               //Merging Name 1.4.2.CountDB
               int newRevision = int.Parse(pMergeName.Substring(pMergeName.Length - 3, 1)) + 1;
               int update = int.Parse(pMergeName.Substring(pMergeName.Length - 5, 1));
               pMergeName = pMergeName.Replace(pMergeName.Substring(pMergeName.Length - 5), "");
               string newname =  pMergeName + update + "." + newRevision + ".0";
               myXml.SetValue(newname, "Merging Name", newname);
               for (int i = 0; i < pMyListSystem_DB.Count; i++) {
                      for (int j = 0; j < pMyListSystem_DB[i].databases.Count; j++) {
                       if (pMyListSystem_DB[i].databases[j].isChecked) {
                           myXml.SetValue(newname, "CountDB", pPathColl.Count);
                           myXml.SetValue(newname, "System Path" + (COUNTER + 1), pPathColl[COUNTER]);
                           hasChecked = true;
                       }
                   }
                   if (hasChecked == true) {
                       myXml.SetValue(newname, "System Name" + (COUNTER + 1), pMyListSystem_DB[i].sistema);
                       COUNTER = COUNTER + 1;
                       hasChecked = false;
                   }
               }
           }
       }
       /// <summary>
       /// True as soon as any structure's components contain the code; an empty list gives false.
       /// </summary>
       public static bool searchInAll(List<DbStructure> pMyDBcoll, string pCode) {
           try {
               bool retVal = false;
               for (int k = 0; k < pMyDBcoll.Count; k++) {
                   int ind = pMyDBcoll[k].components.search(pCode);
                   if (ind != -1) {
                       retVal = true;
                       break;
                   }
               }
               return retVal;
           }
           catch (Exception ex) {
               throw ex;
           }
       }



       /// <summary>
       /// Replaces OldComp with NewComp wherever it is a component ID, that is at an even position
       /// of the "ID;quantity;" list; quantities are never touched, even when they read the same.
       /// "3;7;7;5;" with 7 replaced by 9 gives "3;7;9;5;". The part after the last ";" is dropped,
       /// so the result ends in ";" or is empty.
       /// </summary>
       public static string RestituisciNuovaFormula(string sFormula, string OldComp, string NewComp) {
           try {
               //SE E' CONTENUTA ALLA POSIZIONE IMPARI, SOSTITUISCO CON IL NUOVO IDCOMP
               string[] myArrayFormula = sFormula.Split(';');
               string myNewFormula = "";
               for (int p = 0; p < myArrayFormula.Length - 1; p++) {
                   if (p % 2 == 0) {
                       if (myArrayFormula[p] == OldComp) {
                           myNewFormula = myNewFormula + NewComp + ";";
                       }
                       else {
                           myNewFormula = myNewFormula + myArrayFormula[p] + ";";
                       }
                   }
                   else {
                       myNewFormula = myNewFormula + myArrayFormula[p] + ";";
                   }
               }
               return myNewFormula;
           }
           catch (Exception ex) {
               throw ex;
           }
       }
       /// <summary>
       /// True when pCompID appears at an even position of the "ID;quantity;" list, compared as
       /// exact text, so "5" does not match "05". In "5;12;8;5;" the ID 5 matches at position 0,
       /// while 12 would not match because it is a quantity.
       /// </summary>
       public static bool ExistComp(string sFormula, string pCompID) {
           bool retVal = false;
           try {
               string[] myArrayFormula = sFormula.Split(';');
               for (int p = 0; p < myArrayFormula.Length - 1; p++) {
                   if (p % 2 == 0) {
                       if (myArrayFormula[p] == pCompID) {
                           retVal = true;
                       }
                   }
               }
           }
           catch (Exception ex) {
               throw ex;
           }
           return retVal;
       }
       /// <summary>
       /// Collects every database folder of every system folder under LAB\Systems, in sorted name
       /// order, and exports them all into one package.
       /// </summary>
       public static void ExportAll(string pDestPath, string pDBname) {
           List<DB_Path> myAggList = new List<DB_Path>();
           List<string> MyList = RestituisciMergingDB(globalVariables.GstDataPath + "\\LAB\\Systems");
           for (int i = 0; i < MyList.Count; i++) {
               List<string> MyList2 = RestituisciMergingDB(globalVariables.GstDataPath + "\\LAB\\Systems\\" + MyList[i]);
               for (int j = 0; j < MyList2.Count; j++) {
                   DB_Path myDBPath = new DB_Path();
                   myDBPath.Name = MyList2[j];
                   myDBPath.Path = globalVariables.GstDataPath + "\\LAB\\Systems\\" + MyList[i] + "\\" + MyList2[j];
                   myAggList.Add(myDBPath);
               }
           }
           ExportDBforLab(myAggList, pDestPath, pDBname);


       }
       /// <summary>
       /// Works like ExportAll but only for the system folders whose names equal an entry of
       /// mySystems; a name listed twice adds its databases twice.
       /// </summary>
       public static void ExportFromListSystems(List<string> mySystems,string pDestPath, string pDBname) {
           List<DB_Path> myAggList = new List<DB_Path>();
           List<string> MyList = RestituisciMergingDB(globalVariables.GstDataPath + "\\LAB\\Systems");
           for (int i = 0; i < MyList.Count; i++) {
               for (int j = 0; j < mySystems.Count; j++) {
                   if (mySystems[j] == MyList[i]) {
                       List<string> MyList2 = RestituisciMergingDB(globalVariables.GstDataPath + "\\LAB\\Systems\\" + MyList[i]);
                       for (int k = 0; k < MyList2.Count; k++) {
                           DB_Path myDBPath = new DB_Path();
                           myDBPath.Name = MyList2[k];
                           myDBPath.Path = globalVariables.GstDataPath + "\\LAB\\Systems\\" + MyList[i] + "\\" + MyList2[k];
                           myAggList.Add(myDBPath);
                       }
                   }
               }
           }
           ExportDBforLab(myAggList, pDestPath, pDBname);
       }

       /// <summary>
       /// Largest number of database folders in any system under LAB\Systems, or -1 if reading fails.
       /// </summary>
       private static int CalcolaMax() {
           try {
               int MAX = 0;
               List<string> mySys = Utilities.RestituisciMergingDB(globalVariables.GstDataPath + "\\LAB\\Systems");

               for (int i = 0; i < mySys.Count; i++) {
                   List<string> MyList = Utilities.RestituisciMergingDB(globalVariables.GstDataPath + "\\LAB\\Systems\\" + mySys[i]);
                   if (MyList.Count > MAX) {
                       MAX = MyList.Count;
                   }
               }
               return MAX;
           }
           catch {
               return -1;
           }
       }
       /// <summary>
       /// Exports up to pN of each system's newest databases, judged by the single-digit update and
       /// revision near the end of each folder name. A pN larger than the biggest database count of
       /// any system shows a message and exports nothing.
       /// </summary>
       public static void systemWithVersion(int pN, string pDestPath, string pDBname) {
           List<DB_Path> myAggList = new List<DB_Path>();
           int bestUpdate = 0, revision = 0, update = 0, bestRevision = 0;
           int count = 0;
           //ricalcolo il max
           int MAX = CalcolaMax();
           // CalcolaMax returns -1 on failure, and any pN above the largest database count of a
           // system stops the export.
           if (pN > MAX) {
               MessageBox.Show("Impossible Export this Selecton");
               return;
           }
           List<string> MyList = RestituisciMergingDB(globalVariables.GstDataPath + "\\LAB\\Systems");
           for (int i = 0; i < MyList.Count; i++) {
               bestUpdate = 0;
               revision = 0;
               update = 0;
               bestRevision = 0;
               // Counters and best values restart for each system, so pN applies to each system
               // separately.
               count = 0;
               List<string> MyList2 = RestituisciMergingDB(globalVariables.GstDataPath + "\\LAB\\Systems\\" + MyList[i]);
               // When a name does not parse, the catch keeps the previous value of update or
               // revision.
               for (int j = MyList2.Count - 1; j >= 0; j--) {
                   try {
                       update = int.Parse(MyList2[j].Substring(MyList2[j].Length - 5, 1));
                   }
                   catch {
                   }
                   if (update == bestUpdate) {
                       bestRevision = 0;
                   }
                   if (update >= bestUpdate) {
                       bestUpdate = update;
                       try {
                           revision = int.Parse(MyList2[j].Substring(MyList2[j].Length - 3, 1));
                       }
                       catch {
                       }
                       if (revision >= bestRevision) {
                           bestRevision = revision;
                           DB_Path myDBPath = new DB_Path();
                           myDBPath.Name = MyList2[j];
                           myDBPath.Path = globalVariables.GstDataPath + "\\LAB\\Systems\\" + MyList[i] + "\\" + MyList2[j];
                           myAggList.Add(myDBPath);
                           count = count + 1;
                           if (count == pN) {
                               count = 0;
                               break;
                           }
                       }
                   }
               }
           }
           ExportDBforLab(myAggList, pDestPath, pDBname);
       }
       /// <summary>
       /// Writes a package script for the given databases into LAB\INNO\Tmp.iss from the template
       /// INNO\UpdateData_Lab.iss in the application folder. It then copies the template's Icon
       /// folder beside the script, runs INNO\Compiler\ISCC.exe on it and reports the exit code in
       /// a message box. Waiting for the compiler blocks the calling thread.
       /// </summary>
       public static void ExportDBforLab(List<DB_Path> pListDB, string pDestPath, string pDBname) {
           string myIssComp = "";
           string myIsstmp = "";
           myIsstmp = globalVariables.GstDataPath + "\\LAB\\INNO\\Tmp.iss";
           myIssComp = Application.StartupPath + "\\INNO\\UpdateData_Lab.iss";

           // The working folder must exist before the icon copy and the script write, which both
           // need it.
           if (!Directory.Exists(globalVariables.GstDataPath + "\\LAB\\INNO")) {
               Directory.CreateDirectory(globalVariables.GstDataPath + "\\LAB\\INNO");
           }

           
           // Only the Icon folder's files are copied, not its subfolders, and copyDirectory
           // swallows any failure here.
           copyDirectory(Application.StartupPath + "\\INNO\\Icon", globalVariables.GstDataPath + "\\LAB\\INNO\\Icon", false);

           // File.CreateText overwrites any earlier Tmp.iss, and both files are closed by their
           // using blocks before the compiler runs.
           using (StreamWriter outputTemporaneo = File.CreateText(myIsstmp)) {
               //MODIFICO FILE ISS
               using (StreamReader inputiss = new StreamReader(myIssComp, System.Text.Encoding.UTF8)) {
                   string Line = "";
                   string SaveLine = "";
                   while ((Line = inputiss.ReadLine()) != null) {
                       // The description and database-name placeholders get fixed text on every
                       // line.
                       Line = Line.Replace("|*DESCRIPTION*|", "Nuovo");
                       Line = Line.Replace("{DBNAME}", Utilities.ValidFileorFolderName("NuovoDB"));
                       // A line holding the |*INDEXComp*| marker is written once per database,
                       // with the index from 1 and the folder name filled in. The first copy comes
                       // from Line, which is then emptied; the Source test below fails and an
                       // empty line is written in its place. Later copies start from SaveLine, the
                       // untouched template line. With no databases the line passes through
                       // unchanged.
                       if (Line.IndexOf("|*INDEXComp*|") != -1) {
                           for (int i = 0; i < pListDB.Count; i++) {
                               if (i == 0) {
                                   SaveLine = Line;
                                   Line = Line.Replace("|*INDEXComp*|", (i + 1).ToString());
                                   Line = Line.Replace("|*NOMEDB*|",  pListDB[i].Name);
                                   outputTemporaneo.WriteLine(Line);
                                   Line = "";
                               }
                               else {
                                   string RepairLine = "";
                                   RepairLine = SaveLine;
                                   RepairLine = RepairLine.Replace("|*INDEXComp*|", (i + 1).ToString());
                                   RepairLine = RepairLine.Replace("|*NOMEDB*|",  pListDB[i].Name);
                                   outputTemporaneo.WriteLine(RepairLine);
                               }
                           }
                       }
                       // A line starting with Source is written once per database instead, with
                       // the folder path, the index and the path from LAB\ onward filled in. With
                       // no databases the line is dropped.
                       if (Line.IndexOf("Source") == 0) {
                           for (int i = 0; i < pListDB.Count; i++) {
                               if (i == 0) {
                                   SaveLine = Line;

                                   Line = Line.Replace("|*SOURCE*|", pListDB[i].Path + "\\");
                                   // Everything before "LAB\" is cut from the folder path, so
                                   // "D:\Data\LAB\Systems\S1\DB 1.0.0" gives "LAB\Systems\S1\DB
                                   // 1.0.0", which replaces the template's "LAB\SYSTEMS\" text.
                                   // That match is case-sensitive, and a path without "LAB\" makes
                                   // Substring throw.
                                   string newPath = pListDB[i].Path.Replace(pListDB[i].Path.Substring(0, pListDB[i].Path.IndexOf("LAB\\")), "");
                                   Line = Line.Replace("LAB\\SYSTEMS\\", newPath);
                                   Line = Line.Replace("|*INDEX*|", (i + 1).ToString());
                                   outputTemporaneo.WriteLine(Line);
                               }
                               else {
                                   string RepairLine = "";
                                   RepairLine = SaveLine;
                                   RepairLine = RepairLine.Replace("|*SOURCE*|", pListDB[i].Path + "\\");
                                   string newPath = pListDB[i].Path.Replace(pListDB[i].Path.Substring(0, pListDB[i].Path.IndexOf("LAB\\")), "");
                                   RepairLine = RepairLine.Replace("LAB\\SYSTEMS\\", newPath);
                                   RepairLine = RepairLine.Replace("|*INDEX*|", (i + 1).ToString());
                                   outputTemporaneo.WriteLine(RepairLine);
                               }
                           }
                       }
                       else {
                           outputTemporaneo.WriteLine(Line);
                       }
                   }
               }
           }
           // Start the process.
           string fn = Application.StartupPath + "\\INNO\\Compiler\\ISCC.exe";
           // Short paths are taken after the script is closed, because GetShortPathName works only
           // on paths that exist. An empty result leaves that switch empty on the command line.
           string shortIssPath = Utilities.GetShortPath(myIsstmp);
           string shortDestPath = Utilities.GetShortPath(pDestPath);
           // Double quotes are removed from the output name so it cannot end the quoted /F
           // argument early, and a null name becomes empty.
           string safeDBname = (pDBname ?? "").Replace("\"", "");
           System.Diagnostics.Process myProcess = System.Diagnostics.Process.Start(
                fn /* file name*/, "/O\"" + shortDestPath + "\" /F\"" + safeDBname + "\" \"" + shortIssPath + "\"");
           myProcess.WaitForExit();
           string exitCode = myProcess.ExitCode.ToString();
           // Exit code 0 means success, 1 bad parameters and 2 a failed compile, as the messages
           // say; any other code gets the generic error.
           switch (exitCode) {
               case "0":
                   MessageBox.Show("File created succesful");
                   break;
               case "1":
                   MessageBox.Show("Error: invalid paramiters for creating the file");
                   break;
               case "2":
                   MessageBox.Show("Error compiled file failed");
                   break;
               default:
                   MessageBox.Show("Error: impossible to create the file");
                   break;
           }
       }
       /// <summary>
       /// Folder names only, not full paths, sorted by name. On an error it returns what was
       /// collected so far, possibly an empty list.
       /// </summary>
       public static List<string> RestituisciMergingDB(string pPath) {
           List<string> myDir = new List<string>();
           try {
               foreach (string sitem in Directory.GetDirectories(pPath)) {
                   DirectoryInfo directory = new DirectoryInfo(sitem);
                   myDir.Add(directory.Name);
               }
               // The default string sort compares text, so "DB 10.0.0" comes before "DB 2.0.0";
               // systemWithVersion walks this order from its end.
               myDir.Sort();
           }
           catch {
               return myDir;
           }
           return myDir;
       }
       /// <summary>
       /// Returns file names only, in the order Directory.GetFiles gives them. Unlike
       /// RestituisciMergingDB, it lets a missing or unreadable folder throw.
       /// </summary>
       public static List<string> RestituisciFileName(string pPath) { 
           List<string> myDir = new List<string>(); 
           foreach (string sitem in Directory.GetFiles(pPath)) { 
               FileInfo directory = new FileInfo(sitem); 
               myDir.Add(directory.Name); 
           }
           return myDir; 
       }

       /// <summary>
       /// Opens the workbook through setXLSPath and returns the value in the third column of each
       /// row of the schema table that DataAccess reports, in schema order.
       /// </summary>
       public static List<string> RestituisciNomiTabelle(string pFilePath) {
           List<string> MyListTableName = new List<string>();
           DataAccess myData = new DataAccess();
           myData.setXLSPath(pFilePath);
           DataTable schemaTable = myData.restituisciSchemaDb();
           string MyTableName = "";
           //TableName
           foreach (DataRow myRow in schemaTable.Rows) {
               MyTableName = myRow[2].ToString();
               MyListTableName.Add(MyTableName);
           }
           return MyListTableName;
       }
       /// <summary>
       /// Does the same for an Access file opened through setDbPath; caricaDBstructureForADVsearch
       /// uses it to look for the AdvSearch table.
       /// </summary>
       public static List<string> RestituisciNomiTabelleAccess(string pFilePath) {
           List<string> MyListTableName = new List<string>();
           DataAccess myData = new DataAccess();
           myData.setDbPath(pFilePath);
           DataTable schemaTable = myData.restituisciSchemaDb();
           string MyTableName = "";
           //TableName
           foreach (DataRow myRow in schemaTable.Rows) {
               MyTableName = myRow[2].ToString();
               MyListTableName.Add(MyTableName);
           }
           return MyListTableName;
       }
       /// <summary>
       /// Reads a sheet's column names by running SELECT * and asking the reader for each visible
       /// field's name; no rows are read. Closing brackets are removed from the name so it stays
       /// inside the bracket quoting, and "$" is appended as the sheet suffix, so "Data" becomes
       /// [Data$].
       /// </summary>
       public static List<string> RestituisciNomiColonne(string pFilePath, string tableName) {
           string sql = "SELECT * FROM [" + (tableName ?? "").Replace("]", "") + "$]";
           List<string> fields = new List<string>();
           DataAccess myData = new DataAccess();
           myData.setXLSPath(pFilePath);
           WithNullDataReader reader = myData.restituisciDataReader(sql);
           for (int t = 0; t < reader.VisibleFieldCount; t++) {
               fields.Add(reader.GetName(t));
           }
           reader.Close();
           return fields;
       }
       /// <summary>
       /// Variant for workbooks opened through setXLSXPath: the name is bracketed as given, with no
       /// suffix added.
       /// </summary>
       public static List<string> RestituisciNomiColonneXLSX(string pFilePath, string tableName) {
           string sql = "SELECT * FROM [" + (tableName ?? "").Replace("]", "") + "]";
           List<string> fields = new List<string>();
           DataAccess myData = new DataAccess();
           myData.setXLSXPath(pFilePath);
           WithNullDataReader reader = myData.restituisciDataReader(sql);
           for (int t = 0; t < reader.VisibleFieldCount; t++) {
               fields.Add(reader.GetName(t));
           }
           reader.Close();
           return fields;
       }
       /// <summary>
       /// Variant for an Access table: the name is bracketed with no suffix.
       /// </summary>
       public static List<string> RestituisciNomiColonneAccess(string pFilePath, string tableName) {
           string sql = "SELECT * FROM [" + (tableName ?? "").Replace("]", "") + "]";
           List<string> fields = new List<string>();
           DataAccess myData = new DataAccess();
           myData.setDbPath(pFilePath);
           WithNullDataReader reader = myData.restituisciDataReader(sql);
           for (int t = 0; t < reader.VisibleFieldCount; t++) {
               fields.Add(reader.GetName(t));
           }
           reader.Close();
           return fields;
       }
       /// <summary>
       /// Collapses runs of spaces to one by repeating the replace until no pair is left: "a    b"
       /// becomes "a  b" in the first pass and "a b" in the second. Tabs and other white space are
       /// left alone, and a null argument throws.
       /// </summary>
       public static string DeleteDoubleSpace(string pString) {
           while (pString.IndexOf("  ") >= 0) {
               pString = pString.Replace("  ", " ");
           }
           return pString;
       }
       /// <summary>
       /// Builds the advanced-search database for the selected structure. The template
       /// AdvSearch.mdb is copied from the base directory into the TMP folder, under a subfolder
       /// for the selected system and one for the database description. A connection to the copy is
       /// then opened in myDataForAdvSearch and filled through caricaDBstructureForADVsearch, with
       /// the key and table counters starting at 0. Errors end in the catch, which closes the
       /// connection.
       /// </summary>
       public static void CreaAdvSearchDB() {
           try {
               int INDEX_ID = 0;
               int cntKey = 0;
               FormulasCollection myADVFormulaColl = new FormulasCollection();

               myDataForAdvSearch = new DataAccess();

               globalVariables.GselectedDbStructure.config.load();
               // File.Copy without overwrite throws when the copy is already there, so a second
               // run for the same database ends in the catch.
               File.Copy(globalVariables._baseDirectory + "\\AdvSearch.mdb", globalVariables.GsystemPath + "\\..\\TMP\\" + globalVariables.GstSelectedSystem + "\\" + globalVariables.GselectedDbStructure.config.CompleteDescription() + "\\AdvSearch.mdb");
               myDataForAdvSearch.setDbPath(globalVariables.GsystemPath + "\\..\\TMP\\" + globalVariables.GstSelectedSystem + "\\" + globalVariables.GselectedDbStructure.config.CompleteDescription() + "\\AdvSearch.mdb");
               myDataForAdvSearch.OpenStaticConnection();
               //CARICO IL MONDO E CREO LA TABELLA AdvSearch SE NON ESISTE
               caricaDBstructureForADVsearch(ref myADVFormulaColl, ref INDEX_ID, ref cntKey);
               myDataForAdvSearch.CloseStaticConnection();
           }
           catch (Exception) {
               myDataForAdvSearch.CloseStaticConnection();

           }
       }
       /// <summary>
       /// Creates the AdvSearch key table when the template lacks it, with one to three key columns
       /// following nKeys. It then walks the selected structure down to each last level, loads its
       /// formulas with their keys and passes the level to RiempiAdvSearch. A first level may be a
       /// last level or an intermediate; an intermediate's children may be last levels or
       /// intermediates, and those intermediates' children must be last levels. Any exception
       /// silently ends the walk, keeping what was written so far.
       /// </summary>
       public static void caricaDBstructureForADVsearch(ref FormulasCollection ADVFormulaColl, ref int INDEXid, ref int cntKey) {

           try {
               bool tableExists = false;
               globalVariables.GselectedDbStructure.config.load();

               DataAccess mydata = myDataForAdvSearch;
               // The table list is read from the template AdvSearch.mdb, not from the working
               // copy.
               List<string> tableName = RestituisciNomiTabelleAccess(globalVariables._baseDirectory + "\\AdvSearch.mdb");
               for (int i = 0; i < tableName.Count; i++) {
                   if (tableName[i] == "AdvSearch") {
                       tableExists = true;
                   }
               }
               if (!tableExists) {
                   // An nKeys value outside 1 to 3 creates no table.
                   if (globalVariables.GselectedDbStructure.config.nKeys == 1) {
                       mydata.eseguiNonQuery("CREATE TABLE [AdvSearch] (ID int, Key1 string) ");
                   }
                   if (globalVariables.GselectedDbStructure.config.nKeys == 2) {
                       mydata.eseguiNonQuery("CREATE TABLE [AdvSearch] (ID int, Key1  string,Key2 string) ");
                   }
                   if (globalVariables.GselectedDbStructure.config.nKeys == 3) {
                       mydata.eseguiNonQuery("CREATE TABLE [AdvSearch] (ID int, Key1 string,Key2 string,Key3 string) ");
                   }
               }

               DbStructure struttura = globalVariables.GselectedDbStructure;
               struttura.firstLevels.load();
               //CICLO PRIMO LIVELLO
               for (int i = 0; i < struttura.firstLevels.Count; i++) {
                   //SE LIVELLO SUCCESSIVO E' UN INTERMEDIATE, QUANDI CARICO TUTTI I SOTTOLIVELLI, SENNO CARICO SOLAMENTE I FIGLI
                   if (struttura.firstLevels[i] is IntermediateLevel) {
                       IntermediateLevel myIntLev = (IntermediateLevel)struttura.firstLevels[i];
                       myIntLev.nextLevels.load();
                       for (int j = 0; j < myIntLev.nextLevels.Count; j++) {
                           if (myIntLev.nextLevels[j] is LastLevel) {
                               //Carica tutti i niveli + strutture
                               LastLevel myLast = (LastLevel)myIntLev.nextLevels[j];
                               myLast.formulas.loadFormulasKey();
                               RiempiAdvSearch(myLast, ref ADVFormulaColl, ref INDEXid, ref cntKey);
                           }
                           else {
                               IntermediateLevel myIntLev2 = (IntermediateLevel)myIntLev.nextLevels[j];
                               myIntLev2.nextLevels.load();
                               for (int w = 0; w < myIntLev2.nextLevels.Count; w++) {
                                   LastLevel myLast2 = (LastLevel)myIntLev2.nextLevels[w];
                                   myLast2.formulas.loadFormulasKey();
                                   RiempiAdvSearch(myLast2, ref ADVFormulaColl, ref INDEXid, ref cntKey);
                               }
                           }
                       }
                   }
                   else {
                       LastLevel myLast = (LastLevel)struttura.firstLevels[i];
                       myLast.formulas.loadFormulasKey();
                       RiempiAdvSearch(myLast, ref ADVFormulaColl, ref INDEXid, ref cntKey);
                   }
               }
           }
           catch (Exception) {
           }
       }
       /// <summary>
       /// Gives each distinct key combination among the level's formulas an ID and writes an
       /// AdvSearch row for it the first time it is seen. It then records where each formula lives
       /// through RiempiTabelleID. ADVFormulaColl holds one formula per combination, appended in
       /// order, so a combination's ID equals its collection index plus one.
       /// </summary>
       public static void RiempiAdvSearch(LastLevel myLast, ref FormulasCollection ADVFormulaColl, ref int INDEXid, ref int cntKey) {
           try {
               string mySql = "";
               for (int i = 0; i < myLast.formulas.Count; i++) {
                   //-1 mi serve per lasciare il count di myKeyCollection = al REALE (quelli cliccabili)
                   cntKey = ADVFormulaColl.search(globalVariables.GselectedDbStructure.config.nKeys, myLast.formulas[i].key1, myLast.formulas[i].key2, myLast.formulas[i].key3) + 1;
                   // search returns -1 for an unseen combination, which makes cntKey 0. The new ID
                   // is Count + 1 and the formula is appended at index Count, so a later search
                   // for the same keys yields the same ID: with 4 combinations known, a new one
                   // gets ID 5 at index 4.
                   if (cntKey == 0) {
                       cntKey = ADVFormulaColl.Count + 1;
                       // Key text has its single quotes doubled so it stays inside the SQL
                       // literal, and it is trimmed.
                       if (globalVariables.GselectedDbStructure.config.nKeys == 3)
                           mySql = "INSERT INTO [AdvSearch] ([ID], [Key1], [Key2], [Key3]) VALUES (" + cntKey + ",'" + myLast.formulas[i].key1.Replace("'", "''").Trim() + "','" + myLast.formulas[i].key2.Replace("'", "''").Trim() + "','" + myLast.formulas[i].key3.Replace("'", "''").Trim() + "');";
                       if (globalVariables.GselectedDbStructure.config.nKeys == 2)
                           mySql = "INSERT INTO [AdvSearch] ([ID], [Key1], [Key2]) VALUES (" + cntKey + ",'" + myLast.formulas[i].key1.Replace("'", "''").Trim() + "','" + myLast.formulas[i].key2.Replace("'", "''").Trim() + "');";
                       if (globalVariables.GselectedDbStructure.config.nKeys == 1)
                           mySql = "INSERT INTO [AdvSearch] ([ID], [Key1]) VALUES (" + cntKey + ",'" + myLast.formulas[i].key1.Replace("'", "''").Trim() + "');";

                       myDataForAdvSearch.eseguiNonQuery(mySql);
                       ADVFormulaColl.Add(myLast.formulas[i]);
                   }
                   // Every formula gets a location row under its combination's ID, whether the
                   // combination is new or not.
                   RiempiTabelleID(myLast, myLast.formulas[i], ref cntKey, ref INDEXid);
               }
           }
           catch (Exception) {
           }
       }
       /// <summary>
       /// Writes one row linking key ID pkeyIndex to a formula's place in the tree, with the level
       /// descriptions in the SF columns and the chain of IDs in FSel. Rows go to table IDn, where
       /// n grows by one every 2500 key IDs. pINDEX_IDmax, shared by ref, tracks the highest table
       /// created so far.
       /// </summary>
       public static void RiempiTabelleID(LastLevel pmyLLev, Formula pMyCurrentFormula, ref int pkeyIndex, ref int pINDEX_IDmax) {
           try {
               string mySql = "";
               //CALCOLO IL NOME DELLA TABELLA DA SELEZIONARE        
               int myIndexTable = 0;
               // An integer division: 1 to 2499 go to table ID1, 2500 to 4999 go to ID2, and
               // 5000 goes to ID3.
               myIndexTable = pkeyIndex / 2500 + 1;
               //SE IL NOME DELLA TABELLA NON E' PRESENTE ALL'INTERNO DELLA LISTA,
               //LA AGGIUNGO E LA CREO   CREO LA TABELLA, SE NON ESISTE         
               if (myIndexTable > pINDEX_IDmax) {
                   // A table is created the first time a key ID reaches it. IDs for new
                   // combinations rise one at a time, so tables are reached in order: with
                   // pINDEX_IDmax at 1, key 2500 creates ID2, while an older key maps to a table
                   // already made.
                   pINDEX_IDmax = myIndexTable;
                   myDataForAdvSearch.eseguiNonQuery("CREATE TABLE [ID" + pINDEX_IDmax + "] (ID int, SF1 string,SF2 string,SF3 string,FSel string) ");
               }
               // With three levels, SF1 holds the description of the level two parent steps above
               // the last level and SF2 holds the last level's own, while FSel is
               // "intermediateID;lastLevelID;formulaID". Quotes in descriptions are doubled for
               // the SQL literal.
               if (globalVariables.GselectedDbStructure.config.nSF == 3) {
                   IntermediateLevel tmpIntLev = (IntermediateLevel)pmyLLev.parent.parent;
                   mySql = "INSERT INTO [ID" + myIndexTable + "] ([ID], [SF1], [SF2], [FSel]) VALUES (" + pkeyIndex + ",'" + tmpIntLev.description.Replace("'", "''").Trim() + "','" + pmyLLev.description.Replace("'", "''").Trim() + "','" + tmpIntLev.ID + ";" + pmyLLev.ID + ";" + pMyCurrentFormula.ID + "');";
                   myDataForAdvSearch.eseguiNonQuery(mySql);
               }
               // With four, SF1 to SF3 hold the three level descriptions and FSel is
               // "intermediateID;intermediateID;lastLevelID;formulaID".
               if (globalVariables.GselectedDbStructure.config.nSF == 4) {
                   IntermediateLevel tmpIntLev2 = (IntermediateLevel)pmyLLev.parent.parent;
                   IntermediateLevel tmpIntLev1 = (IntermediateLevel)tmpIntLev2.parent.parent;
                   // This branch passes the values as query parameters, so the descriptions go in
                   // without quote doubling.
                   myDataForAdvSearch.eseguiNonQuery("INSERT INTO [ID" + myIndexTable + "] ([ID], [SF1], [SF2], [SF3], [FSel]) VALUES (?, ?, ?, ?, ?);", pkeyIndex, tmpIntLev1.description.Trim(), tmpIntLev2.description.Trim(), pmyLLev.description.Trim(), tmpIntLev1.ID + ";" + tmpIntLev2.ID + ";" + pmyLLev.ID + ";" + pMyCurrentFormula.ID);
               }
               // With two levels only the last level's description is stored, and FSel is
               // "lastLevelID;formulaID". Any other nSF value writes no row.
               if (globalVariables.GselectedDbStructure.config.nSF == 2) {
                   mySql = "INSERT INTO [ID" + myIndexTable + "] ([ID], [SF1], [FSel]) VALUES (" + pkeyIndex + ",'" + pmyLLev.description.Replace("'", "''").Trim() + "','" + pmyLLev.ID + ";" + pMyCurrentFormula.ID + "');";
                   myDataForAdvSearch.eseguiNonQuery(mySql);
               }
           }
           catch (Exception) {
           }
       }
       /// <summary>
       /// Returns the NewID of the first pair whose OldID equals pOldID, or 0 when none does.
       /// Because the first match wins, an old ID held by two pairs resolves to the earlier one.
       /// </summary>
       public static Int64 GetNewIDFromOld(List<RefreshID> pList, Int64 pOldID) {
           Int64 funcRetVal = 0;
           for (int i = 0; i < pList.Count; i++) {
               if (pList[i].OldID == pOldID) {
                   funcRetVal = pList[i].NewID;
                   break;
               }
           }
           return funcRetVal;
       }

      }



}

/*
 * Tests for DbStructure and its parts. Each test builds a sample database tree in a fresh folder
 * with Sample.Create and reads it back with Sample.Load. It then edits, saves or reloads, and
 * checks the values it reads. The tests cover the full load, the per-list loads and the
 * ListChanged events they raise, and the plugin load that stops at the first levels. They also
 * cover dedicated versus general bases, single-record saves, bulk saves and config saves, and
 * saveAll on the whole structure or on one level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using Formula;
using Xunit;

namespace Formula.Tests
{
    public class StructureTests
    {
        /// <summary>
        /// With three levels the sample holds intermediate level A1 over the last levels E and L.
        /// The asserted values are the ones the sample writes.
        /// </summary>
        [Theory]
        [InlineData(3)]
        public void LoadAllFindsWhatWasSaved(int nSF)
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, nSF);
            // Sample.Load builds a new DbStructure from the folder, so every assertion below
            // checks what came through the round trip to disk.
            DbStructure s = Sample.Load(dir);

            Assert.Equal(nSF, s.config.nSF);
            Assert.Equal("Test 7.0.0", s.config.CompleteDescription());
            Assert.Equal("White base", s.bases.ItemFromCode("BW").description);
            Assert.Equal("BD", s.bases.ItemFromID(2).code);
            // The lower-case text "yel" still finds the colorant at index 1.
            Assert.Equal(1, s.components.search("yel"));
            Assert.Equal(1.5f, s.components.ItemFromDesc("Oxide red").sw);
            Assert.Equal(2, s.cans.CanIDFromCode("5L"));
            // Cans 1 and 2 are taken (5L is 2), so FirstFreeID gives the next one, 3.
            Assert.Equal(3, s.cans.FirstFreeID());

            // firstLevels holds abstract levels, so the cast is needed to reach the intermediate
            // fields of A1.
            IntermediateLevel a = (IntermediateLevel)s.firstLevels[0];
            Assert.Equal("note 1", a.note1);
            Assert.Equal(4.5f, a.cansAss[0].price);
            LastLevel last = Sample.Last(s);
            // parent is the list that holds L and its sibling E, not a single level, so it is
            // indexed.
            Assert.Equal(new[] { "E", "L" }, new[] { last.parent[0].code, last.parent[1].code });
            Assert.Equal("EXT", last.extCode);
            Assert.Equal(3, last.cansAss[0].flags);
            Assert.Equal(new List<string> { "K1;K1 name", "K2;K2 name" }, last.formulas.GetKeys(2));
            // The lower-case key "k2" still finds the K2 formula.
            Formula f = last.formulas[last.formulas.search(1, "k2", "", "")];
            // The numeric fields come back as long and double, so the expected values are written
            // as 2L, 800d and -1L for Assert.Equal to match them by type.
            Assert.Equal(new object[] { 2L, 800d, "2;7;", 1L, -1L }, new object[] { f.baseId, f.baseQuantity, f.formula, f.canId, f.color });
            Assert.Equal(3, last.formulas.FirstFreeID());

            // The level's own load reads its row from the parent's database.
            a.note1 = "";
            // note1 is cleared first, so the assertion proves that load read the value again
            // instead of leaving the field untouched.
            a.load();
            Assert.Equal("note 1", a.note1);

            // A formula's own load reads its barcode too.
            DataAccess data = new DataAccess();
            data.setDbPath(last.formulas.path);
            // The barcodes are set by SQL straight on the formulas database, to 'B' followed by
            // each row's ID. Only a formula's own load can bring them into the objects.
            data.eseguiNonQuery("UPDATE Formulas SET Barcode = 'B' || ID");
            Formula loaded = new Formula();
            // A new Formula is loaded from an ID and a database path. f, which already came from
            // the list, reloads with its ID alone.
            loaded.load(1, last.formulas.path);
            f.load(2);
            Assert.Equal(new[] { "B1", "B2" }, new[] { loaded.barcode, f.barcode });
        }

        /// <summary>
        /// Returns the list's Count as seen by the last ListChanged event raised during load, or -1
        /// if load raises none. The lambda captures count, so each event overwrites it.
        /// </summary>
        static int CountAtLastChange(IBindingList list, Action load)
        {
            int count = -1;
            list.ListChanged += (sender, e) => count = list.Count;
            load();
            return count;
        }

        [Fact]
        public void LoadsTellBoundListsOfTheirItems()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            // Each load must raise ListChanged after its items are in. The counts seen are then
            // the full lists: two bases, cans, colorants and formulas, and one can association on
            // L.
            Assert.Equal(new[] { 2, 2, 2, 1, 2 }, new[] {
                CountAtLastChange(s.bases, s.bases.loadBases),
                CountAtLastChange(s.cans, s.cans.loadCans),
                CountAtLastChange(s.components, s.components.loadComponents),
                CountAtLastChange(last.cansAss, last.cansAss.loadCansAss),
                CountAtLastChange(last.formulas, last.formulas.loadFormulas) });
            last.formulas.loadFormulasKey();
            Assert.False(last.formulas.isEmpty);
        }

        [Fact]
        public void LoadForPluginLoadsTheFirstLevelsOnly()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            // The constructor is used instead of Sample.Load, so only LoadForPlugin has filled the
            // structure.
            DbStructure s = new DbStructure(dir);
            s.LoadForPlugin();
            Assert.Equal(2, s.bases.Count);
            IntermediateLevel a = (IntermediateLevel)s.firstLevels[0];
            // The plugin load of the structure leaves A1's next levels empty. A1's own
            // LoadForPlugin fills them.
            Assert.Empty(a.nextLevels);
            a.LoadForPlugin();
            Assert.Equal(2, a.nextLevels.Count);
        }

        [Fact]
        public void DedicatedBasesComeBeforeGeneralOnes()
        {
            string dir = Sample.NewFolder();
            DbStructure s = Sample.Create(dir, 3);
            // A second BW row shares ID 1 with the general white base. Its sf1 of 5 matches the 5
            // later passed to loadDedicatedBases and getNote1From.
            Base dedicated = (Base)s.bases.AddNew();
            dedicated.ID = 1;
            dedicated.code = "BW";
            dedicated.description = "White base for brand 5";
            dedicated.sf1 = 5;
            dedicated.note1 = "1.25";
            s.bases.saveAll();

            s.bases.loadDedicatedBases(true, 5);
            // The dedicated BW comes first, followed by the deep base.
            Assert.Equal(new[] { "White base for brand 5", "Deep base" }, new[] { s.bases[0].description, s.bases[1].description });
            // After loadGeneralBases, ID 1 is again the plain white base.
            s.bases.loadGeneralBases();
            Assert.Equal("White base", s.bases.ItemFromID(1).description);

            // The extra specific gravity in Note1 is read with a decimal point whatever the culture.
            s.bases.loadBases();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so "1.25" read with the thread culture
            // would not give 1.25. The finally block puts the previous culture back for the tests
            // that follow.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.25f, s.bases.getNote1From("BW", 5));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EditsAndDeletesSurviveAReload()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            s.bases.ItemFromCode("BW").description = "Bright white";
            s.bases.ItemFromCode("BW").barcode = "123";
            s.bases.saveAll();
            s.components.ItemFromCode("RED").sw = 1.75f;
            s.components.saveAll();
            // The cans list is never saved after RemoveAt, yet the reload no longer finds 5L. The
            // removal reaches the database by itself.
            s.cans.RemoveAt(s.cans.search("5L"));
            s.config.key3 = "Fan deck";
            s.config.save();
            LastLevel last = Sample.Last(s);
            last.formulas[0].note2 = "second";
            last.formulas[0].color = 0x123456;
            last.formulas.saveAll();
            // The second formula is removed. With K3 added, the reloaded list again counts two.
            last.formulas.RemoveItem(1, true);
            Formula added = (Formula)last.formulas.AddNew();
            added.key1 = "K3";
            last.formulas.saveAll();
            added.note1 = "edited after its insert";
            // The second saveAll must update the row the first one inserted. The edited note1 is
            // read back, and the count of two shows no second insert.
            last.formulas.saveAll();
            CansAss ca = (CansAss)last.cansAss.AddNew();
            ca.canID = 2;
            ca.baseID = 2;
            ca.price = 12f;
            last.cansAss.saveAll();
            last.description = "Renamed";
            last.save();
            // Removing sibling E from the parent list leaves L alone there after the reload.
            last.parent.RemoveItem(last.parent.search("E"), true);

            s = Sample.Load(dir);
            Assert.Equal("Bright white", s.bases.ItemFromID(1).description);
            // The barcode set before saveAll reads back empty.
            Assert.Equal("", s.bases.ItemFromID(1).barcode);
            Assert.Equal(1.75f, s.components.ItemFromID(1).sw);
            Assert.Equal(-1, s.cans.search("5L"));
            Assert.Equal("Fan deck", s.config.key3);
            last = Sample.Last(s);
            Assert.Equal("Renamed", last.description);
            Assert.Single(last.parent);
            Assert.Equal(2, last.formulas.Count);
            // note2 is kept, while the color set to 0x123456 reads back as -1.
            Assert.Equal(new object[] { "second", -1L }, new object[] { last.formulas[0].note2, last.formulas[0].color });
            Assert.Equal("edited after its insert", last.formulas[last.formulas.search(1, "K3", "", "")].note1);
            Assert.Equal(12f, last.cansAss[last.cansAss.search(2, 2)].price);
        }

        [Fact]
        public void RecordsSavedOneByOneGoToTheirOwnDatabase()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            // Each save follows a load that left the shared data access on another database.
            last.formulas.loadFormulas();
            Base b = s.bases.ItemFromCode("BW");
            b.description = "Saved alone";
            b.save();
            last.formulas.loadFormulas();
            Can can = s.cans.ItemFromCode("5L");
            can.description = "Saved alone";
            can.save();
            last.formulas.loadFormulas();
            Component c = s.components.ItemFromCode("RED");
            c.description = "Saved alone";
            c.save();
            CansAss ca = last.cansAss[0];
            ca.unitId = 6;
            // The two constructor arguments are the same pair later passed to search to find each
            // association. Neither new association goes through saveAll, so its own save has to
            // write it.
            CansAss added = new CansAss(2, 2);
            added.unitId = 5;
            last.cansAss.Add(added);
            CansAss finished = new CansAss(1, 2);
            finished.ISbaseQuantity = false;
            finished.unitId = 4;
            last.cansAss.Add(finished);
            s.bases.loadBases();
            ca.save();
            added.save();
            finished.save();

            s = Sample.Load(dir);
            Assert.Equal(new[] { "Saved alone", "Saved alone", "Saved alone" },
                new[] { s.bases.ItemFromID(1).description, s.cans.ItemFromCode("5L").description, s.components.ItemFromID(1).description });
            last = Sample.Last(s);
            // The unit IDs 6, 5 and 4 tell the three saves apart: the edit of an existing
            // association and two new ones.
            Assert.Equal(new long[] { 6, 5, 4 }, new[] { last.cansAss[last.cansAss.search(1, 1)].unitId,
                last.cansAss[last.cansAss.search(2, 2)].unitId, last.cansAss[last.cansAss.search(1, 2)].unitId });
        }

        [Fact]
        public void ConfigSavesWhateverChanged()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            s.config.sf4 = "Shade";
            s.config.save();
            s.config.isMerge = true;
            s.config.save();
            // A fresh load gives a separate Config, so both values must have come from disk.
            Config c = Sample.Load(dir).config;
            Assert.Equal(new object[] { "Shade", true }, new object[] { c.sf4, c.isMerge });

            // A value set back after a save is saved again.
            c.BeginEdit();
            c.key3 = "Fan deck";
            c.save();
            c.key3 = "Card";
            c.save();
            Assert.Equal("Card", Sample.Load(dir).config.key3);
        }

        [Fact]
        public void SaveAllWritesAnEqualStructureInPlaceElsewhereAndFromTheOriginal()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 4);
            List<float> progress = new List<float>();
            DbStructure s = Sample.Load(dir);
            // The handler keeps every progress value, and the last one must be 100.
            s.ProgressBarUpdateSave += (sender, value, type) => progress.Add(value);
            s.saveAll();
            Assert.Equal(100f, progress[progress.Count - 1]);
            string copy = Sample.NewFolder();
            // The one-folder form writes the loaded structure to another folder.
            s.saveAll(copy);
            string fromOriginal = Sample.NewFolder();
            // The two-folder form takes dir as the original and writes to fromOriginal.
            s.saveAll(dir, fromOriginal);

            // All three folders must load back equal: two of each list, A1 over A2, the level
            // notes, the formula string and the association quantity.
            foreach (string folder in new[] { dir, copy, fromOriginal })
            {
                DbStructure r = Sample.Load(folder);
                Assert.Equal(new[] { 2, 2, 2 }, new[] { r.bases.Count, r.components.Count, r.cans.Count });
                IntermediateLevel a1 = (IntermediateLevel)r.firstLevels[0];
                IntermediateLevel a2 = (IntermediateLevel)a1.nextLevels[0];
                Assert.Equal(new[] { "A1", "note 2", "Line" }, new[] { a1.code, a2.note1, r.config.sf3 });
                LastLevel last = Sample.Last(r);
                Assert.Equal(new[] { "n1", "n2", "n3" }, new[] { last.note1, last.note2, last.note3 });
                Assert.Equal("1;10.5;2;3;", last.formulas[0].formula);
                Assert.Equal(900f, last.cansAss[0].bfQuantity);
            }

            // A structure with no levels yet is saved too.
            string bare = Sample.NewFolder();
            s = new DbStructure(bare);
            ((Base)s.bases.AddNew()).code = "BW";
            progress.Clear();
            // Progress must still reach 100 when there are no levels to walk.
            s.ProgressBarUpdateSave += (sender, value, type) => progress.Add(value);
            s.saveAll();
            Assert.Equal(100f, progress[progress.Count - 1]);
            Assert.Equal("BW", Sample.Load(bare).bases[0].code);
        }

        [Fact]
        public void LevelSaveAllRewritesItsDatabaseWithItsChildren()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            IntermediateLevel a = (IntermediateLevel)s.firstLevels[0];
            // A1 and then L each rewrite their own database. The reload checks that A1 kept both
            // next levels and its association, and that L kept both formulas.
            a.saveAll();
            LastLevel last = Sample.Last(s);
            last.saveAll();

            s = Sample.Load(dir);
            a = (IntermediateLevel)s.firstLevels[0];
            Assert.Equal(2, a.nextLevels.Count);
            Assert.Single(a.cansAss);
            Assert.Equal(2, Sample.Last(s).formulas.Count);
        }
    }
}

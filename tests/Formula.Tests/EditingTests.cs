/*
 * Tests editing of the level tree on sample databases. The edits are cloning, copying, pasting,
 * moving and deleting levels and their can–base associations and formulas, and replacing, adding
 * and deleting colorants and bases through the levels. The tests also read and write formula
 * detail in ml and g, find bases and cans by description and position, validate, and import
 * through the plug-in calls. Each test works on a new folder and then reloads it with Sample.Load,
 * so the assertions check what reached the files. A formula string holds pairs of colorant ID and
 * quantity, each ended by ';': "1;10.5;2;3;" is 10.5 of colorant 1 and 3 of colorant 2.
 */
using System;
using System.Collections.Generic;
using Formula;
using Xunit;

namespace Formula.Tests
{
    public class EditingTests
    {
        /// <summary>
        /// The first top level of the sample, cast to IntermediateLevel.
        /// </summary>
        static IntermediateLevel A(DbStructure s)
        {
            return (IntermediateLevel)s.firstLevels[0];
        }

        /// <summary>
        /// Reads the array as pairs (ID, quantity): Comps(1, 40, 2, 60) gives components 1 at 40
        /// and 2 at 60. An odd count throws at idQty[i + 1].
        /// </summary>
        static List<Component_Qta> Comps(params double[] idQty)
        {
            List<Component_Qta> l = new List<Component_Qta>();
            for (int i = 0; i < idQty.Length; i += 2)
                l.Add(new Component_Qta { comp_ID = (long)idQty[i], comp_Qta = idQty[i + 1] });
            return l;
        }

        /// <summary>
        /// Joins each formula as key=recipe with one space between, e.g. "K1=1;10.5;2;3; K2=2;7;".
        /// </summary>
        static string Formulas(LastLevel l)
        {
            string r = "";
            foreach (Formula f in l.formulas)
                r += f.key1 + "=" + f.formula + " ";
            return r.Trim();
        }

        [Fact]
        public void LevelsAreClonedCopiedPastedMovedAndDeleted()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            LevelsCollection levels = last.parent;
            LastLevel empty = (LastLevel)levels[levels.search("E")];
            // The clone is named "CopyOf_L"; the copy/paste pairs below carry L's associations and
            // formulas into E, and a copy of L itself into the collection.
            last.CloneLevel();
            last.CopyCansAss();
            empty.PasteCansAss();
            last.copyFormule();
            empty.pasteFormule();
            last.CopyLevel();
            empty.PasteLevel();
            // The pasted level is last in the collection and is written only after its directory
            // exists and save runs.
            LastLevel pasted = (LastLevel)levels[levels.Count - 1];
            pasted.CreateEmptyDirectory();
            pasted.save();
            LastLevel added = (LastLevel)levels.AddNew();
            added.code = "N";
            added.description = "New";
            added.CreateEmptyDirectory();
            added.save();

            s = Sample.Load(dir);
            levels = Sample.Last(s).parent;
            // After reload the levels are listed by code: CopyOf_L, E, L, L, N.
            Assert.Equal("CopyOf_L;Last level|E;Empty level|L;Last level|L;Last level|N;New",
                string.Join("|", levels.GetCode_DescriptionList().ToArray()));
            LastLevel clone = (LastLevel)levels[0];
            // With IDs 1 and 2 taken, the clone, the pasted level and the new level get 3, 4 and
            // 5.
            Assert.Equal(new long[] { 3, 4, 5 }, new[] { clone.ID, levels[3].ID, levels[4].ID });
            Assert.Equal("K1=1;10.5;2;3; K2=2;7;", Formulas(clone));
            empty = (LastLevel)levels[1];
            Assert.Equal("K1=1;10.5;2;3; K2=2;7;", Formulas(empty));
            Assert.Equal(900f, empty.cansAss[empty.cansAss.search(1, 1)].bfQuantity);

            // L and E both hold can 1 with base 1: the level above keeps one of them.
            levels.RemoveItem(levels.search("N"), true);
            // Moves the associations of the levels below up into A1; L and E both hold can 1 with
            // base 1.
            A(s).MoveNextLevelsCansAss();
            s = Sample.Load(dir);
            levels = Sample.Last(s).parent;
            // search returns -1 for the removed N; the last level and E hold no associations after
            // the move.
            Assert.Equal(new[] { -1, 0, 0 }, new[] { levels.search("N"), Sample.Last(s).cansAss.Count, levels[1].cansAss.Count });
            Assert.Equal(2, A(s).cansAss.Count);
            // The price 9.5 kept for (1, 1) is the one L held.
            Assert.Equal(9.5f, A(s).cansAss[A(s).cansAss.search(1, 1)].price);
            // Removing with true leaves no first level after reload.
            s.firstLevels.RemoveItem(0, true);
            Assert.Empty(Sample.Load(dir).firstLevels);
        }

        [Fact]
        public void PastedAssociationsFormulasAndLevelsBelongToTheTarget()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            LevelsCollection levels = last.parent;
            LastLevel empty = (LastLevel)levels[levels.search("E")];
            empty.cansAss.Add(new CansAss(2, 2));
            empty.cansAss.saveAll();
            last.CopyCansAss();
            empty.PasteCansAss();
            // Changing E's pasted association leaves L's price at 9.5, so the paste made separate
            // objects.
            empty.cansAss[0].price = 7f;
            empty.cansAss.saveAll();
            Assert.Equal(9.5f, last.cansAss[0].price);
            last.copyFormule();
            empty.pasteFormule();
            Formula p = empty.formulas[1];
            // Only E's pasted formula takes the external code "P"; L's keeps "", as the later
            // assertion checks.
            p.salvaFormulaModificata(p.caricaFormula(false), false, "P");
            empty.formulas.saveAll();
            // The reload below expects E with only K2, so this removal is expected to reach the
            // file without saveAll.
            empty.formulas.RemoveAt(0);
            // A level copied from another collection is numbered where it is pasted.
            IntermediateLevel b = new IntermediateLevel(2, "B", "Brand B");
            s.firstLevels.Add(b);
            b.CreateEmptyDirectory();
            b.save();
            LastLevel d = new LastLevel(1, "D", "Level D");
            b.nextLevels.Add(d);
            d.CreateEmptyDirectory();
            d.save();
            d.CopyLevel();
            empty.PasteLevel();
            AbstractLevel pasted = levels[levels.Count - 1];
            pasted.CreateEmptyDirectory();
            pasted.save();

            s = Sample.Load(dir);
            last = Sample.Last(s);
            levels = last.parent;
            empty = (LastLevel)levels[levels.search("E")];
            // D had ID 1 in B's collection; pasted among IDs 1 and 2 it becomes 3, and E keeps 2.
            Assert.Equal(new long[] { 3, 2 }, new[] { levels[levels.search("D")].ID, empty.ID });
            Assert.Equal("K1=1;10.5;2;3; K2=2;7;", Formulas(last));
            Assert.Equal("K2=2;7;", Formulas(empty));
            Assert.Equal(new[] { "", "P" }, new[] { last.formulas[1].extCode, empty.formulas[0].extCode });
            Assert.Equal(new object[] { 1, 9.5f }, new object[] { last.cansAss.Count, last.cansAss[0].price });
            // E holds one association on base 1 at price 7, so the paste replaced E's own (2, 2)
            // association.
            Assert.Equal(new object[] { 1, 1L, 7f }, new object[] { empty.cansAss.Count, empty.cansAss[0].baseID, empty.cansAss[0].price });

            // Pasted into the level they were copied from, the associations stay and the formulas
            // are doubled.
            last.CopyCansAss();
            last.PasteCansAss();
            last.copyFormule();
            last.pasteFormule();
            last = Sample.Last(Sample.Load(dir));
            // Pasting associations into their own level adds no duplicate, while the formulas are
            // added again.
            Assert.Equal(new object[] { 1, 9.5f }, new object[] { last.cansAss.Count, last.cansAss[0].price });
            Assert.Equal("K1=1;10.5;2;3; K2=2;7; K1=1;10.5;2;3; K2=2;7;", Formulas(last));
        }

        [Fact]
        public void CloneLevelNamesTheCopyAfterTheFirstFreeIdWhateverItsLength()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            LevelsCollection levels = Sample.Last(Sample.Load(dir)).parent;
            LastLevel t = new LastLevel(12, "T", "Twelve");
            // The collection now holds IDs 1, 2 and 12.
            levels.Add(t);
            t.formulas.Add(Sample.NewFormula(1, "T1", 1, 500, "1;2;"));
            t.saveAll();
            t.CloneLevel();
            // The second clone finds "CopyOf_T" taken and is named "Copy(1)Of_T".
            t.CloneLevel();

            levels = Sample.Last(Sample.Load(dir)).parent;
            LastLevel c1 = (LastLevel)levels[levels.search("CopyOf_T")];
            LastLevel c2 = (LastLevel)levels[levels.search("Copy(1)Of_T")];
            // The clones take 13 and 14, one above the highest ID, not the gap at 3.
            Assert.Equal(new long[] { 13, 14 }, new[] { c1.ID, c2.ID });
            Assert.Equal("T1=1;2;", Formulas(c1));
            Assert.Equal("T1=1;2;", Formulas(c2));
        }

        [Fact]
        public void ClonesKeepTheirRecordsThroughSaveAll()
        {
            string dir = Sample.NewFolder();
            DbStructure s = Sample.Create(dir, 3);
            A(s).CloneLevel();
            Sample.Last(s).CloneLevel();
            // Both clones must survive one saveAll of the whole structure, including the
            // associations and the formulas of the level copied under the A1 clone.
            s.saveAll();

            s = Sample.Load(dir);
            LevelsCollection levels = Sample.Last(s).parent;
            LastLevel clone = (LastLevel)levels[levels.search("CopyOf_L")];
            Assert.Equal("K1=1;10.5;2;3; K2=2;7;", Formulas(clone));
            Assert.Single(clone.cansAss);
            IntermediateLevel a = (IntermediateLevel)s.firstLevels[s.firstLevels.search("CopyOf_A1")];
            Assert.Single(a.cansAss);
            Assert.Equal("K1=1;10.5;2;3; K2=2;7;", Formulas((LastLevel)a.nextLevels[a.nextLevels.search("L")]));
        }

        [Fact]
        public void ColorantsAndBasesAreMaintainedThroughTheLevels()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            IntermediateLevel a = A(s);
            // K1: base 1, 900, "1;10.5;2;3;"   K2: base 2, 800, "2;7;"
            a.ReplaceComponent(2, 2, Comps(1, 100), 2);
            a.ReplaceComponent(2, Comps(1, 100));
            a.AddComponent(10, 2, 1);
            // From K1 = 1;10.5;2;3; and K2 = 2;7;: K2's 7 of colorant 2 became 14 of colorant 1,
            // and K1's 3 of colorant 2 was added into colorant 1, 10.5 + 3 = 13.5. K1 then gained
            // 90 of colorant 2, which matches 10 × 900 / 100.
            Assert.Equal("K1=1;13.5;2;90; K2=1;14;", Formulas(Sample.Last(s)));
            // Removing colorant 1 leaves K1 = "2;90;" and K2 empty; DeleteEmptyFormulas then drops
            // K2.
            a.DeleteColorant(1, false);
            Sample.Last(s).formulas.DeleteEmptyFormulas();
            // Doubles base 1's quantity, 900 → 1800, before base 1 is renamed to base 2.
            a.MoltiplicaBase_qty(1, 2);
            a.ReplaceBase_ID(1, 2, true, true);
            // The reload expects K1 and the last level's association kept on base 2, while A1's
            // own associations are gone.
            a.DeleteFromBase_ID(2, false, true);

            s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            Assert.Equal("K1=2;90;", Formulas(last));
            Assert.Equal(new object[] { 2L, 1800d }, new object[] { last.formulas[0].baseId, last.formulas[0].baseQuantity });
            Assert.Equal(2, last.cansAss[0].baseID);
            Assert.Empty(A(s).cansAss);

            // 0.5 halves 1800 to 900; the call limited to base 1 misses K1, which is now on base
            // 2.
            last.formulas.ChangeBF(0.5f);
            last.formulas.ChangeBF(3f, 1);
            last.formulas.saveAll();
            Assert.Equal(900d, Sample.Last(Sample.Load(dir)).formulas[0].baseQuantity);
            // The two entries of colorant 5 (10 and 3) become one of 13.
            Assert.Equal("7;2;5;13;", a.correggiFormula("5;10;7;2;5;3;"));
            // Accepted when the quantities add up to 100: 40 + 60 passes, 40 alone fails.
            Assert.True(AbstractLevel.validaComponenti(Comps(1, 40, 2, 60)));
            Assert.False(AbstractLevel.validaComponenti(Comps(1, 40)));
            // 10.1 + 66.6 + 23.3 need not be exactly 100 in double arithmetic, yet they pass.
            Assert.True(AbstractLevel.validaComponenti(Comps(1, 10.1, 2, 66.6, 3, 23.3)));
            // K1's last colorant goes, and with true the emptied formula is removed from the
            // stored level.
            a.DeleteColorant(2, true);
            Assert.Empty(Sample.Last(Sample.Load(dir)).formulas);
        }

        [Fact]
        public void ReplaceAddAndDeleteKeepTheirFactorAndBaseFilter()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            last.ReplaceComponent(2d, 2, Comps(1, 100));
            last.ReplaceComponent(1, Comps(2, 100), 0);
            last.AddComponent(1, 2, 0);
            // K1's 3 of colorant 2 doubled to 6 and joined colorant 1, 10.5 + 6 = 16.5, and K2's 7
            // became 14 of colorant 1. The call filtered to base 0 changed nothing. Adding 1 gave
            // 9 to K1 and 8 to K2, 1 × 900 / 100 and 1 × 800 / 100.
            Assert.Equal("K1=1;16.5;2;9; K2=1;14;2;8;", Formulas(last));
            // Base 1 goes from the last level's formula and association; A1's association is on
            // base 2 and stays.
            A(s).DeleteFromBase_ID(1, true, true);

            s = Sample.Load(dir);
            Assert.Equal("K2=1;14;2;8;", Formulas(Sample.Last(s)));
            Assert.Empty(Sample.Last(s).cansAss);
            Assert.Equal(2, A(s).cansAss[0].baseID);
        }

        [Fact]
        public void BaseChangesReachTheAssociationsOfEveryLevel()
        {
            string dir = Sample.NewFolder();
            // With 4 the tree is A1 → A2 → L, so a base change must pass through two intermediate
            // levels.
            Sample.Create(dir, 4);
            DbStructure s = Sample.Load(dir);
            // Base 2 becomes 1 in A1's and A2's associations and in L's K2, as the assertion
            // checks.
            A(s).ReplaceBase_ID(2, 1, true, true);

            s = Sample.Load(dir);
            IntermediateLevel a2 = (IntermediateLevel)A(s).nextLevels[0];
            Assert.Equal(new long[] { 1, 1, 1 }, new[] { A(s).cansAss[0].baseID, a2.cansAss[0].baseID, Sample.Last(s).formulas[1].baseId });
            // All three levels now use only base 1, so deleting it empties every association and
            // both formulas.
            A(s).DeleteFromBase_ID(1, true, true);

            s = Sample.Load(dir);
            a2 = (IntermediateLevel)A(s).nextLevels[0];
            LastLevel last = Sample.Last(s);
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { A(s).cansAss.Count, a2.cansAss.Count, last.cansAss.Count, last.formulas.Count });
        }

        [Fact]
        public void FormulaDetailIsReadInMlAndGAndWrittenBack()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            Formula f = Sample.Last(s).formulas[0];
            List<Formula.SFormula> ml = f.caricaFormula(false);
            List<Formula.SFormula> g = f.caricaFormula(true);
            // caricaFormula(false) lists in ml; the colorant code comes from the component ID.
            Assert.Equal(new object[] { "RED", 10.5, 3d }, new object[] { ml[0].code, ml[0].qtaMl, ml[1].qtaMl });
            // Here grams are 1.5 and 2 times the ml values: 10.5 → 15.75 and 3 → 6.
            Assert.Equal(new[] { 15.75, 6d }, new[] { g[0].qtaG, g[1].qtaG });
            g[0].qtaG = 30;
            // Saving by weight with code "X" stores the gram values and marks the formula as by
            // weight.
            f.salvaFormulaModificata(g, true, "X");

            f = Sample.Last(Sample.Load(dir)).formulas[0];
            Assert.Equal(new object[] { "1;30;2;6;", true, "X" }, new object[] { f.formula, f.formulaByWeight, f.extCode });
            ml = f.caricaFormula(false);
            // Read back in ml the stored grams give 30 / 1.5 = 20 and 6 / 2 = 3.
            Assert.Equal(new[] { 20d, 3d }, new[] { ml[0].qtaMl, ml[1].qtaMl });

            // A recipe that names no colorant, and a save that fails, are not passed off as done.
            f.formula = "1;20;9;3;";
            // Colorant 9 is not in the sample's components, so reading the recipe throws.
            Assert.ThrowsAny<Exception>(() => f.caricaFormula(false));
            Formula lost = new Formula();
            lost.path = dir + "\\Missing.mdb";
            // The path names no file, so the save throws instead of returning.
            Assert.ThrowsAny<Exception>(() => lost.salvaFormulaModificata(ml, false));
        }

        [Fact]
        public void BasesAndCansAreFoundAndSetByDescriptionAndPosition()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            Formula f = last.formulas[1];
            Assert.Equal("Deep base", f.GetBaseDescription());
            Assert.True(f.SetBaseDescription("White base"));
            Assert.Equal(1, f.baseId);
            // Positions start at 0: position 1 is base 1 (White base), and 5 is past the end, so
            // it is refused.
            Assert.True(f.SetBasePosition(1));
            Assert.Equal(1, f.GetBasePosition());
            Assert.False(f.SetBasePosition(5));
            Assert.True(f.Validate());

            CansAss ca = last.cansAss[0];
            Assert.Equal(new[] { "One litre", "White base" }, new[] { ca.GetCanDescription(), ca.GetBaseDescription() });
            Assert.True(ca.SetCanDescription("Five litres"));
            Assert.True(ca.SetBaseDescription("Deep base"));
            // Setting by description resolves to IDs: "Five litres" is can 2 and "Deep base" base
            // 2.
            Assert.Equal(new long[] { 2, 2 }, new[] { ca.canID, ca.baseID });
            Assert.True(ca.SetCanPosition(0));
            Assert.True(ca.SetBasePosition(0));
            Assert.Equal(new[] { 0, 0 }, new[] { ca.GetCanPosition(), ca.GetBasePosition() });
            Assert.True(ca.Validate(s.cans));
            Assert.True(ca.Validate(s.bases));
            ca.baseID = 9;
            // Base 9 exists in no list, so Validate fails.
            Assert.False(ca.Validate());
        }

        [Fact]
        public void ValidateDropsWhatPointsNowhereAndDoubles()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            last.formulas[1].baseId = 9;
            // With false, the formula on missing base 9 is only reported; with true it is dropped
            // and the call returns true.
            Assert.False(last.formulas.validate(false));
            Assert.True(last.formulas.validate(true));
            last.cansAss.AddUnivoc(new CansAss(1, 1));
            // AddUnivoc skips (1, 1), which is already held, and adds (2, 2): count 2.
            last.cansAss.AddUnivoc(new CansAss(2, 2));
            // (1,12) and (11,2) are two pairs.
            ((Base)s.bases.AddNew()).ID = 12;
            ((Can)s.cans.AddNew()).ID = 11;
            s.bases.saveAll();
            s.cans.saveAll();
            last.cansAss.Add(new CansAss(1, 12));
            last.cansAss.Add(new CansAss(11, 2));
            // Base 9 does not exist, so this pair is invalid: count 5.
            last.cansAss.Add(new CansAss(2, 9));
            last.cansAss.saveAll();
            Assert.Equal(5, last.cansAss.Count);
            Assert.False(last.cansAss.validate(false));
            CansAss twice = (CansAss)last.cansAss.AddNew();
            twice.canID = 1;
            twice.baseID = 1;
            // With true, validate drops (2, 9) and the second (1, 1), leaving 4 pairs.
            Assert.True(last.cansAss.validate(true));
            Assert.Equal(4, last.cansAss.Count);

            last = Sample.Last(Sample.Load(dir));
            Assert.Equal("K1=1;10.5;2;3;", Formulas(last));
            // The kept pairs by can: (1, 1), (1, 12), (2, 2), (11, 2).
            Assert.Equal(new long[] { 1, 1, 2, 11 }, new[] { last.cansAss[0].canID, last.cansAss[1].canID, last.cansAss[2].canID, last.cansAss[3].canID });
        }

        [Fact]
        public void APlugInOverwritesFormulasOnlyWhenAskedAndTouchesALevelOnce()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = new DbStructure(dir);
            // The plug-in calls are run with this structure set as the selected one.
            globalVariables.GselectedDbStructure = s;
            s.LoadForPlugin();
            // The reload expects this level to keep code A1 and take the description "level a1".
            IntermediateLevel a = (IntermediateLevel)s.firstLevels.ManageForPlugin("X", "level a1");
            // With true, L's formulas are replaced by the ones added to it, so K9 is all that is
            // saved.
            LastLevel last = (LastLevel)a.nextLevels.ManageForPlugin("L", "Last level", true);
            last.formulas.Add(Sample.NewFormula(1, "K9", 1, 100, "2;1;"));
            // "l" finds the same level regardless of case, and its description stays "Last level",
            // so a level is updated only once.
            Assert.Same(last, a.nextLevels.ManageForPlugin("l", "Other"));
            Assert.Single(last.formulas);
            string dest = Sample.NewFolder();
            // Saves from the sample folder into a new one, which the reload then reads.
            s.saveAll(dir, dest);

            DbStructure r = Sample.Load(dest);
            Assert.Equal(new[] { "A1", "level a1" }, new[] { A(r).code, A(r).description });
            last = Sample.Last(r);
            Assert.Equal("Last level", last.description);
            Assert.Equal("K9=2;1;", Formulas(last));
            Assert.Single(last.cansAss);
        }

        [Fact]
        public void APlugInImportAddsLevelsAndFormulas()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            DbStructure s = new DbStructure(dir);
            globalVariables.GselectedDbStructure = s;
            s.LoadForPlugin();
            // "a1" finds A1 regardless of case and updates its description; L keeps its formulas,
            // and the new K3 is added to them.
            IntermediateLevel a = (IntermediateLevel)s.firstLevels.ManageForPlugin("a1", "Imported A1");
            LastLevel last = (LastLevel)a.nextLevels.ManageForPlugin("L", "Imported L");
            IntermediateLevel b = (IntermediateLevel)s.firstLevels.ManageForPlugin("B", "New brand");
            LastLevel added = (LastLevel)b.nextLevels.ManageForPlugin("N", "Imported N");
            Formula f = new Formula();
            f.ID = last.formulas.FirstFreeID();
            f.key1 = "K3";
            // "NB" is a new base and gets ID 3; the reload expects base quantity 500 = 0.5 × 1000
            // and sw 1.3.
            Assert.Equal(3, f.manageBases("NB", 0.5, 1.3f, s.bases, 1000));
            f.manageComponents("YEL", 1.5, s.components);
            // BLU is new and gets component ID 3; the returned recipe puts it at 2 before YEL at
            // 1.5.
            Assert.Equal("3;2;2;1.5;", f.manageComponents("BLU", 2, s.components, 1, true));
            last.formulas.Add(f);
            Formula g = new Formula();
            g.ID = 1;
            g.key1 = "N1";
            g.manageBases("BD", 1, s.bases, 900);
            // A quantity of 0 adds no entry; RED at 4 becomes "1;4;" and BD at 1 × 900 gives 900.
            g.manageComponents("RED", 0, s.components);
            g.manageComponents("RED", 4, s.components);
            added.formulas.Add(g);
            string dest = Sample.NewFolder();
            s.saveAll(dir, dest);

            DbStructure r = Sample.Load(dest);
            Assert.Equal("Imported A1", A(r).description);
            LastLevel l = Sample.Last(r);
            Assert.Equal("Imported L", l.description);
            Assert.Equal("K1=1;10.5;2;3; K2=2;7; K3=3;2;2;1.5;", Formulas(l));
            Assert.Equal(new object[] { 3L, 500d }, new object[] { l.formulas[2].baseId, l.formulas[2].baseQuantity });
            Assert.Equal(1.3f, r.bases.ItemFromCode("NB").sw);
            Assert.Equal("BLU", r.components.ItemFromID(3).code);
            // Level E, which no plug-in call named, is still there after the import.
            Assert.Equal("Empty level", l.parent[l.parent.search("E")].description);
            LevelsCollection levels = ((IntermediateLevel)r.firstLevels[r.firstLevels.search("B")]).nextLevels;
            Assert.Equal("N1=1;4;", Formulas((LastLevel)levels[levels.search("N")]));
            Assert.Equal(900d, ((LastLevel)levels[0]).formulas[0].baseQuantity);
        }
    }
}

/*
 * These tests check the bill of materials on a fixed steel model. Each test starts TestHost on a
 * model file and runs TTNBOM, which fills static lists on Titan and opens one modeless
 * CombineInfoForm. The tests then read those lists directly, or press one of the window's buttons
 * through Draw and compare the table the button prints. Bom and Draw exist so that every button
 * test starts from the same window and reads only the rows of its own table.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Allano.Tests
{
    /// <summary>TTNBOM / TTNBOMPRELIM and the tables of their window, on tests/models/bom.json:
    /// assembly B1 (twice: HEA200 + two PL10), C1 (HEA200 + PL20 + FLAT100x10), stringers S1 and S2,
    /// two welds on the first B1, drawing D1 detailing B1, groups Beams and Stairs.</summary>
    public class BomTests
    {
        /// <summary>
        /// Single throws if TTNBOM left no CombineInfoForm open, or more than one, so every caller
        /// also checks that the window opened exactly once.
        /// </summary>
        static CombineInfoForm Bom(string lang)
        {
            TestHost.Start("bom.json", lang);
            TestHost.Run("TTNBOM");
            return TestHost.Modeless.OfType<CombineInfoForm>().Single();
        }

        /// <summary>Chooses the assembly in that row of the window (-1: none), runs the handler and
        /// returns the printout from the new table on: "Table h RxC at ..", then its rows.</summary>
        static string[] Draw(CombineInfoForm form, Action<CombineInfoForm> click, int row = -1)
        {
            // The row selection and the handler run together inside one TestHost.Do, and the text
            // it returns is what they printed.
            string printout = TestHost.Do(() => { if (row >= 0) form.list.Items[row].Selected = true; click(form); });
            // If no line starts with "Table", the array is empty and the tests' t[0] throws
            // instead of comparing.
            return printout.Split('\n').SkipWhile(l => !l.StartsWith("Table")).ToArray();
        }

        /// <summary>
        /// Rounding to three places lets weights be compared as text. ToString follows the current
        /// culture, so the expected strings assume a dot as the decimal separator.
        /// </summary>
        static string R(double value) { return Math.Round(value, 3).ToString(); }

        [Fact]
        public void BomCollectsAssembliesPartsAndStairs()
        {
            CombineInfoForm form = Bom("RUS");
            // Single also fails if any other dialog appeared during the run.
            Assert.Contains("TitanPro", TestHost.Dialogs.Single());
            // B1 counts 2 because the model holds two instances of it. Only B1 has a drawing, so
            // the other entries end in an empty drawing field after the space.
            Assert.Equal("B1 2 143.925 D1|C1 1 105.646 |S1 1 47.1 |S2 1 56.5 ",
                string.Join("|", Titan.Assemblylist.Select(a => a.mpiMainPartName + " " + a.mpiQty + " " + R(a.mpiWeight) + " " + a.mpiDraw)));
            // UPN160 comes only from the stringers: 47.1 for S1 plus 56.5 for S2 gives 103.6. All
            // five sections together give 493.2, the metal weight used in the later tests.
            Assert.Equal("FLAT100x10 3.9|HEA200 340|PL10 30|PL20 15.7|UPN160 103.6",
                string.Join("|", Titan.UniteVybInfo.Select(p => p.sasSectionNickName + " " + R(p.sasFWeight))));
            // Both stringers merge into one stair row with quantity 2, and their weights add to
            // 103.6.
            Assert.Equal("Косоур UPN160 2 5500 103.6",
                string.Join("|", Titan.TypeAssemblylist.Select(a => a.mpiSubName + " " + a.mpiQty + " " + a.mpiMPlenght + " " + R(a.mpiWeight))));
            // Counts are totals over all assembly instances: p2 is 4 because each of the two B1
            // instances holds two PL10.
            Assert.Equal("p1 2 B1|p2 4 B1|p3 1 C1|p4 1 C1|p5 1 C1|p6 1 S1|p7 1 S2",
                string.Join("|", Titan.SPgroupedInfo.Select(p => p.sasSPnum + " " + p.sasQty + " " + p.sasMPnum)));
            // The flag starts true, so the test fails if the check inside Do never ran. The splash
            // form must already be closed when TTNBOM returns.
            bool splash = true;
            TestHost.Do(() => splash = Application.OpenForms.OfType<WaitSplashForm>().Any());
            Assert.False(splash);
            // There is one row for each assembly mark: B1, C1, S1 and S2.
            Assert.Equal(4, form.list.Items.Count);
        }

        [Fact]
        public void PartOfAssembliesWhoseNumbersContainEachOtherNamesBoth()
        {
            TestHost.Start("bom.json", "RUS");
            // Giving these three elements the number 11 creates the mark B11, whose name contains
            // B1. Parts p1 and p2 must still name both marks, not only the first one whose name
            // matches.
            foreach (long handle in new[] { 0x100, 0x101, 0x102 })
                ((Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement)Autodesk.Stub.SteelModel.Find(handle)).MainPartNumber = "11";
            TestHost.Run("TTNBOM");
            Assert.Equal("p1 B11, B1|p2 B11, B1", string.Join("|", Titan.SPgroupedInfo.Take(2).Select(p => p.sasSPnum + " " + p.sasMPnum)));
        }

        [Fact]
        public void NoPartsPickedWarnsAndReleasesTheDocument()
        {
            TestHost.Start("bolts.json", "RUS");
            // The selected element yields no parts, so both commands leave early with the warning.
            TestHost.Run("SELECT 105");
            // If "Left open" is absent, the early exit still released the document.
            Assert.DoesNotContain("Left open", TestHost.Run("TTNBOM"));
            Assert.DoesNotContain("Left open", TestHost.Run("TTNBOMPRELIM"));
            // Each of the two commands shows the warning once.
            Assert.Equal(2, TestHost.Dialogs.Count(d => d == "Model doesn't contains elements!"));
        }

        [Fact]
        public void BomPrelimRefusesInEnglishAndListsMarksInRussian()
        {
            Bom("ENU");
            TestHost.Run("TTNBOMPRELIM");
            Assert.Contains("License wasn't found", TestHost.Dialogs.Last());
            // Only the TTNBOM window is left, so the refused command opened nothing.
            Assert.Single(TestHost.Modeless);

            Bom("RUS");
            // In the Russian session the Cyrillic command name runs. It gives each assembly a KM-
            // mark, with the stair role name for S1.
            TestHost.Run("ТТНВЕДКМ");
            Assert.Equal("KM-B1 Beam|KM-C1 Column|KM-S1 Косоур", string.Join("|", Titan.listOfKM.Select(k => k.ppiPreliminaryPartName + " " + k.ppiName)));
            // Last picks the newest window. It lists three marks, not the four assemblies of the
            // TTNBOM window.
            Assert.Equal(3, TestHost.Modeless.OfType<CombineInfoForm>().Last().list.Items.Count);
        }

        [Fact]
        public void UnnumberedPartAsksBeforeTheWindow()
        {
            TestHost.Start("bom_raw.json");
            // Dialogs that need a reply take the queued answers in order. Because the second
            // answer is Cancel, the command stops before its window, so Modeless stays empty.
            TestHost.Answers.Enqueue(DialogResult.OK);
            TestHost.Answers.Enqueue(DialogResult.Cancel);
            TestHost.Run("TTNBOM");
            Assert.Contains("Unnumbered single parts", TestHost.Dialogs.Last());
            Assert.Empty(TestHost.Modeless);
        }

        [Fact]
        public void ListOfAssembliesButton()
        {
            string[] t = Draw(Bom("RUS"), f => f.DrawAssemblies());
            // The table is 8 rows by 7 columns: a title, header rows, four assemblies and a total.
            // "<" marks a cell merged into the one on its left.
            Assert.Contains(" 8x7 ", t[0]);
            Assert.Equal("List of assemblies | < | < | < | < | < | <", t[1]);
            // 287.8 is 2 × 143.925. The 143.925 itself is the part weight 142.5 plus the 1.425
            // allowed for welds.
            Assert.Equal("B1 | 2 | Beam | 143.9 | 287.8 |  | ", t[4]); // free version: no drawing number
            // 287.85 + 105.646 + 47.1 + 56.5 = 497.096, shown as 497.1.
            Assert.Equal("Total: | < | < | < | 497.1 | < | <", t[8]);
        }

        [Fact]
        public void PaintedAreaButton()
        {
            string[] t = Draw(Bom("RUS"), f => f.DrawPaint());
            Assert.Contains(" 8x7 ", t[0]);
            // This table fills the drawing column, which the list of assemblies leaves empty. 7.2
            // is 2 × 3.6.
            Assert.Equal("B1 | 2 | Beam | 3.6 | 7.2 | D1 | ", t[4]);
            // 12.66 includes B1's 7.2 and C1's 2.66 from the assembly paint table.
            Assert.Equal("Total: | < | < | < | 12.66 | < | <", t[8]);
        }

        [Fact]
        public void RequiredToProduceButtonTakesTheChosenAssemblies()
        {
            // Row 0 is B1, so the table holds only that assembly.
            string[] t = Draw(Bom("RUS"), f => f.DrawRequired(), 0);
            Assert.Contains(" 5x4 ", t[0]);
            Assert.Equal("B1 | 2 | 143.9 | 287.8", t[4]);
            // The total covers only the chosen assembly: 287.8, not the 497.1 of the whole model.
            Assert.Equal("Total: | < | < | 287.8", t[5]);
        }

        [Fact]
        public void MetalListButtonAddsTheWeldRows()
        {
            string[] t = Draw(Bom("RUS"), f => f.DrawMetal());
            Assert.Contains(" 10x5 ", t[0]);
            Assert.Equal("HEA200 | 340 | S235JR | HEA | ", t[4]);
            // 3.9 + 340 + 30 + 15.7 + 103.6 = 493.2, the section weights summed.
            Assert.Equal("Metal weight: | 493.2 | < | < | <", t[8]);
            // The weld allowance is the 1% added to B1 twice (2 × 1.425) plus the 1% added to C1
            // (1.046), which is 3.896. The stringers get none.
            Assert.Equal("For weld lines | 3.9 | < | < | <", t[9]);
            // 493.2 + 3.9 matches the total of the list of assemblies.
            Assert.Equal("Total: | 497.1 | < | < | <", t[10]);
        }

        [Fact]
        public void StructureGroupsButtonDrawsLongNamesFromTheDatabases()
        {
            string[] t = Draw(Bom("ENU"), f => f.DrawTSM());
            Assert.Contains(" 19x8 ", t[0]); // free version: the last row is left out
            // "^" marks a cell merged into the one above, so this row holds the group headers
            // under the merged heading cells.
            Assert.Equal("^ | ^ | ^ | ^ | Beams | Stairs | Without group | ^", t[3]);
            // HEA200 splits into 255 in Beams and 85 without a group, which adds to the 340
            // section weight.
            Assert.Equal("Hot rolled H sections EN 10365 | S235JR EN 10025-2 |  | 4 | 255 |  | 85 | 340", t[7]);
            Assert.Equal("^ | Total: |  | 9 | 30 |  | 15.7 | 45.7", t[12]);
            // 285 + 103.6 + 104.6 = 493.2, the same metal weight as in the metal list.
            Assert.Equal("Total metal weight: | < |  | 14 | 285 | 103.6 | 104.6 | 493.2", t[17]);
        }

        [Fact]
        public void AssemblyPartsButtonCountsPartsByMark()
        {
            string[] t = Draw(Bom("RUS"), f => f.DrawAssemblyParts(), 0);
            Assert.Contains(" 6x10 ", t[0]);
            Assert.Equal("B1 | p1 | 1 | HEA200 | 3000 | 127.5 | 127.5 | 143.9 | S235JR | ", t[4]);
            // The quantity 2 times the unit weight 7.5 gives 15. The "^" cells repeat the assembly
            // and its weight from the row above.
            Assert.Equal("^ | p2 | 2 | PL10 | 200 | 7.5 | 15 | ^ | S235JR | ", t[5]);
            // This is 1% of 127.5 + 15 = 142.5, which is 1.425, printed as 1.4.
            Assert.Equal("^ |  | 1% for weld lines | < | < | < | 1.4 | ^ |  | ", t[6]);
        }

        [Fact]
        public void AssemblyPaintButton()
        {
            // Row 1 is C1.
            string[] t = Draw(Bom("RUS"), f => f.DrawAssemblyPaint(), 1);
            Assert.Contains(" 6x10 ", t[0]);
            Assert.Equal("C1 | p3 | 1 | HEA200 | 2000 | 2.3 | 2.3 | 2.66 |  | ", t[4]);
            Assert.Equal("^ | p4 | 1 | PL20 | 250 | 0.25 | 0.25 | ^ | Zinc | ", t[5]);
        }

        [Fact]
        public void AssemblyWeldsButtonKeepsTheFreeVersionLimit()
        {
            string[] t = Draw(Bom("RUS"), f => f.DrawAssemblyWelds(), 0);
            Assert.Contains(" 4x3 ", t[0]);
            Assert.Equal("Weld type: | Fillet | ", t[2]);
            Assert.Equal("Length: | 200 | ", t[4]);
        }

        [Fact]
        public void MarkButtonMarksEveryInstanceOfTheChosenAssembly()
        {
            CombineInfoForm form = Bom("RUS");
            // Marked lists handles in hex: 0x100 and 0x103 are the two B1 instances.
            Assert.Contains("Marked: 100 103", TestHost.Do(() => { form.list.Items[0].Selected = true; form.MarkAssemblies(); }));
        }
    }
}

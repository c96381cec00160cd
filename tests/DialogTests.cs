/*
 * These tests cover the plug-in's modal dialogs on dialogs.json. TestHost.OnModal receives each
 * modal form, so a test can fill it in and press its accept button, which Pick does for the
 * material dialog. Elements are opened by handle through DatabaseManager, and the test then
 * compares their material, attributes and layers. SetCalcMethod changes a stored host setting
 * through the SqlConnection classes, so the command then reads the new value.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Stub;
using Xunit;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano.Tests
{
    public class DialogTests
    {
        static AtomicElement Part(int handle) { return (AtomicElement)DatabaseManager.Open(new ObjectId(handle)); }

        /// <summary>
        /// The cast throws if the modal form is not the material dialog.
        /// </summary>
        static void Pick(Form form, string material)
        {
            SetMat setMat = (SetMat)form;
            setMat.materialList.SelectedItem = material;
            ((Button)setMat.AcceptButton).PerformClick();
        }

        [Fact]
        public void UnlockMaterialGivesPickedPartsTheChosenMaterial()
        {
            TestHost.Start("dialogs.json");
            Titan.CheckVersionPaths(); // as any earlier command of the session does
            bool shown = false;
            // This records whether any modal dialog opens.
            TestHost.OnModal = form => shown = true;
            TestHost.Run("SELECT");
            // With an empty selection the command prints nothing and must not open the dialog.
            Assert.Equal("", TestHost.Run("TTNUNLCKMAT"));
            Assert.False(shown);
            TestHost.Run("SELECT 101 102 103");
            TestHost.OnModal = form => Pick(form, "S345");
            TestHost.Run("ТТНРАЗБЛМАТ");
            // 0x104 was not selected, so it keeps S235JR.
            Assert.Equal("S345 S345 S345 S235JR", string.Join(" ", new[] { 0x101, 0x102, 0x103, 0x104 }.Select(h => Part(h).Material)));
            Assert.Empty(TestHost.Dialogs);
        }

        [Fact]
        public void UnlockBoltMaterialOffersSharedMaterialsOnly()
        {
            TestHost.Start("dialogs.json");
            string offered = null;
            // This records the materials offered and then picks 8.8.
            TestHost.OnModal = form => { offered = string.Join(" ", ((SetMat)form).materialList.Items.Cast<string>()); Pick(form, "8.8"); };
            TestHost.Run("SELECT 105 106 101");
            TestHost.Run("TTNUNLCKBLT");
            Assert.Equal("8.8", offered);
            // Part 0x101 is in the selection but keeps S235JR, so only the bolts take the
            // material.
            Assert.Equal("8.8 8.8 S235JR", Part(0x105).Material + " " + Part(0x106).Material + " " + Part(0x101).Material);
        }

        [Fact]
        public void WithoutDrawingMarksQualifyingPartsAndNeedsTheCalcMethod()
        {
            TestHost.Start("dialogs.json");
            Titan.CheckVersionPaths();
            string printout = TestHost.Run("TTNWOUTDRW");
            // 0x101 and 0x103 get "WD" in attribute 9 and the note. 0x102 is left empty in both.
            Assert.Equal("WD|Without detail|WD|Without detail||", string.Join("|", new[] { 0x101, 0x103, 0x102 }
                .SelectMany(h => new[] { Part(h).GetUserAttribute(9), Part(h).Note })));
            Assert.Contains("Number of WD parts detected: 2pcs\nList:1; 3; ", printout);
            // Ordering makes the check ignore the order in which marks were made.
            Assert.Equal(new long[] { 0x101, 0x103 }, StubDrawing.Marked.OrderBy(h => h));

            // The restart gives a fresh model, and calculation method 0 then makes the command
            // refuse.
            TestHost.Start("dialogs.json");
            SetCalcMethod(0);
            TestHost.Run("ТТНБЧ");
            // Attribute 9 stays empty, so the command wrote nothing.
            Assert.Equal("", Part(0x101).GetUserAttribute(9));
            Assert.Single(TestHost.Dialogs, d => d.Contains("Calculation rule for plate area extension"));
        }

        // The host's setting changed through the same SQL stand-in the plug-in reads it with.
        static void SetCalcMethod(int value)
        {
            Assembly sql = Assembly.Load("SqlClientStub");
            object connection = Activator.CreateInstance(sql.GetType("System.Data.SqlClient.SqlConnection"), "AttachDbFilename=" + Titan.as_AstorSettingsBasePath);
            connection.GetType().GetMethod("Open").Invoke(connection, null);
            // Only ExecuteReader is available to run the UPDATE. Its reader is kept in the
            // connection's Readers list and disposed along with the connection.
            object command = Activator.CreateInstance(sql.GetType("System.Data.SqlClient.SqlCommand"), "UPDATE Default_INT SET Value = @value WHERE [Key] = 'C300_CalcMethod'", connection);
            object parameters = command.GetType().GetProperty("Parameters").GetValue(command);
            parameters.GetType().GetMethod("AddWithValue").Invoke(parameters, new object[] { "@value", value });
            command.GetType().GetMethod("ExecuteReader").Invoke(command, null);
            ((IDisposable)connection).Dispose();
        }

        [Fact]
        public void OptionsAreSavedForTheNextCommand()
        {
            TestHost.Start("dialogs.json");
            TestHost.OnModal = form =>
            {
                DataGridView grid = ((titanOptions)form).grid;
                foreach (DataGridViewRow row in grid.Rows)
                {
                    // Column 0 holds the option name and column 1 its value as text.
                    if ((string)row.Cells[0].Value == "weldPercent") row.Cells[1].Value = "1.5";
                    if ((string)row.Cells[0].Value == "roundWeight") row.Cells[1].Value = "3";
                }
                ((Button)form.AcceptButton).PerformClick();
            };
            TestHost.Run("TTNOPTIONS");
            // The options are read again, so the checks cover what the dialog saved rather than
            // what it left in memory.
            Titan.ReadOptions();
            Assert.Equal(1.5, Titan.as_weldPercent);
            Assert.Equal(3, Titan.as_roundWeight);
        }

        [Fact]
        public void DatabaseButtonRunsTheQueryFiles()
        {
            TestHost.Start("dialogs.json");
            string qry = Path.Combine(Path.GetDirectoryName(typeof(Titan).Assembly.Location), "oledb", "test6.qry");
            // The second statement names a table that does not exist, so the run ends with
            // warnings. The N'..' literals are stripped to plain strings before SQLite sees them.
            File.WriteAllLines(qry, new[] { "INSERT INTO Profiles (SectionClass, SectionName, Height, Width) VALUES (N'HEB', N'HEB 100', 100, 100)",
                "INSERT INTO NoSuchTable VALUES (1)" }, Encoding.Unicode);
            try
            {
                TestHost.OnModal = form => form.Controls.OfType<Button>().First(b => b.Text == "Update database").PerformClick();
                TestHost.Run("ТТНАСТР");
            }
            finally { File.Delete(qry); }
            // The lookup finds the inserted profile, so the first statement ran despite the
            // failing second one.
            Assert.Equal("HEB 100", Titan.StandardRunNamesSQL("HEB 100", Titan.as_AstorProfilesBasePath, "Profiles", "SectionName", 1));
            Assert.Contains(TestHost.Dialogs, d => d.Contains("test6.qry - с предупреждениями"));
        }

        [Fact]
        public void RestoreLayersUndoesLayersByProfile()
        {
            TestHost.Start("dialogs.json");
            Titan.originalLayers.Clear();
            TestHost.Run("TTNRESTLAY");
            // With no saved layers, restoring shows a single dialog and changes nothing.
            Assert.Single(TestHost.Dialogs);
            TestHost.Run("TTNCSBYLYR");
            Assert.Equal("_HEA_HEA200 _I_IPE200", Part(0x103).Layer + " " + Part(0x104).Layer);
            TestHost.Run("ТТНВОССТСЛОИ");
            Assert.Equal("Beams Columns", Part(0x103).Layer + " " + Part(0x104).Layer);
            // The by-profile layers are gone after the restore, and only the original layers are
            // left.
            Assert.Equal("0 Beams Columns Plates", string.Join(" ", AcadLayers.Names.OrderBy(n => n)));
        }
    }
}

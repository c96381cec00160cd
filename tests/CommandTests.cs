/*
 * These tests cover the plug-in's model-editing commands on commands.json: layers, groups,
 * attributes, marking, roles, joints and welds. Elements are named by their handle in hex, both in
 * SELECT arguments and in the "Marked:" lines the commands print. Each test starts the host, picks
 * elements with SELECT where a command works on the selection, runs commands by their English or
 * Cyrillic names, and then checks the printout, the dialogs and the element properties through
 * Part.
 */
using System.Linq;
using Autodesk.Stub;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Xunit;

namespace Allano.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// "B2" is read as hex, which is element 0xB2 = 178.
        /// </summary>
        static AtomicElement Part(string hex) { return (AtomicElement)SteelModel.Find(System.Convert.ToInt64(hex, 16)); }

        [Fact]
        public void CreateElementsAddsAGridOfColumns()
        {
            TestHost.Start("commands.json");
            TestHost.Run("CreateElements");
            // Only beams with section I30K1 and length 3500 are counted, so elements already in
            // the model are left out of the 121.
            Assert.Equal(121, SteelModel.Objects.OfType<Autodesk.AdvanceSteel.Modelling.StraightBeam>().Count(b => b.ProfSectionName == "I30K1" && b.Length == 3500));
        }

        [Fact]
        public void LikeMarksBeamsOfTheProfileAndPlatesOfTheThickness()
        {
            TestHost.Start("commands.json");
            TestHost.Run("SELECT B1");
            // The trailing newline makes sure no further handle follows B2.
            Assert.Contains("Marked: B1 B2\n", TestHost.Run("TTNLIKEA"));
            // Clearing keeps the first command's marks out of the second check.
            StubDrawing.Marked.Clear();
            TestHost.Run("SELECT C1");
            Assert.Contains("Marked: C1 C2\n", TestHost.Run("ТТНКАК"));
        }

        [Fact]
        public void ProfilesByLayersSavesLayersFirstAndMovesBeams()
        {
            TestHost.Start("commands.json");
            // Cleared so that the saved list holds only what this run records.
            Titan.originalLayers.Clear();
            string output = TestHost.Run("TTNCSBYLYR");
            // Layer names are built as _class_section, and each gets its own colour.
            Assert.Contains("Layer _HEA_HEA200 colour 230", output);
            Assert.Contains("Layer _IPE_IPE300 colour 30", output);
            Assert.Equal("_HEA_HEA200", Part("B2").Layer);
            // The two new layer names are printed in this order, one per line.
            Assert.Contains("_HEA_HEA200\n_IPE_IPE300\n", output);
            Assert.DoesNotContain("Left open", output);
            // The layers the elements were on before the move are kept, for TTNRESTLAY to restore.
            Assert.Equal(new[] { "0", "Columns", "Beams" }, Titan.originalLayers.Select(l => l.layerName));
            Assert.Contains("saved", TestHost.Dialogs.Single());
        }

        [Fact]
        public void WhatGroupNamesTheGroupsOfThePickedPart()
        {
            TestHost.Start("commands.json");
            TestHost.Run("SELECT B1");
            Assert.DoesNotContain("Left open", TestHost.Run("TTNWHTGRP"));
            TestHost.Run("SELECT C3");
            TestHost.Run("TTNWHTGRP");
            TestHost.Run("SELECT");
            Assert.DoesNotContain("Left open", TestHost.Run("TTNWHTGRP"));
            // The dialogs come in run order: B1's groups, then C3 with no group, then the empty
            // selection.
            Assert.Equal(new[] { "Element is in groups  Columns| Frame| ", "Element doesn't belong to any group!", "You missed" }, TestHost.Dialogs);
        }

        [Fact]
        public void GroupsByRoleFillsAGroupPerRoleAndWarnsWhenUnnumbered()
        {
            TestHost.Start("commands.json");
            string output = TestHost.Run("TTNGRPBYROLE");
            // B1, C1 and B2 share one role and get one group.
            Assert.Contains("Group Колонна: B1 C1 B2", output);
            Assert.Contains("Group Пластина: C2 C3", output);
            // The model is started afresh before its part numbers are damaged.
            TestHost.Start("commands.json");
            // An empty main part number gives the unnumbered warning, while "Not defined" gives a
            // separate message. Each case must still release the document.
            Part("C3").MainPartNumber = "";
            Assert.DoesNotContain("Left open", TestHost.Run("ТТНГРПОФУНКЦ"));
            Assert.StartsWith("Unnumbered single parts", TestHost.Dialogs.Single());
            Part("C3").MainPartNumber = "Not defined";
            Assert.DoesNotContain("Left open", TestHost.Run("ТТНГРПОФУНКЦ"));
            Assert.Equal("Main part not defined. Need full numbering!", TestHost.Dialogs.Last());
        }

        [Fact]
        public void GroupToAttributeWritesGroupNamesAndMarksTheRest()
        {
            TestHost.Start("commands.json");
            string output = TestHost.Run("TTNGRPTOATTR9");
            // An element in one group gets that group's name. Elements in several groups get
            // "Multiple groups", and those in none get "Without group".
            Assert.Equal("Columns", Part("B2").GetUserAttribute(9));
            Assert.Equal("Multiple groups", Part("B1").GetUserAttribute(9));
            Assert.Equal("Without group", Part("B3").GetUserAttribute(9));
            Assert.Contains("без группы: 3 шт.", TestHost.Dialogs.Single());
            // The four marked elements are those not in exactly one group. The three without a
            // group (B3, C2, C3) match the count in the dialog.
            Assert.Contains("Marked: B1 B3 C2 C3\n", output);
        }

        [Fact]
        public void BoltsGetTheWebRole()
        {
            TestHost.Start("commands.json");
            Assert.Contains("role=Bolt_Web", TestHost.Run("TTNBLTMDLRL"));
        }

        [Fact]
        public void ReadJointsAndEdgesRunOnTheModel()
        {
            TestHost.Start("commands.json");
            Assert.Contains("Joint type: Base plate joint\nPlateThickness\n", TestHost.Run("TTNREADJOINTS"));
            TestHost.Run("SELECT B3");
            Assert.DoesNotContain("Exception", TestHost.Run("TTNGE"));
            TestHost.Run("SELECT C1");
            // An element of no interest to TTNGE prints nothing at all.
            Assert.Equal("", TestHost.Run("TTNGE"));
        }

        [Fact]
        public void WeldinfoSumsLengthsByTypeAndThickness()
        {
            TestHost.Start("commands.json");
            // The selection mixes three welds with beam B1.
            TestHost.Run("SELECT E1 E2 E3 B1");
            string output = TestHost.Run("Weldinfo");
            Assert.Contains("Table", output);
            // Column 1 holds the type, the thickness and the summed length.
            Assert.Equal(new[] { "Fillet", "6", "201" }, Enumerable.Range(1, 3).Select(r => AcadDrawing.Tables[0].Cells[r, 1].TextString));
            // Row 3 of column 2 holds 50, the length of a second weld group.
            Assert.Equal("50", AcadDrawing.Tables[0].Cells[3, 2].TextString);
        }

        [Fact]
        public void LicensedCommandsRefuse()
        {
            TestHost.Start("commands.json");
            foreach (string command in new[] { "TTNCSBYCOA", "TTNSVLAY", "TTNPBYLAY", "TTNMATBYLAY" })
                TestHost.Run(command);
            Assert.Equal(4, TestHost.Dialogs.Count(d => d.Contains("TitanPro")));
            // B1 is still on its old layer, so none of the refused commands touched the model.
            Assert.Equal("Columns", Part("B1").Layer);
        }
    }
}

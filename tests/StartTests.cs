/*
 * Runs the info command once on a fresh install, then checks that the ENU database folder and its
 * AstorBase path were written to the options file, with no message boxes shown.
 */
using System.IO;
using Xunit;

namespace Allano.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunFindsTheDatabaseFolderAndWritesTheOptions()
        {
            TestHost.Start("start.json");
            string title = null;
            // The hook only records the title, so the dialog is then closed with Cancel.
            TestHost.OnModal = form => title = form.Text;

            TestHost.Run("ТТНИНФО");

            string options = File.ReadAllText(TestHost.OptionsPath);
            Assert.Contains("language=Lang_EN", options);
            Assert.Contains("as_DBfolder=ENU", options);
            Assert.Matches(@"as_AstorMainBasePath=.*AdvanceSteelENU\\Steel\\Data\\AstorBase\.mdf", options);
            Assert.Empty(TestHost.Dialogs);
            Assert.Equal("Titan for Advance Steel 2024 Free v.1.8.5", title);
        }
    }
}

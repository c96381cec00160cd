/*
 * Runs a license-gated command that opens a grid options dialog. After the license check it locks
 * the current document, starts an Advance Steel transaction and loads options. It then fills five
 * text boxes of the dialog from the GridOptions section of the options INI file and shows the
 * dialog modally. The transaction is committed after the dialog closes; on an exception it is
 * aborted and the message is shown.
 */
using System;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Runtime;
using Autodesk.AdvanceSteel.Arrangement;
using Autodesk.AdvanceSteel.Modelling;
using grid_infa;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AdvanceSteel.ProfileUtility;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;

namespace Allano
{
    class Ubergrid
    {
        /// <summary>
        /// Registers the command under TEST_GROUP with a global and a localized name, and
        /// DocExclusiveLock asks the host to lock the document for the command.
        /// </summary>
        [CommandMethod("TEST_GROUP", "TTNGRID", "ТТНОСИ", CommandFlags.Session | CommandFlags.DocExclusiveLock)]

        public void Create()
        {
            // Without a license the command only shows a notice and returns before anything is
            // locked or opened.
            if (!Titan.CheckLicense())
            {
                if ( Titan.ttn_Language == "Lang_EN" ) MessageBox.Show("Functionality of this command completely limited." +
                                                       "Full functionality is available in licensed version of TitanPro."+
                                                       " License wasn't found.", "Titan");
                           else MessageBox.Show("Функционал этой команды ограничен. Полный функционал доступен в лицензионной версии TitanPro." +
                                                " Лицензия не найдена.", "Titan");
                return;
            }
            // Starts as null so the catch block can tell whether a transaction exists to abort.
            Autodesk.AdvanceSteel.CADAccess.Transaction transaction = null;
            try
            {
                Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.LockCurrentDocument();
                transaction = Autodesk.AdvanceSteel.CADAccess.TransactionManager.StartTransaction();

                Titan.ReadOptions();
                Titan.CheckVersionPaths();

                grdForm gridForm = new grdForm();

                gridForm.txtBoxNumAx.Text = Titan.ReadINI(Titan.iniOptionsPath, "GridOptions", "numAxes");
                gridForm.txtBoxLetAx.Text = Titan.ReadINI(Titan.iniOptionsPath, "GridOptions", "letAxes");
                gridForm.txtBoxLvls.Text = Titan.ReadINI(Titan.iniOptionsPath, "GridOptions", "levels");
                gridForm.txtBoxNumSym.Text = Titan.ReadINI(Titan.iniOptionsPath, "GridOptions", "numLabels");
                gridForm.txtBoxLetSym.Text = Titan.ReadINI(Titan.iniOptionsPath, "GridOptions", "letLabels");

                // Blocks until the user closes the dialog, so the commit below waits for it.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(gridForm);

                // Commit and unlock run on the success path; an exception aborts the transaction,
                // unlocks and shows its message.
                transaction.Commit();
                Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
            }
            catch (Exception ex)
            {
                if (transaction != null)
                {
                    transaction.Abort();
                    Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
                }
                MessageBox.Show(ex.Message);
            }
        }
    }
}

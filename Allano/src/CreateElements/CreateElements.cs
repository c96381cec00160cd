using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Runtime;

namespace CreateElements
{
    /// ////////////////////////////////////////////////////////////////////
    /// Here we provide an implementation to a AcrxCommandGroup attribute
    /// registered to a GroupName: "TEST_GROUP" and a CommandName: "CreateElements".
    /// ////////////////////////////////////////////////////////////////////
    public class CreateElements
    {
        [CommandMethod("TEST_GROUP", "CreateElements", "CreateElements", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void Create()
        {
            // The document is locked before the transaction starts and unlocked after it ends, so
            // all writes happen under the lock.
            DocumentManager.LockCurrentDocument();

            Transaction trans = TransactionManager.StartTransaction();

            try
            {
                /// 
                /// Colums
                /// 
                for (float i = 0; i <= 10000; i += 1000)
                    for (float j = 0; j <= 10000; j += 1000)
                    {
                        Point3d startPoint = new Point3d(i, j, 3500);
                        Point3d endPoint = new Point3d(i, j, 0);
                        // The profile name is passed through unchanged; beams run from z=0 up to
                        // z=3500 with the X axis as their orientation vector.
                        StraightBeam sc = new StraightBeam("RUS_IKAC20-93#@§@#I30K1", endPoint, startPoint, Vector3d.kXAxis);
                        sc.WriteToDb();
                    }


                // Nothing reaches the model until this Commit; a failure aborts the transaction, and
                // the document is unlocked in any case.
                trans.Commit();
            }
            catch
            {
                trans.Abort();
                throw;
            }
            finally
            {
                DocumentManager.UnlockCurrentDocument();
            }

        }
    }
}

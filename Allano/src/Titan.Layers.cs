using System.Linq;
using System.Windows.Forms;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Runtime;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    public partial class Titan
    {
        /// <summary>Restore Layers: puts every part saved by SaveOriginalLayers back on its saved
        /// layer (recreated with its saved colour if it was removed), then removes the layers that
        /// are neither saved nor the host's own.</summary>
        [CommandMethod("TEST_GROUP", "TTNRESTLAY", "ТТНВОССТСЛОИ", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void RestoreLayers()
        {
            if (originalLayers.Count() == 0)
            {
                MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "The state of the layers wasn't saved, there is nothing to restore."), ReadINI(iniTransPath, "Dialogs", "Warning!"));
                return;
            }
            CheckVersionPaths();
            DocumentManager.LockCurrentDocument();
            Transaction tr = TransactionManager.StartTransaction();
            foreach (OriginalLayer ol in originalLayers)
            {
                CreateLayer(ol.layerName, ol.layerColor);
                foreach (ObjectId id in ol.asObjIDs)
                    if (DatabaseManager.Open(id) is AtomicElement aE) aE.SetLayer(ol.layerName, true);
            }
            tr.Commit();
            DocumentManager.UnlockCurrentDocument();
            RemoveEmptyLayers(originalLayers.Select(ol => ol.layerName).Concat(ASLayerNames()).ToArray());
        }
    }
}

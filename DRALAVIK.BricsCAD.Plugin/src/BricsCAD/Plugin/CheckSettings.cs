/*
 * Checks that the layer configured for supports exists in the active drawing, comparing names
 * without regard to case, and warns when it is missing. With OnlyInfo the warning goes to the
 * command line; otherwise an alert is shown and the settings dialog opens so a layer can be
 * chosen. CheckAll runs only this layer check.
 */
using Bricscad.ApplicationServices;

using System;

using Teigha.DatabaseServices;

namespace DRALAVIK.BricsCAD.Plugin
{
    using _AcAp = Bricscad.ApplicationServices.Application;

    public class CheckSettings
    {
        public static void CheckAll(bool OnlyInfo)
        {
            CheckDoc4DralavikSupportLayer(OnlyInfo);
        }
        public static void CheckDoc4DralavikSupportLayer(bool OnlyInfo)
        {
            GlobalFunctions.LogAndPrint("Search for layer " + Settings.Instance.Settings3D.LayerSupport + " in document ...");

            Document AcDBDocument = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Without an active document nothing is checked or reported.
            if (AcDBDocument != null)
            {
                bool LayerExists = false;
                using (var dba = DatabaseAccess.Create(AcDBDocument, true))
                {
                    var LayerTable = dba.GetObject(dba.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
                    // Each layer record is opened and compared, and the loop stops at the first
                    // match.
                    foreach (ObjectId layer_id in LayerTable)
                    {
                        var layer_rec = (dba.GetObject(layer_id, OpenMode.ForRead) as LayerTableRecord);
                        // Both names are upper-cased invariantly, so Supports and SUPPORTS count
                        // as the same layer.
                        if (Settings.Instance.Settings3D.LayerSupport.ToUpperInvariant() == layer_rec.Name.ToUpperInvariant())
                        {
                            LayerExists = true;
                            break;
                        }
                    }
                    if (!LayerExists)
                    {
                        if (OnlyInfo)
                            AcDBDocument.Editor.WriteMessage(Environment.NewLine + Properties.Resources.Licad4AcadSelectedLayerForDRALAVIKSupportsNo);
                        else
                        {
                            _AcAp.ShowAlertDialog(Properties.Resources.Licad4AcadSelectedLayerForDRALAVIKSupportsNo);
                            Commands.lise_set(); // Open dlg_Settings dialog to allow to setup a correct layer
                        }
                    }
                }
            }
        }
        public static void CheckDbSettings(bool OnlyInfo)
        {
            Document? AcDBDocument = _AcAp.DocumentManager.MdiActiveDocument;
            if (AcDBDocument != null)
            {
            }
        }
    }
}

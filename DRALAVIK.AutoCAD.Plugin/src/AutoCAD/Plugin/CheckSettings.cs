/*
 * Checks that the active AutoCAD drawing has the layer named in the 3D settings as the support
 * layer. CheckAll passes its flag to the layer check. That check scans the layer table inside a
 * DatabaseAccess scope. If the layer is missing, it either writes a command-line message or shows
 * an alert and then runs the settings command.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DRALAVIK.AutoCAD.Plugin
{
    public class CheckSettings
    {
        public static void CheckAll(bool OnlyInfo)
        {
            CheckDoc4DralavikSupportLayer(OnlyInfo);
        }

        public static void CheckDoc4DralavikSupportLayer(bool OnlyInfo)
        {
            GlobalFunctions.LogAndPrint("Search for layer " + Settings.Instance.Settings3D.LayerSupport + " in document ...");

            // With no active document, only the search message is logged and nothing is checked.
            var acDoc = AcAp.DocumentManager.MdiActiveDocument;

            if (acDoc != null)
            {
                bool DralavikSupportLayerExists = false;

                using (DatabaseAccess dba = DatabaseAccess.Create(acDoc, true))
                {
                    var lyrTbl = dba.GetObject(dba.Database.LayerTableId, OpenMode.ForRead) as LayerTable;

                    // The loop stops at the first match. If the table has no matching record, the
                    // flag stays false and the layer is reported missing.
                    foreach (ObjectId layerId in lyrTbl)
                    {
                        var layerRecord = dba.GetObject(layerId, OpenMode.ForRead) as LayerTableRecord;

                        // Layer names are compared case-insensitively.
                        if (Settings.Instance.Settings3D.LayerSupport.ToUpperInvariant() == layerRecord.Name.ToUpperInvariant())
                        {
                            DralavikSupportLayerExists = true;
                            break;
                        }
                    }

                    if (!DralavikSupportLayerExists)
                    {
                        // In info mode only a command-line message is written; otherwise the user
                        // is alerted and sent to the settings command.
                        if (OnlyInfo)
                            acDoc.Editor.WriteMessage(Environment.NewLine + Properties.Resources.Licad4AcadSelectedLayerForDRALAVIKSupportsNo);
                        else
                        {
                            AcAp.ShowAlertDialog(Properties.Resources.Licad4AcadSelectedLayerForDRALAVIKSupportsNo);
                            // This call sits inside the using block, so it runs while the
                            // DatabaseAccess scope is still open.
                            Commands.lise_set();
                        }
                    }
                }
            }
        }

        public static void CheckDbSettings(bool OnlyInfo)
        {
            var acDoc = AcAp.DocumentManager.MdiActiveDocument;

            if (acDoc != null)
            {

            }
        }
    }
}

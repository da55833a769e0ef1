/*
 * Collects everything needed to place a pipe support in the active BricsCAD drawing, through
 * prompts and jigs, and returns it as a SupportDefInfo. GetInfo drives the sequence.
 * CheckPreselection takes or asks for a support block reference, then GetExtensionDataFromSupport
 * and GetConfiguration read its hanger mark number and configuration. SelectPipe decides whether
 * the pipe jig runs, and one or two connection-point jigs follow depending on the configuration
 * number, 1 to 5. The chosen support and pipe pass between the steps through
 * GlobalObjects.SelectedSupportOid and SelectedPipeOid, and the results are converted to
 * millimetres before the database access is committed.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model;
using DRALAVIK.BricsCAD.Plugin.Jig;
using DRALAVIK.BricsCAD.Plugin.Properties;
using DRALAVIK.Support.Classes;
using DRALAVIK.Utilities.Logging;
using System;
using System.IO;
using System.Linq;
using Bricscad.EditorInput;
using Bricscad.PlottingServices;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using Bricscad.ApplicationServices;
using Bricscad.Windows;
using Editor = Bricscad.EditorInput.Editor;

namespace DRALAVIK.BricsCAD.Plugin
{
    internal class SupportDef : ISupportDef
    {
        /// <summary>
        /// Shared by all instances and used only to make up hanger mark numbers; Next(100000) gives
        /// 0 to 99999.
        /// </summary>
        protected static Random Random { get; private set; } = new Random();
        /// <summary>
        /// When a support carries no hanger mark, this prefix goes in front of the random number.
        /// </summary>
        protected virtual string HangerMarkNoPrefix { get; set; } = "Licad4Acad_";
        /// <summary>
        /// Tells GetInfo how to go on after SelectPipe. Abort returns null, KeepPosition returns
        /// Info without running any jig, and UpdatePosition runs the pipe jig and then the
        /// connection-point jigs.
        /// </summary>
        protected enum ModifyResult
        {
            Abort,
            KeepPosition,
            UpdatePosition
        }

        /// <summary>
        /// Taken from the document that is active at construction; every prompt and message in this
        /// class goes through it.
        /// </summary>
        protected Editor Editor;
        /// <summary>
        /// Holds the latest selection result; CheckPreselection reads the implied selection again
        /// and overwrites this.
        /// </summary>
        protected PromptSelectionResult AcSSPrompt;
        /// <summary>
        /// Replaced at the start of each GetInfo call, so no value from an earlier call carries
        /// over.
        /// </summary>
        protected SupportDefInfo Info { get; set; }

        protected SupportDef()
        {
            Info = new SupportDefInfo();

            var doc = Application.DocumentManager.MdiActiveDocument;
            Editor = doc.Editor;

            AcSSPrompt = Editor.SelectImplied();
        }

        /// <summary>
        /// Returns this base implementation, whose hooks leave pipe selection to the PipeCenter
        /// jig.
        /// </summary>
        public static ISupportDef Create()
        {
            return new SupportDef();
        }

        /// <summary>
        /// The base version returns UpdatePosition, so GetInfo always runs the pipe jig. An
        /// override returning KeepPosition ends GetInfo before any jig, and one returning Abort
        /// ends it with null.
        /// </summary>
        protected virtual ModifyResult SelectPipe(DatabaseAccess dba)
        {
            return ModifyResult.UpdatePosition;
        }

        /// <summary>
        /// The base version accepts without prompting.
        /// </summary>
        public virtual bool SelectPipeOid(string prompt, bool ignoreKeys)
        {
            return true;
        }
        
        /// <summary>
        /// The base version finds no pipe and returns ObjectId.Null.
        /// </summary>
        public virtual ObjectId GetPipeOid(DatabaseAccess dba, Point3d center, Vector3d axis, double diameter)
        {
            return ObjectId.Null;
        }
        
        /// <summary>
        /// Moves the anchor back by v and keeps its orientation; the jig argument is not read here.
        /// Example: position (100, 0, 50) with v = (10, 0, 0) gives (90, 0, 50).
        /// </summary>
        public virtual Anchor CalculateNewAnchor(Anchor source, Vector3d v, DralavikSupportJig jig)
        {
            return new Anchor(
                (source.Position.ToPoint3d() - v).ToPoint3D(),
                source.Orientation);
        }

        /// <summary>
        /// Called from GetInfo's finally block on every exit, including early returns and
        /// exceptions; empty in this class.
        /// </summary>
        protected virtual void Cleanup()
        {
        }

        /// <summary>
        /// Returns false only when a support has to be picked and the pick fails. A pickfirst
        /// selection of exactly one block reference becomes the selected support. Otherwise, with
        /// configNo -1 (auto-detect), the user is asked to pick one. With a fixed configuration and
        /// no preselected support, it returns true with SelectedSupportOid null, and GetInfo then
        /// skips reading extension data.
        /// </summary>
        protected virtual bool CheckPreselection(int configNo)
        {
            // Cleared first, so a support from an earlier command cannot survive when nothing
            // valid is picked here.
            GlobalObjects.SelectedSupportOid = ObjectId.Null;

            // Check whether any support was preselected
            AcSSPrompt = Editor.SelectImplied();
            // SelectImplied returns the objects that were selected before the command started.
            if (AcSSPrompt.Status == PromptStatus.OK)
            {
                var ss = AcSSPrompt.Value;
                Editor.WriteMessage(Environment.NewLine + Resources.Number_of_objects_in_Pickfirst_selection + ss.Count.ToString());
                var oids = ss.GetObjectIds();

                // Any count other than one only prints a message. The support stays null, and the
                // prompt below may still run.
                switch (oids.Length)
                {
                    case 1:
                        Editor.WriteMessage(Environment.NewLine + Resources.Excactly_only_1_object_selected);

                        // An exception during the class check is swallowed and leaves the support
                        // unselected.
                        try
                        {
                            var oid = oids[0];

                            if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                                GlobalObjects.SelectedSupportOid = oid; // Supportobject in AutoCAD is a BlockReference
                        }
                        catch (System.Exception)
                        {

                        }

                        break;
                    default:
                        Editor.WriteMessage(Environment.NewLine + Resources.More_than_1_object_pre_selected_but_only_one_expected);
                        break;
                }
            }
            // Dialog for selection if configuration is set to autodetect
            if (-1 == configNo && GlobalObjects.SelectedSupportOid.IsNull)
            {
                GlobalObjects.SelectedPipeOid = ObjectId.Null; // Pipe isn't relevant in this case
                // Filter restricts the pick to block references; the support data in their
                // extension dictionary is read after the pick.
                TypedValue[] tvs = new TypedValue[1] { new TypedValue((int)DxfCode.Start, "INSERT") };
                SelectionFilter SSfilter = new SelectionFilter(tvs);

                var srOptions = new PromptSelectionOptions
                {
                    SingleOnly = true,
                    MessageForAdding = Resources.SelectALISEGAPipeSupport
                };

                // Every status other than OK or None prints a message and prompts again. None ends
                // the loop and is treated as a cancel just below.
                do
                {
                    AcSSPrompt = Editor.GetSelection(srOptions, SSfilter);
                    if (AcSSPrompt.Status != PromptStatus.OK && AcSSPrompt.Status != PromptStatus.None)
                    {
                        Editor.WriteMessage(Environment.NewLine + Resources.Selection_Error_Return_value + AcSSPrompt.Status.ToString() + Environment.NewLine + Resources.Selected_object_wasn_t_a_straight_pipe);
                    }
                } while (AcSSPrompt.Status != PromptStatus.OK && AcSSPrompt.Status != PromptStatus.None);

                if (!(AcSSPrompt.Status == PromptStatus.OK))
                {
                    Editor.WriteMessage(Environment.NewLine + Resources.SelectionWrongCommandCanceled);
                    return false;
                }
                else
                {
                    var ss = AcSSPrompt.Value;

                    var oids = ss.GetObjectIds();
                    // The count is checked again even though SingleOnly is set, and a pick that is
                    // not a block reference aborts the command.
                    if (1 < oids.Length)
                    {
                        Editor.WriteMessage(Environment.NewLine + Resources.OnlyOneObjectAllowedToSelectCommandCancele);
                        return false;
                    }
                    if (1 == ss.Count)
                    {
                        Editor.WriteMessage(Environment.NewLine + Resources.OnlyOneObjectSelectedOk);
                        GlobalObjects.SelectedSupportOid = oids[0];

                        Editor.WriteMessage(Environment.NewLine + Resources.CheckingNowSelectionObjectType);
                        if (GlobalObjects.SelectedSupportOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                        {
                            // Supportobject in AutoCAD is a BlockReference
                            Editor.WriteMessage(Environment.NewLine + Resources.DRALAVIKSupportSelectedOk);
                        }
                        else
                        {
                            Editor.WriteMessage(Environment.NewLine + Resources.SelectedObjectIsNotSupportCommandAborted);
                            return false;
                        }
                    }
                    else if (0 == ss.Count)
                    {
                        Editor.WriteMessage(Environment.NewLine + Resources.NothingSelectedCommandCanceled);
                        return false;
                    }
                    else if (1 < ss.Count)
                    {
                        Editor.WriteMessage(Environment.NewLine + Resources.MoreThanOneObjectSelectedCommandCanceled);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Opens the selected support for reading through the given database access and returns its
        /// extension data, or null when the object is not an Entity. The caller disposes the
        /// buffer.
        /// </summary>
        protected virtual ResultBuffer GetExtensionDataFromSupport(DatabaseAccess dba)
        {
            ResultBuffer rb = null;

            var entity = dba.GetObject(GlobalObjects.SelectedSupportOid, OpenMode.ForRead) as Entity;
            if (null != entity)
            {
                rb = XData.GetExtensionData(dba, entity);
            }

            return rb;
        }

        /// <summary>
        /// Get anchor information.
        /// </summary>
        /// <param name="configNo">if -1 automatic configuration detection is applied</param>
        /// <returns>Anchor information</returns>
        /// <remarks>
        /// Workflow: 
        /// - Set default support properties
        /// - Configuration auto detection?
        /// - Pre selected a valid Support?
        /// </remarks>
        public ISupportDefInfo GetInfo(int configNo)
        {
            // ConfigNo is the only value taken from the caller; everything else starts from the
            // SupportDefInfo defaults.
            Info = new SupportDefInfo() { ConfigNo = configNo };
            try
            {
                // Check user request for configuration in range
                if (-1 != Info.ConfigNo
                    && (Info.ConfigNo < 1 || 5 < Info.ConfigNo))
                {
                    GlobalFunctions.LogAndPrint(string.Format("Function GetInfo: Config no out of range (1-5)! ConfigNo={0} (setting it to 1!)", Info.ConfigNo));
                    Info.ConfigNo = 1;
                }

                var doc = Application.DocumentManager.MdiActiveDocument;
                // All the jigs share this database access. It is committed only at the very end,
                // and a cancelled connection or pipe jig aborts it.
                using (DatabaseAccess dba = DatabaseAccess.Create(doc, false))
                {
                    // Captured before auto-detection, so the final log shows the requested number
                    // (-1 when detection was used), not the detected one.
                    string s_ConfigNo = Info.ConfigNo.ToString();

                    // This pipe kind is passed to every connection-point jig.
                    Info.PipeKind = "H";
                    if (!CheckPreselection(Info.ConfigNo))
                        return null;


                    // read support extension data
                    if (!GlobalObjects.SelectedSupportOid.IsNull && !GlobalObjects.SelectedSupportOid.IsErased)
                    {
                        try
                        {
                            using (var dba2 = DatabaseAccess.Create(Editor.Document, false))
                            {
                                using (var rb = GetExtensionDataFromSupport(dba2))
                                {
                                    if (null != rb)
                                    {
                                        Info.HangerMarkNo = XData.GetHangerMarkNo(rb);

                                        // Only an auto-detect request takes its configuration from
                                        // the support; an explicit number overrides the stored
                                        // one.
                                        if (-1 == Info.ConfigNo)
                                            Info.ConfigNo = GetConfiguration(rb);
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            GlobalFunctions.ShowExceptionMessage(ex);
                        }
                    }

                    // Configuration detection failed
                    if (-1 == Info.ConfigNo && string.IsNullOrEmpty(Info.HangerMarkNo))
                    {
                        Editor.WriteMessage(Environment.NewLine + Resources.NoHangerMarkNFoundInXDataCommandAborted);
                        return null;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(Info.HangerMarkNo))
                        {
                            // A support with no mark number gets the prefix plus a random number
                            // below 100000.
                            Info.HangerMarkNo = HangerMarkNoPrefix + Convert.ToString(Random.Next(100000));
                        }
                    }
                    // StartJig returns 0 when a pipe center was picked and -1 when the pipe jig
                    // was cancelled, in which case the user gets another try. Any other value
                    // aborts. On a retry the pipe selection is cleared and SelectPipe is consulted
                    // again, so an override can still abort or keep the position.
                    int prstatus = 0;
                    PipeCenter jig_line = null;
                    while (true)
                    {
                        if (prstatus == -1)
                        {
                            GlobalObjects.SelectedPipeOid = ObjectId.Null; // if we cancel the pipe jig, that selection is reset
                        }

                        switch (SelectPipe(dba))
                        {
                            case ModifyResult.Abort:
                                return null;

                            case ModifyResult.KeepPosition:
                                return Info;

                            default:
                                // Select pipe
                                jig_line = new PipeCenter(Info.ConfigNo, doc, Editor, dba, GlobalObjects.SelectedPipeOid);
                                prstatus = jig_line.StartJig();
                                break;
                        }
                        if (prstatus != -1) break;
                    }
                    // Any non-zero status left after the loop aborts and discards the database
                    // changes.
                    if (prstatus != 0)
                    {
                        Editor.WriteMessage(string.Format(Resources.X0CommandSupAborted2X0, Environment.NewLine));
                        dba.Abort();
                        return null;
                    }
                    // The jig may hand back a different configuration number, and that number
                    // decides which connection jig runs below.
                    Info.PipeCenter = jig_line.PipeCenterPoint;
                    Info.SupportOrientation = jig_line.SupportOrientation;
                    Info.ConfigNo = jig_line.ConfigNo;

                    // The jig's rotation matrix is passed on to every connection-point jig.
                    Matrix3d rotatrMat = jig_line.RotationMatrix;
                    jig_line = null;

                    // Default assumption
                    double pd = Info.PipeDiameter;
                    if (double.IsNaN(pd) || pd == 0)
                        pd = 300;
                    Info.PipeDiameter = pd;

                    // Select support connections
                    if (Info.ConfigNo == 1)
                    {
                        // Support Typ 1  (Top Center)
                        var jig_conpoint = new ConPointTopCenter(Info.ConfigNo, Info.PipeKind, doc, Editor, dba,
                                                            Info.PipeCenter, Info.SupportOrientation, pd, rotatrMat, pd / 2 + 200.0, 10000.0);
                        // For config 1 the top-center jig gets pd/2 + 200 and 10000 as its last
                        // two distance arguments, which is 350 and 10000 for pd = 300. Cancelling
                        // any connection jig aborts the whole command.
                        if (!jig_conpoint.StartJig())
                        {
                            Editor.WriteMessage(string.Format(Resources.X0CommandSupAborted3X0, Environment.NewLine));
                            dba.Abort();
                            return null;
                        }
                        Info.ConPoint = jig_conpoint.TopCenterPoint;
                    }
                    else if (Info.ConfigNo == 2)
                    {
                        // Support Typ 2 (Bottom Center)
                        var jig_conpoint = new ConPointBottomCenter(Info.ConfigNo, Info.PipeKind, doc, Editor, dba,
                                                               Info.PipeCenter, Info.SupportOrientation, pd, rotatrMat, pd / 2 + 50.0, pd / 2 + 1000.0);
                        // Config 2 uses the bottom-center jig with pd/2 + 50 and pd/2 + 1000,
                        // which is 200 and 1150 for pd = 300.
                        if (!jig_conpoint.StartJig())
                        {
                            Editor.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                            dba.Abort();
                            return null;
                        }
                        Info.ConPoint = jig_conpoint.BottomCenterPoint;
                    }
                    else if (Info.ConfigNo == 3)
                    {
                        // Support Typ 3 (Bottom Cener)
                        var jig_conpoint = new ConPointBottomCenter(Info.ConfigNo, Info.PipeKind, doc, Editor, dba,
                                                               Info.PipeCenter, Info.SupportOrientation, pd, rotatrMat, pd / 2 + 50.0 + 200.0, pd / 2 + 2000.0);
                        // Config 3 uses the same jig with larger distances, pd/2 + 250 and pd/2 +
                        // 2000, which is 400 and 2150 for pd = 300.
                        if (!jig_conpoint.StartJig())
                        {
                            Editor.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                            dba.Abort();
                            return null;
                        }
                        Info.ConPoint = jig_conpoint.BottomCenterPoint;
                    }
                    else if (Info.ConfigNo == 4)
                    {
                        // Support Typ 4
                        var jig_conpoint = new ConPoint1_Conf4(Info.ConfigNo, Info.PipeKind, doc, Editor, dba,
                                                          Info.PipeCenter, Info.SupportOrientation, pd, rotatrMat, 1.1 * pd / 2, 1400, pd / 2, 10000);
                        // Config 4 needs two picks. The first jig gets 1.1 * pd / 2, 1400, pd/2
                        // and 10000, which is 165, 1400, 150 and 10000 for pd = 300. It supplies
                        // the first point, a width and a dimension for the second jig.
                        if (!jig_conpoint.StartJig())
                        {
                            Editor.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                            dba.Abort();
                            return null;
                        }
                        Info.ConPoint = jig_conpoint.ConPoint1;
                        Info.Width = jig_conpoint.Width;
                        double supportedim = jig_conpoint.SupportEdim;
                        var jig_conpoint2 = new ConPoint2_Conf4(Info.ConfigNo, Info.PipeKind, doc, Editor, dba,
                                                           Info.PipeCenter, Info.ConPoint, Info.SupportOrientation, Info.PipeDiameter, rotatrMat,
                                                           Info.Width * UnitConverter.AcadUnits2MM(dba.Database), pd / 2, 10000, supportedim);
                        // The second jig starts from the first point and gets the width converted
                        // with AcadUnits2MM. It also gets the diameter stored in Info, which
                        // equals pd after the default step.
                        if (!jig_conpoint2.StartJig())
                        {
                            Editor.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                            dba.Abort();
                            return null;
                        }
                        Info.ConPoint2 = jig_conpoint2.ConPoint2;
                        // Only the magnitude of the width is kept, so a negative value from the
                        // jig becomes positive.
                        Info.Width = Math.Abs(Info.Width);
                    }
                    else if (Info.ConfigNo == 5)
                    {
                        // Support Typ 5  
                        var jig_conpoint2 = new TrapezeEdgePoint_Conf5(Info.ConfigNo, Info.PipeKind, doc, Editor, dba,
                                                                  Info.PipeCenter, Info.SupportOrientation, pd, rotatrMat, 1.1 * pd / 2, 1400, pd / 2 + 100, 9000);
                        // Config 5 picks the trapeze edge first, with distance arguments 165,
                        // 1400, 250 and 9000 for pd = 300. That edge's height above the pipe
                        // center then drives the top-center jig.
                        if (!jig_conpoint2.StartJig())
                        {
                            Editor.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                            dba.Abort();
                            return null;
                        }
                        Info.ConPoint2 = jig_conpoint2.TrapezeEdgePoint;
                        Info.Width = jig_conpoint2.Width;
                        // This height is in drawing units. It is passed to the next jig both
                        // unchanged and converted to millimetres, and it is recomputed further
                        // down.
                        Info.Trapeze2Zoffset = Info.ConPoint2.Z - Info.PipeCenter.Z;

                        // second trapeze is a conpoint too
                        var jig_conpoint = new ConPointTopCenter_Conf5(Info.ConfigNo, Info.PipeKind, doc, Editor, dba,
                                                                  Info.PipeCenter, Info.SupportOrientation, pd, rotatrMat,
                                                                  Info.Trapeze2Zoffset, Info.Width, Info.Trapeze2Zoffset * UnitConverter.AcadUnits2MM(dba.Database), 10000);
                        if (!jig_conpoint.StartJig())
                        {
                            Editor.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                            dba.Abort();
                            return null;
                        }
                        Info.ConPoint = jig_conpoint.TopCenterPoint;
                    }
                    // For every configuration, both connection normals are the world Z axis.
                    Info.ConPointNormal = Vector3d.ZAxis;
                    Info.ConPoint2Normal = Vector3d.ZAxis;

                    // Store connection points in millimetres
                    double units2mm = UnitConverter.AcadUnits2MM(dba.Database);
                    Info.PipeCenter *= units2mm;
                    Info.ConPoint *= units2mm;
                    Info.ConPoint2 *= units2mm;
                    Info.Width *= units2mm;

                    // Recomputed in millimetres for every configuration as the height of the first
                    // connection point over the second. For config 5 this replaces the
                    // pipe-relative value set above. Example: ConPoint.Z = 2500 and ConPoint2.Z =
                    // 1800 give 700.
                    Info.Trapeze2Zoffset = Info.ConPoint.Z - Info.ConPoint2.Z;

                    GlobalFunctions.LogAndPrint("Selected type of support  : " + s_ConfigNo.ToString());
                    GlobalFunctions.LogAndPrint($"Pipe Center Point         : ({Math.Round(Info.PipeCenter.X, 3)}; {Math.Round(Info.PipeCenter.Y, 3)}; {Math.Round(Info.PipeCenter.Z, 3)})");
                    GlobalFunctions.LogAndPrint($"Building Connection Point : ({Math.Round(Info.ConPoint.X, 3)}; {Math.Round(Info.ConPoint.Y, 3)}; {Math.Round(Info.ConPoint.Z, 3)})");
                    GlobalFunctions.LogAndPrint($"2. Point                  : ({Math.Round(Info.ConPoint2.X, 3)}; {Math.Round(Info.ConPoint2.Y, 3)}; {Math.Round(Info.ConPoint2.Z, 3)})");
                    GlobalFunctions.LogAndPrint("Pipe kind                 : " + Info.PipeKind);
                    GlobalFunctions.LogAndPrint("Pipe diameter             : " + Math.Round(Info.PipeDiameter, 3));
                    GlobalFunctions.LogAndPrint("Width                     : " + Math.Round(Info.Width, 3));
                    GlobalFunctions.LogAndPrint("2. Trapeze Z offset       : " + Math.Round(Info.Trapeze2Zoffset, 3));

                    // The only commit, reached only after every jig has succeeded.
                    dba.Commit();
                    return Info;
                }

            }
            catch (System.Exception ex)
            {
                // Any exception prints its text and ends the command with null; Cleanup still runs
                // in the finally block.
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + ex.ToString() + Environment.NewLine);
                return null;
            }
            finally
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Maps the configuration id stored in the support's extension data to a number from 1 to
        /// 5. Ids from 100 to 199 are first reduced by 100, so 103 is handled like 3. The ConfigIds
        /// values then pick the number, with two ids each leading to 4 and to 5. Any unmatched id
        /// falls back to 1, so the result is never -1.
        /// </summary>
        private static int GetConfiguration(ResultBuffer rb)
        {
            int configId = XData.GetConfiguration(rb);

            if (100 <= configId && configId < 200)
                configId -= 100;

            switch (configId)
            {
                case (int)ConfigIds.Config5_Spring:
                    return 5;
                case (int)ConfigIds.Config4_VerticalI_Shape:
                    return 4;
                case (int)ConfigIds.Config1_Spring_Roller_Damper:
                    return 1;
                case (int)ConfigIds.Config2_Hydraulic_Snubber:
                    return 2;
                case (int)ConfigIds.Config3_Rigid:
                    return 3;
                case (int)ConfigIds.Config4_Horizontal_I_Shape:
                    return 4;
                case (int)ConfigIds.Config5_Horizontal_Spring:
                    return 5;
                default:
                    return 1;
            }
        }
    }
}

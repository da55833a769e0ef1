/*
 * Gathers the geometric definition of a pipe support by letting the user work through a series of
 * jigs, and returns it as an `ISupportDefInfo` in millimetres, or null when the user aborts.
 * `GetInfo` is the entry point and drives everything else. It first calls `CheckPreselection`,
 * which uses the pickfirst set or a filtered prompt to fill `GlobalObjects.SelectedSupportOid`. It
 * then reads the hanger mark and configuration from that block's XData and asks the virtual
 * `SelectPipe` hook how to go on. Next it runs the `PipeCenter` jig, followed by one or two
 * configuration-specific jigs for configurations 1 to 5. Finally it converts the results to
 * millimetres, logs them and commits. Subclasses, such as the one returned by `Create`, replace
 * the hooks, whose base versions do nothing or accept everything.
 */
using Dravarix.Habitus.Geometry;
using DRALAVIK.AutoCAD.Plugin.Jig;
using System;
using System.ComponentModel;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using AcGe = Autodesk.AutoCAD.Geometry;

namespace DRALAVIK.AutoCAD.Plugin
{
    /// <summary>
    /// Base implementation whose hooks accept without asking: `SelectPipe` returns
    /// `UpdatePosition`, `SelectPipeOid` returns true, `GetPipeOid` returns `ObjectId.Null` and
    /// `Cleanup` is empty.
    /// </summary>
    internal class SupportDef : ISupportDef
    {
        /// <summary>
        /// One generator shared by all instances; `GetInfo` uses it only to make a hanger mark when
        /// none was read from XData.
        /// </summary>
        protected static Random Random
        {
            get;
            private set;
        } = new Random();
        /// <summary>
        /// Set from the active document in the constructor; all prompts and messages go through it.
        /// </summary>
        protected Editor Editor;
        /// <summary>
        /// Holds the latest selection result and is overwritten by each prompt in
        /// `CheckPreselection`.
        /// </summary>
        protected PromptSelectionResult AcSSPrompt;
        /// <summary>
        /// Prefix for generated hanger marks; for example, `Random.Next` returning 4711 gives
        /// "Licad4Acad_4711", and the number is always in the range 0 to 99999.
        /// </summary>
        protected virtual String HangerMarkNoPrefix
        {
            get;
            set;
        } = "Licad4Acad_";
        /// <summary>
        /// Replaced by a fresh object at the start of every `GetInfo` call, so no values carry over
        /// from an earlier run.
        /// </summary>
        protected SupportDefInfo Info
        {
            get;
            set;
        }
        /// <summary>
        /// Answer of `SelectPipe`: `Abort` makes `GetInfo` return null, `KeepPosition` returns
        /// `Info` at once without any jig, and `UpdatePosition` goes on to the pipe-center jig.
        /// </summary>
        protected enum ModifyResult
        {
            Abort,
            KeepPosition,
            UpdatePosition
        };
        /// <summary>
        /// Needs an active MDI document when constructed. The implied selection read here is read
        /// again by `CheckPreselection`.
        /// </summary>
        protected SupportDef()
        {
            Info = new SupportDefInfo();
            Document mdiDoc               = Application.DocumentManager.MdiActiveDocument;
            Editor                        = mdiDoc.Editor;
            AcSSPrompt                    = Editor.SelectImplied();
        }
        /// <summary>
        /// Always builds the Plant 3D subclass, whatever the environment.
        /// </summary>
        public static ISupportDef Create()
        {
            return new SupportDefPlant3D();
        }
        /// <summary>
        /// The base version never asks for a pipe, so `GetInfo` always goes straight to the
        /// pipe-center jig.
        /// </summary>
        protected virtual ModifyResult SelectPipe(DatabaseAccess dba)
        {
            return ModifyResult.UpdatePosition;
        }
        public virtual bool SelectPipeOid(string prompt, bool ignoreKeys)
        {
            return true;
        }
        public virtual ObjectId GetPipeOid(DatabaseAccess dba, AcGe.Point3d center, AcGe.Vector3d axis, Double diameter)
        {
            return ObjectId.Null;
        }
        /// <summary>
        /// Moves the anchor by minus `v` and keeps its orientation; the jig argument is not used
        /// here. Example: position (10,0,5) with v = (2,0,0) gives (8,0,5).
        /// </summary>
        public virtual Anchor CalculateNewAnchor(Anchor source, AcGe.Vector3d v, DralavikSupportJig jig)
        {
            return new Anchor(Transform.ToPoint3D(Transform.ToPoint3d(source.Position) - v), source.Orientation);
        }
        /// <summary>
        /// Called from the `finally` block of `GetInfo`, so it runs after success, abort and
        /// exception alike.
        /// </summary>
        protected virtual void Cleanup()
        {
        }
        /// <summary>
        /// Returns false only when the interactive prompt fails or picks something unusable. With
        /// an explicit `configNo` and no preselection it returns true while `SelectedSupportOid`
        /// stays null.
        /// </summary>
        protected virtual bool CheckPreselection(int configNo)
        {
            // Cleared first, so a support from an earlier command is never reused by accident.
            GlobalObjects.SelectedSupportOid = ObjectId.Null;
            AcSSPrompt                    = Editor.SelectImplied();
            if (AcSSPrompt.Status == PromptStatus.OK)
            {
                SelectionSet selection    = AcSSPrompt.Value;
                Editor.WriteMessage(Environment.NewLine + Properties.Resources.Number_of_objects_in_Pickfirst_selection + selection.Count.ToString());
                ObjectId[] ids            = selection.GetObjectIds();
                // Only a pickfirst set of exactly one object can become the support; any other
                // count just prints a message and leaves the id null.
                switch (ids.Length)
                {
                case 1:
                    {
                        Editor.WriteMessage(Environment.NewLine + Properties.Resources.Excactly_only_1_object_selected);
                        // A failure while checking the object class is ignored, which leaves
                        // `SelectedSupportOid` null, as if nothing had been preselected.
                        try
                        {
                            // read Object Data, check if it is a Licad Support
                            ObjectId oid = ids[0];
                            // A block reference is accepted here without checking its XData; only
                            // the interactive prompt below filters on the registered application
                            // name.
                            if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                            {
                                GlobalObjects.SelectedSupportOid = oid;
                            }
                        }
                        catch
                        {
                        }
                        break;
                    }
                    default:
                       Editor.WriteMessage(Environment.NewLine + Properties.Resources.More_than_1_object_pre_selected_but_only_one_expected);
                       break;
                }
            }
            // The user is prompted only when the configuration must come from XData (-1) and no
            // usable block was preselected. An explicit configuration number can go on without any
            // support.
            if (-1 == configNo && GlobalObjects.SelectedSupportOid.IsNull)
            {
                // Cleared so that a pipe from an earlier command cannot be paired with the newly
                // picked support.
                GlobalObjects.SelectedPipeOid = ObjectId.Null;

                // Only entities carrying XData registered under "DRALAVIK_SUPPORT" can be picked.
                TypedValue[] filterList       = new TypedValue[1] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, "DRALAVIK_SUPPORT") };
                SelectionFilter filter        = new SelectionFilter(filterList);
                PromptSelectionOptions pso    = new PromptSelectionOptions() { SingleOnly = true, MessageForAdding = Properties.Resources.SelectALISEGAPipeSupport };
                // Statuses other than OK and Cancel print a message and prompt again, so only OK
                // or Cancel leaves the loop.
                do
                {
                    AcSSPrompt                = Editor.GetSelection(pso, filter);
                    if (AcSSPrompt.Status != PromptStatus.OK &&
                        AcSSPrompt.Status != PromptStatus.Cancel)
                    {
                        Editor.WriteMessage(Environment.NewLine + Properties.Resources.Selection_Error_Return_value + AcSSPrompt.Status.ToString() +
                            Environment.NewLine + Properties.Resources.Selected_object_wasn_t_a_straight_pipe);
                    }
                } while (AcSSPrompt.Status != PromptStatus.OK &&
                         AcSSPrompt.Status != PromptStatus.Cancel);
                // After the loop, a status other than OK can only be Cancel, which ends the
                // command.
                if (AcSSPrompt.Status != PromptStatus.OK)
                {
                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.SelectionWrongCommandCanceled);
                    return false;
                }
                SelectionSet selSet           = AcSSPrompt.Value;
                ObjectId[] OidToModify        = selSet.GetObjectIds();
                // `SingleOnly` should already limit the pick to one object; this check and the
                // count branches below guard the case where it does not.
                if (OidToModify.Length > 1)
                {
                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.OnlyOneObjectAllowedToSelectCommandCancele);
                    return false;
                }
                if (selSet.Count == 1)
                {
                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.OnlyOneObjectSelectedOk);
                    GlobalObjects.SelectedSupportOid = OidToModify[0];
                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.CheckingNowSelectionObjectType);
                    // The selection filter checks only XData, so this separately rejects entities
                    // that are not block references.
                    if (GlobalObjects.SelectedSupportOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                    {
                        Editor.WriteMessage(Environment.NewLine + Properties.Resources.DRALAVIKSupportSelectedOk);
                    }
                    else
                    {
                        Editor.WriteMessage(Environment.NewLine + Properties.Resources.SelectedObjectIsNotSupportCommandAborted);
                        return false;
                    }
                }
                else if (selSet.Count == 0)
                {
                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.NothingSelectedCommandCanceled);
                    return false;
                }
                else if (selSet.Count > 1)
                {
                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.MoreThanOneObjectSelectedCommandCanceled);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads `GlobalObjects.SelectedSupportOid`, so `CheckPreselection` must run first. Returns
        /// null when the id does not open as an `Entity`. The caller owns the buffer and disposes
        /// it.
        /// </summary>
        protected virtual ResultBuffer GetExtensionDataFromSupport(DatabaseAccess dba)
        {
            ResultBuffer ret              = null;

            Entity oBlockReference        = dba.GetObject(GlobalObjects.SelectedSupportOid, OpenMode.ForRead) as Entity;
            if (oBlockReference != null)
            {
                ret                       = XData.GetExtensionData(dba, oBlockReference);
            }
            return ret;
        }
        /// <summary>
        /// A `configNo` of -1 means the configuration is taken from the support's XData. Every
        /// abort path returns null, and `Info` is returned on success or on `KeepPosition`.
        /// </summary>
        public ISupportDefInfo GetInfo(int configNo)
        {
            Info = new SupportDefInfo() { ConfigNo = configNo };
            try
            {
                // -1 and 1 to 5 pass unchanged; any other value, such as 0, 6 or -2, is logged and
                // replaced by 1.
                if (-1 != Info.ConfigNo && (1 > Info.ConfigNo || 5 < Info.ConfigNo))
                {
                    GlobalFunctions.LogAndPrint(String.Format(@"Function GetInfo: Config no out of range (1-5)! ConfigNo={0} (setting it to 1!)", Info.ConfigNo));
                    Info.ConfigNo     = 1;
                }
                Document mdiDoc       = Application.DocumentManager.MdiActiveDocument;
                // This transaction is the one given to every jig. It is aborted when a jig fails
                // and committed only at the very end.
                using (DatabaseAccess dba = DatabaseAccess.Create(mdiDoc, false))
                {
                    // Captured before XData can replace `ConfigNo`, so the log below shows the
                    // requested number, for example "-1", rather than the final one.
                    String strConfNo  = Info.ConfigNo.ToString();
                    // The pipe kind is always "H" here and is handed to every connection-point
                    // jig.
                    Info.PipeKind     = "H";

                    if (!CheckPreselection(Info.ConfigNo))
                    {
                        return null;
                    }
                    if (!GlobalObjects.SelectedSupportOid.IsNull && !GlobalObjects.SelectedSupportOid.IsErased)
                    {
                        try
                        {
                            // A separate, short-lived transaction used only to read the XData; the
                            // outer `dba` is not touched by this read.
                            using (DatabaseAccess _dba = DatabaseAccess.Create(Editor.Document, false))
                            {
                                using (ResultBuffer exta = GetExtensionDataFromSupport(_dba))
                                {
                                    if (exta != null)
                                    {
                                        Info.HangerMarkNo = XData.GetHangerMarkNo(exta);
                                        // also read configuration from XData
                                        if (Info.ConfigNo == -1)     // allow manual config number override
                                        {
                                            Info.ConfigNo = GetConfiguration(exta);
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception exc)
                        {
                            // A read error is shown but does not end the command; `Info` keeps
                            // whatever was read before the error.
                            GlobalFunctions.ShowExceptionMessage(exc);
                        }
                    }
                    // `ConfigNo` is still -1 only when no XData was read, so without a hanger mark
                    // there is nothing to rebuild and the command stops.
                    if (Info.ConfigNo == -1 &&
                        String.IsNullOrEmpty(Info.HangerMarkNo))
                    {
                        Editor.WriteMessage(Environment.NewLine + Properties.Resources.NoHangerMarkNFoundInXDataCommandAborted);
                        return null;
                    }
                    // A new support, or one whose XData has no mark, gets a random mark built from
                    // `HangerMarkNoPrefix`.
                    if(String.IsNullOrEmpty(Info.HangerMarkNo))
                    {
                        Info.HangerMarkNo = HangerMarkNoPrefix + Convert.ToString(Random.Next(100000));
                    }
                    // Result of the pipe-center jig: 0 continues, -1 asks for the pipe again, and
                    // any other value aborts.
                    Int32 dialogResult        = 0;

                    // for selection of pipes see SupportDefPlant3D.cs
                    PipeCenter     conf         = null;
                    // When the jig returns -1, the next pass clears `SelectedPipeOid` before
                    // calling `SelectPipe` again, so the user can pick another pipe. Any other jig
                    // result leaves the loop.
                    while (true)
                    {
                        if (dialogResult == -1)
                        {
                            GlobalObjects.SelectedPipeOid = ObjectId.Null;
                        }
                        switch (SelectPipe(dba))
                        {
                            case ModifyResult.Abort:
                                return null;
                            case ModifyResult.KeepPosition:
                                return Info;
                            default:
                                conf          = new PipeCenter(Info.ConfigNo, mdiDoc, Editor, dba, GlobalObjects.SelectedPipeOid);
                                dialogResult  = conf.StartJig();
                                if (dialogResult == -1) continue;
                                break;
                        }
                        break;
                    }
                    // Any result except 0 rolls back the outer transaction before returning null.
                    switch (dialogResult)
                    {
                        case 0:
                            // normal continue
                            break;
                        default:
                            // abort or error
                            Editor.WriteMessage(String.Format(Properties.Resources.X0CommandSupAborted2X0, Environment.NewLine));
                            dba.Abort();
                            return null;
                    }
                    Info.PipeCenter           = ((PipeCenter)conf).PipeCenterPoint;
                    Info.SupportOrientation   = ((PipeCenter)conf).SupportOrientation;
                    // The jig's configuration number replaces the current one, so the switch below
                    // follows what the jig ends with.
                    Info.ConfigNo             = ((PipeCenter)conf).ConfigNo;
                    AcGe.Matrix3d rotationMatrix = ((PipeCenter)conf).RotationMatrix;
                    conf                      = null;
                    // `Info.PipeDiameter` is not set in this class. When it is NaN or 0, 300.0 is
                    // used for the jig limits instead, although case 4 passes the raw value to its
                    // second jig.
                    Double pipeDiameter       = Info.PipeDiameter;
                    if (Double.IsNaN(pipeDiameter) || pipeDiameter == 0)
                    {
                        pipeDiameter          = 300.0;
                    }
                    switch (Info.ConfigNo)
                    {
                        // With a diameter of 300 the two distance arguments are 350 (150 + 200)
                        // and 10000.
                        case 1:
                            {
                                Template  gh  = new ConPointTopCenter(Info.ConfigNo, Info.PipeKind, mdiDoc, Editor, dba, Info.PipeCenter, Info.SupportOrientation, pipeDiameter, rotationMatrix, pipeDiameter / 2 + 200.0, 10000.0);
                                if (!((ConPointTopCenter)gh).StartJig())
                                {
                                    Editor.WriteMessage(String.Format(Properties.Resources.X0CommandSupAborted3X0, Environment.NewLine));
                                    dba.Abort();
                                    return null;
                                }
                                Info.ConPoint = ((ConPointTopCenter)gh).TopCenterPoint;
                                gh            = null;
                            }
                            break;
                        case 2:
                            {
                                // With a diameter of 300 the two distance arguments are 200 (150 +
                                // 50) and 1150 (150 + 1000).
                                Template  gi  = new ConPointBottomCenter(Info.ConfigNo, Info.PipeKind, mdiDoc, Editor, dba, Info.PipeCenter, Info.SupportOrientation, pipeDiameter, rotationMatrix, pipeDiameter / 2 + 50.0, pipeDiameter / 2 + 1000.0);
                                if (!((ConPointBottomCenter)gi).StartJig())
                                {
                                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                                    dba.Abort();
                                    return null;
                                }
                                Info.ConPoint         = ((ConPointBottomCenter)gi).BottomCenterPoint;
                            }
                            break;
                        case 3:
                            {
                                // Same jig as configuration 2 with wider limits; with a diameter
                                // of 300 they are 400 (150 + 50 + 200) and 2150.
                                Template  gj          = new ConPointBottomCenter(Info.ConfigNo, Info.PipeKind, mdiDoc, Editor, dba, Info.PipeCenter, Info.SupportOrientation, pipeDiameter, rotationMatrix, pipeDiameter / 2 + 50.0 + 200.0, pipeDiameter / 2 + 2000.0);
                                if (!((ConPointBottomCenter)gj).StartJig())
                                {
                                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                                    dba.Abort();
                                    return null;
                                }
                                Info.ConPoint         = ((ConPointBottomCenter)gj).BottomCenterPoint;
                            }
                            break;
                        case 4:
                            {
                                Double supportEdim;
                                // First of two jigs. It supplies the first connection point, a
                                // width and `SupportEdim`, and all three feed the second jig. With
                                // a diameter of 300 the arguments are 165 (1.1 × 150), 1400, 150
                                // and 10000.
                                Template  gk          = new ConPoint1_Conf4(Info.ConfigNo, Info.PipeKind, mdiDoc, Editor, dba, Info.PipeCenter, Info.SupportOrientation, pipeDiameter, rotationMatrix, 1.1 * (pipeDiameter / 2), 1400.0, pipeDiameter / 2, 10000.0);
                                if (!((ConPoint1_Conf4)gk).StartJig())
                                {
                                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                                    dba.Abort();
                                    return null;
                                }
                                Info.ConPoint         = ((ConPoint1_Conf4)gk).ConPoint1;
                                Info.Width            = ((ConPoint1_Conf4)gk).Width;
                                supportEdim           = ((ConPoint1_Conf4)gk).SupportEdim;
                                // Receives the width as signed and scaled to millimetres.
                                Template  gl          = new ConPoint2_Conf4(Info.ConfigNo, Info.PipeKind, mdiDoc, Editor, dba, Info.PipeCenter, Info.ConPoint, Info.SupportOrientation, Info.PipeDiameter, rotationMatrix, Info.Width * UnitConverter.AcadUnits2MM(dba.Database), pipeDiameter / 2, 10000.0, supportEdim);
                                if (!((ConPoint2_Conf4)gl).StartJig())
                                {
                                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                                    dba.Abort();
                                    return null;
                                }
                                Info.ConPoint2        = ((ConPoint2_Conf4)gl).ConPoint2;
                                // The width becomes non-negative only after the second jig has
                                // used its signed value.
                                Info.Width            = Math.Abs(Info.Width);
                            }
                            break;
                        case 5:
                            {
                                // With a diameter of 300 the arguments are 165, 1400, 250 (150 +
                                // 100) and 9000.
                                Template  gj          = new TrapezeEdgePoint_Conf5(Info.ConfigNo, Info.PipeKind, mdiDoc, Editor, dba, Info.PipeCenter, Info.SupportOrientation, pipeDiameter, rotationMatrix, 1.1 * (pipeDiameter / 2), 1400.0, pipeDiameter / 2 + 100.0, 9000.0);
                                if (!((TrapezeEdgePoint_Conf5)gj).StartJig())
                                {
                                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                                    dba.Abort();
                                    return null;
                                }
                                Info.ConPoint2        = ((TrapezeEdgePoint_Conf5)gj).TrapezeEdgePoint;
                                Info.Width            = ((TrapezeEdgePoint_Conf5)gj).Width;
                                // This is a temporary offset in drawing units, passed both raw and
                                // scaled to the top-center jig; it is overwritten after the unit
                                // conversion below.
                                Info.Trapeze2Zoffset  = Info.ConPoint2.Z - Info.PipeCenter.Z;
                                Template  gk          = new ConPointTopCenter_Conf5(Info.ConfigNo, Info.PipeKind, mdiDoc, Editor, dba, Info.PipeCenter, Info.SupportOrientation, pipeDiameter, rotationMatrix, Info.Trapeze2Zoffset, Info.Width, Info.Trapeze2Zoffset * UnitConverter.AcadUnits2MM(dba.Database), 10000.0);
                                if (!((ConPointTopCenter_Conf5)gk).StartJig())
                                {
                                    Editor.WriteMessage(Environment.NewLine + Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                                    dba.Abort(); return null;
                                }
                                Info.ConPoint         = ((ConPointTopCenter_Conf5)gk).TopCenterPoint;
                            }
                            break;
                        // A configuration left outside 1 to 5 runs no connection jig, so the
                        // connection points and width keep whatever values `SupportDefInfo` starts
                        // with.
                        default:
                            break;
                    }
                    // convert ACAD units to MM
                    Double acaduint2mm  = UnitConverter.AcadUnits2MM(dba.Database);
                    // From here on, all points and the width in `Info` are in millimetres; for
                    // example, if the factor is 1000, a coordinate of 0.5 becomes 500.
                    Info.PipeCenter    *= acaduint2mm;
                    Info.ConPoint      *= acaduint2mm;
                    Info.ConPoint2     *= acaduint2mm;
                    Info.Width         *= acaduint2mm;
                    // calulate trapeze2 z offset
                    Info.Trapeze2Zoffset= Info.ConPoint.Z - Info.ConPoint2.Z; // difference of both trapeze z positions

                    GlobalFunctions.LogAndPrint(String.Format(@"Selected type of support  : {0}",               strConfNo));
                    GlobalFunctions.LogAndPrint(String.Format(@"Pipe Center Point         : ({0}; {1}; {2})",   Math.Round(Info.PipeCenter.X,3), Math.Round(Info.PipeCenter.Y,3), Math.Round(Info.PipeCenter.Z,3)));
                    GlobalFunctions.LogAndPrint(String.Format(@"Building Connection Point : ({0}; {1}; {2})",   Math.Round(Info.ConPoint.X,3),   Math.Round(Info.ConPoint.Y,3),   Math.Round(Info.ConPoint.Z,3)));
                    GlobalFunctions.LogAndPrint(String.Format(@"2. Point                  : ({0}; {1}; {2})",   Math.Round(Info.ConPoint2.X,3),  Math.Round(Info.ConPoint2.Y,3),  Math.Round(Info.ConPoint2.Z,3)));
                    GlobalFunctions.LogAndPrint(String.Format(@"Pipe kind                 : {0}",               Info.PipeKind));
                    GlobalFunctions.LogAndPrint(String.Format(@"Pipe diameter             : {0}",               Math.Round(Info.PipeDiameter,3)));
                    GlobalFunctions.LogAndPrint(String.Format(@"Width                     : {0}",               Math.Round(Info.Width,3)));
                    GlobalFunctions.LogAndPrint(String.Format(@"2. Trapeze Z offset       : {0}",               Math.Round(Info.Trapeze2Zoffset,3)));
                    // we are done
                    dba.Commit();
                    return Info;
                }
            }
            catch(System.Exception exc)
            {
               
                // Any exception escaping the steps above is printed in full and turns into a null
                // result; `Cleanup` still runs.
                Document mdiDoc       = Application.DocumentManager.MdiActiveDocument;
                mdiDoc.Editor.WriteMessage(Environment.NewLine + exc.ToString() + Environment.NewLine);
                return null;
            }
            finally
            {
                Cleanup();
            }
        }
        /*******************************************************************
      * Function SupportDef::GetConfiguration
      *-------------------------------------------------------------------
      * Puprose:     read supports configuration number from 
      *              extension table and apply conversion table
      * Parameters:  rb = result buffer from XData
      *-----------------------------------------------------------------*/
      private static Int32 GetConfiguration(ResultBuffer rb)
      {
         // Codes from 100 to 199 are folded onto 0 to 99 before mapping; for example, 132 becomes
         // 32 and maps to 4. A code of 200 or more is not folded and so falls to 1.
         Int32 _config = XData.GetConfiguration(rb), ret = 0;
         if(100 <= _config && _config < 200)
         {
            _config = _config - 100;
         }
         // The mapping is 13 → 1, 30 → 2, 29 → 3, 32 or 2 → 4, 35 or 17 → 5, and everything else →
         // 1. The result is therefore always a valid configuration from 1 to 5.
         switch(_config)
         {
            case 35:
            {
               ret = 5;
               break;
            }
            case 32:
            {
               ret = 4;
               break;
            }
            case 13:
            {
               ret = 1;
               break;
            }
            case 30:
            {
               ret = 2;
               break;
            }
            case 29:
            {
               ret = 3;
               break;
            }
            default: // additional configs - can be expanded easily
            {
               // The nested switch holds the second code for configurations 4 and 5. Any code
               // matched by no case, including 0 from a folded 100, ends in configuration 1.
               switch(_config)
               {
                  case 2:
                  {
                     ret = 4;
                     break;
                  }
                  case 17:
                  {
                     ret = 5;
                     break;
                  }
                  default:
                  {// default to originally defined value
                     ret = 1;
                     break;
                  }
               }
               break;
            }
         }
         return ret;
      }
    }
}

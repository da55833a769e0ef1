/*
 * Collects the geometry of a pipe support interactively and sets up a user coordinate system along
 * a pipe. GetInfo reads the hanger mark from the XData of the globally selected support, then runs
 * a pipe-centre jig followed by one or two connection-point jigs, chosen by the configuration
 * number, all inside one transaction on the active drawing. The picked points and the width are
 * then scaled from drawing units to millimetres, logged, and handed back through out parameters,
 * while the integer result reports success or the stage that was cancelled. NewUCS writes a named
 * UCS through the caller's transaction and makes it current in the active viewport.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;

// AutoCAD managed API
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;

//ACAD3D
using DRALAVIK.AutoCAD3D.Plugin.Jig;

namespace DRALAVIK.AutoCAD3D.Plugin
{
    /// <summary>
    /// Thrown by MyKeywordInputEventHandler to unwind out of keyword input; whoever subscribes that
    /// handler has to catch this type.
    /// </summary>
    class MyKeywordBreakException : System.Exception { }
    public class SupportDef
    {
        /// <summary>
        /// Static, so this collection is shared by every call and every drawing while the plugin
        /// stays loaded.
        /// </summary>
        private static DBObjectCollection m_mrkers = new DBObjectCollection();
        /// <summary>
        /// Static as well, and so shared in the same way as m_mrkers.
        /// </summary>
        private static IntegerCollection intColl = new IntegerCollection();

        /// <summary>
        /// Gets the information about the support from the user using the command line.
        /// Uses jigs to allow him/her visualize what he/she is specifying.
        /// The Pipe Center Point is asked for in the first place.
        /// </summary>
        /// <param name="ConfigNo">Configuration number (1...5) which selected by the user (value -1 if the function is called from the command "HangerMark")</param>
        /// <param name="PipeCenterPt">Pipe center point</param>
        /// <param name="SupportOrientation">Orientation of the support</param>
        /// <param name="ConPt">Selected Building Connection Point</param>
        /// <param name="ConPtNormal">Zero vector</param>
        /// <param name="ConPt2">
        /// Configurations 1, 2 & 3 : zero (0;0;0)
        /// Configuration  4        : Selected 2. point
        /// Configuration  5        : Selected trapeze edge point
        /// </param>
        /// <param name="ConPt2Normal">Zero vector</param>
        /// <param name="PipeDiameter">Pipe diameter</param>
        /// <param name="Trapeze2Zoffset">Z offset between the connection point and the 2. point</param>
        /// <param name="Width">Width of the support (D_0)</param>
        /// <param name="PipeKind">Kind of the pipe</param>
        /// <param name="sHangerMarkNo">Hanger mark of the selected support</param>
        /// <returns>Values between -100 and 0. Negative values mean error/exception.</returns>
        public static int GetInfo(
                                        ref int ConfigNo,
                                        out Point3d PipeCenterPt,
                                        out Vector3d SupportOrientation,
                                        out Point3d ConPt,
                                        out Vector3d ConPtNormal,
                                        out Point3d ConPt2,
                                        out Vector3d ConPt2Normal,
                                        out double PipeDiameter,
                                        out double Trapeze2Zoffset,
                                        out double Width,
                                        out string PipeKind,
                                        out string sHangerMarkNo
            )
        {
            // Every out parameter gets a neutral value first, because C# requires them all to be
            // assigned before any of the early returns below.
            Vector3d zeroVector = new Vector3d(0, 0, 0);
            PipeCenterPt = Point3d.Origin;
            SupportOrientation = zeroVector;
            ConPt = Point3d.Origin;
            ConPtNormal = zeroVector;
            ConPt2 = Point3d.Origin;
            ConPt2Normal = zeroVector;
            PipeDiameter = 0;
            Trapeze2Zoffset = 0;
            Width = 0;
            PipeKind = string.Empty;
            sHangerMarkNo = string.Empty;

            try
            {
                // The value -1 is let through unchanged, because it marks a call that only works
                // on an existing support's hanger mark; any other value outside 1 to 5 is forced
                // to 1 after a warning, so 7 becomes 1.
                if (-1 != ConfigNo)
                {
                    if (ConfigNo < 1 || ConfigNo > 5)
                    {
                        GlobalFunctions.LogAndPrint(String.Format("Function GetInfo: Config no out of range (1-5)! ConfigNo={0} (setting it to 1!)", ConfigNo));
                        ConfigNo = 1;
                    }
                }

                // All jigs and both transactions work on the active document, so the user must
                // keep the same drawing active for the whole command.
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = acDoc.Database;
                Editor ed = acDoc.Editor;

                // This outer transaction is passed to every jig and is committed only at the end;
                // each early return either aborts it or leaves it uncommitted, so a cancelled
                // command keeps nothing.
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Captured before the pipe-centre jig can change ConfigNo, so the log shows
                    // the number the function was called with.
                    String acTypeSup = Convert.ToString(ConfigNo);
                    // Let's initialize some variables
                    PipeKind = "H";

                    // The hanger mark is read only when a support is already selected; otherwise
                    // the random name below is used.
                    if (!GlobalObjects.SelectedSupportOid.IsNull)
                    {
                        Database db = ed.Document.Database;
                        ResultBuffer oResultBuffer = null;
                        try
                        {
                            // Starts a transaction
                            using (Transaction acTrans2 = db.TransactionManager.StartTransaction())
                            {
                                // The document lock is held only for the XData read and is
                                // released before any jig prompts the user.
                                using (acDoc.LockDocument())
                                {
                                    Entity entity = acTrans2.GetObject(GlobalObjects.SelectedSupportOid, OpenMode.ForRead) as Entity;

                                    if (entity != null)
                                    {
                                        oResultBuffer = entity.XData;
                                    }

                                    if (oResultBuffer != null)
                                    {
                                        // Takes the XData value that follows the first ASCII
                                        // string equal to "Hangermark", and only when that value
                                        // is itself an ASCII string; for example, (1000
                                        // "Hangermark"), (1000 "H-12") gives "H-12". With no such
                                        // pair, First throws, the catch below shows the message
                                        // and sHangerMarkNo stays empty.
                                        sHangerMarkNo = oResultBuffer.AsArray().SkipWhile(tv => (tv.TypeCode != (int)DxfCode.ExtendedDataAsciiString || !tv.Value.ToString().Equals("Hangermark"))).Skip(1).Take(1).Where(tv => tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString).First().Value.ToString();
                                    }
                                }
                            } // end of using
                        }
                        catch (System.Exception ex)
                        {
                            GlobalFunctions.ShowExceptionMessage(ex);
                        }
                    }


                    // For the -1 call a hanger mark is required, so a missing one ends the command
                    // with -5 before any jig starts; the transaction is disposed without a commit.
                    if (ConfigNo == -1 && sHangerMarkNo.Equals(string.Empty))
                    {
                        ed.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.NoHangerMarkNFoundInXDataCommandAborted);
                        return -5;
                    }

                    // New supports get a generated mark, "Licad4Acad_" followed by a random number
                    // from 0 to 99999, for example "Licad4Acad_4711"; nothing checks whether that
                    // mark is already in use.
                    if (String.Empty.Equals(sHangerMarkNo))
                    {
                        sHangerMarkNo = "Licad4Acad_";
                        sHangerMarkNo = sHangerMarkNo + System.Convert.ToString((new Random()).Next(100000));
                    }

                    // The pipe-centre jig runs first, on the selected pipe, and supplies the
                    // centre point, the support orientation, the rotation matrix and the final
                    // configuration number that the later jigs use.
                    DRALAVIK.AutoCAD3D.Plugin.Jig.PipeCenter pc_Jig = new DRALAVIK.AutoCAD3D.Plugin.Jig.PipeCenter(ConfigNo, acDoc, ed, acCurDb, acTrans, GlobalObjects.SelectedPipeOid);
                    // Unlike the jigs that follow, this jig reports success as 0 instead of true;
                    // any other value aborts the transaction and returns -3.
                    if (0 != pc_Jig.StartJig())
                    {
                        ed.WriteMessage(String.Format(DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.X0CommandSupAborted2X0, Environment.NewLine));
                        acTrans.Abort();
                        return -3;
                    }
                    PipeCenterPt = pc_Jig.PipeCenterPoint;
                    SupportOrientation = pc_Jig.SupportOrientation;
                    // The jig may change the configuration, so the branch below is picked by this
                    // value and not by the caller's; if it is not 1 to 5, no connection jig runs
                    // and ConPt stays at the origin.
                    ConfigNo = (int)pc_Jig.ConfigNo;
                    Matrix3d rotationMatrix = pc_Jig.RotationMatrix;
                    pc_Jig = null;

                    // Retrieves the pipe diameter
                    double pipeDiameter = PipeDiameter;
                    // PipeDiameter was set to 0 at the top, so the fallback of 300 is what the
                    // jigs receive here.
                    if (double.IsNaN(pipeDiameter) || pipeDiameter == 0)
                    {
                        pipeDiameter = 300;
                    }

                    // Each configuration uses its own jig, fed with distances derived from the
                    // diameter; with a diameter of 300, configuration 1 passes 350 and 10000.
                    if (ConfigNo == 1)
                    {
                        //Let's do the jigging
                        DRALAVIK.AutoCAD3D.Plugin.Jig.ConPointTopCenter jigCP = new DRALAVIK.AutoCAD3D.Plugin.Jig.ConPointTopCenter(ConfigNo, PipeKind,
                                                                                                                                acDoc, ed, acCurDb, acTrans,
                                                                                                                                PipeCenterPt, SupportOrientation,
                                                                                                                                pipeDiameter, rotationMatrix,
                                                                                                                                pipeDiameter / 2 + 200, 10000);
                        if (false == jigCP.StartJig())
                        {
                            ed.WriteMessage(string.Format(DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.X0CommandSupAborted3X0, Environment.NewLine));
                            acTrans.Abort();
                            return -4;
                        }
                        ConPt = jigCP.TopCenterPoint;
                        jigCP = null;
                    }
                    else if (ConfigNo == 2)
                    {
                        // With a diameter of 300 this passes 200 and 1150; configuration 3 below
                        // passes 400 and 2150 to the same jig type.
                        DRALAVIK.AutoCAD3D.Plugin.Jig.ConPointBottomCenter jigCP = new DRALAVIK.AutoCAD3D.Plugin.Jig.ConPointBottomCenter(ConfigNo, PipeKind,
                                                                                                                                        acDoc, ed, acCurDb, acTrans,
                                                                                                                                        PipeCenterPt, SupportOrientation,
                                                                                                                                        pipeDiameter, rotationMatrix,
                                                                                                                                        pipeDiameter / 2 + 50, pipeDiameter / 2 + 1000);
                        if (false == jigCP.StartJig())
                        {
                            ed.WriteMessage(Environment.NewLine + DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                            acTrans.Abort();
                            return -4;
                        }
                        ConPt = jigCP.BottomCenterPoint;
                    }
                    else if (ConfigNo == 3)
                    {
                        DRALAVIK.AutoCAD3D.Plugin.Jig.ConPointBottomCenter jigCP = new DRALAVIK.AutoCAD3D.Plugin.Jig.ConPointBottomCenter(ConfigNo, PipeKind,
                                                                                                                                        acDoc, ed, acCurDb, acTrans,
                                                                                                                                        PipeCenterPt, SupportOrientation,
                                                                                                                                        pipeDiameter, rotationMatrix,
                                                                                                                                        pipeDiameter / 2 + 50 + 200, pipeDiameter / 2 + 2000);
                        if (false == jigCP.StartJig())
                        {
                            ed.WriteMessage(Environment.NewLine + DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                            acTrans.Abort();
                            return -4;
                        }
                        ConPt = jigCP.BottomCenterPoint;
                    }
                    else if (ConfigNo == 4)
                    {
                        // Configuration 4 takes two picks: this first jig gives the connection
                        // point, the width and the E dimension, and all three feed the second jig.
                        // With a diameter of 300 it passes 165, 1400, 150 and 10000.
                        DRALAVIK.AutoCAD3D.Plugin.Jig.ConPoint1_Conf4 jigCP = new DRALAVIK.AutoCAD3D.Plugin.Jig.ConPoint1_Conf4(ConfigNo, PipeKind,
                                                                                                                                acDoc, ed, acCurDb, acTrans,
                                                                                                                                PipeCenterPt, SupportOrientation,
                                                                                                                                pipeDiameter, rotationMatrix,
                                                                                                                                1.1 * pipeDiameter / 2,
                                                                                                                                1400, pipeDiameter / 2, 10000);
                        if (false == jigCP.StartJig())
                        {
                            ed.WriteMessage(Environment.NewLine + DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                            acTrans.Abort();
                            return -4;
                        }
                        ConPt = jigCP.ConPoint1;
                        Width = jigCP.Width;
                        // Kept locally only to hand to the second jig; it is not returned to the
                        // caller.
                        double supportEDimInA = jigCP.SupportEdim;

                        //Let's do the jigging
                        DRALAVIK.AutoCAD3D.Plugin.Jig.ConPoint2_Conf4 jigCP2 = new DRALAVIK.AutoCAD3D.Plugin.Jig.ConPoint2_Conf4(ConfigNo, PipeKind,
                                                                                                                                acDoc, ed, acCurDb, acTrans,
                                                                                                                                PipeCenterPt, ConPt, SupportOrientation,
                                                                                                                                PipeDiameter, rotationMatrix,
                                                                                                                                Width * UnitConverter.AcadUnits2MM(acCurDb),
                                                                                                                                pipeDiameter / 2, 10000, supportEDimInA);
                        if (false == jigCP2.StartJig())
                        {
                            ed.WriteMessage(Environment.NewLine + DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                            acTrans.Abort();
                            return -4;
                        }
                        ConPt2 = jigCP2.ConPoint2;
                        // The sign from the first jig is dropped only after the second jig has
                        // used it, so the width returned is never negative.
                        Width = Math.Abs(Width);
                    }
                    else if (ConfigNo == 5)
                    {
                        // Configuration 5 picks the trapeze edge point first and then the top
                        // connection point, the reverse of configuration 4. With a diameter of 300
                        // it passes 165, 1400, 250 and 9000.
                        DRALAVIK.AutoCAD3D.Plugin.Jig.TrapezeEdgePoint_Conf5 jigCP = new DRALAVIK.AutoCAD3D.Plugin.Jig.TrapezeEdgePoint_Conf5(ConfigNo, PipeKind,
                                                                                                                                        acDoc, ed, acCurDb, acTrans,
                                                                                                                                        PipeCenterPt, SupportOrientation,
                                                                                                                                        pipeDiameter, rotationMatrix,
                                                                                                                                        1.1 * pipeDiameter / 2,
                                                                                                                                        1400, pipeDiameter / 2 + 100,
                                                                                                                                        9000);
                        if (false == jigCP.StartJig())
                        {
                            ed.WriteMessage(Environment.NewLine + DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                            acTrans.Abort();
                            return -4;
                        }
                        ConPt2 = jigCP.TrapezeEdgePoint;
                        Width = jigCP.Width;

                        // This offset, in drawing units, exists only to drive the second jig,
                        // which gets it both raw and in millimetres; it is recomputed in
                        // millimetres after the conversion below.
                        Trapeze2Zoffset = ConPt2.Z - PipeCenterPt.Z;

                        // part 2 of jigging
                        DRALAVIK.AutoCAD3D.Plugin.Jig.ConPointTopCenter_Conf5 jigCP2 = new DRALAVIK.AutoCAD3D.Plugin.Jig.ConPointTopCenter_Conf5(ConfigNo, PipeKind,
                                                                                                                                acDoc, ed, acCurDb, acTrans,
                                                                                                                                PipeCenterPt, SupportOrientation,
                                                                                                                                pipeDiameter, rotationMatrix,
                                                                                                                                Trapeze2Zoffset, Width, (Trapeze2Zoffset) * UnitConverter.AcadUnits2MM(acCurDb),
                                                                                                                                10000);
                        if (false == jigCP2.StartJig())
                        {
                            ed.WriteMessage(Environment.NewLine + DRALAVIK.AutoCAD3D.Plugin.Properties.Resources.CommandSupAborted3 + Environment.NewLine);
                            acTrans.Abort();
                            return -4;
                        }
                        ConPt = jigCP2.TopCenterPoint;
                    }

                    // Converts the values from Autocad units to milimeters
                    double cFeet2MM = UnitConverter.AcadUnits2MM(acCurDb);
                    // Multiplying a Point3d by a scalar scales all three coordinates about the
                    // origin, so points and width come back in millimetres and no longer in
                    // drawing units.
                    PipeCenterPt = PipeCenterPt * cFeet2MM;
                    ConPt = ConPt * cFeet2MM;
                    ConPt2 = ConPt2 * cFeet2MM;
                    Width = Width * cFeet2MM;

                    // Recomputed after scaling as connection point minus second point; for
                    // example, 3000 and 2500 give 500. For configurations 1 to 3, ConPt2 is still
                    // the origin, so the result is just ConPt.Z.
                    Trapeze2Zoffset = ConPt.Z - ConPt2.Z;
                    


                    // Let's print all pre-defined parameters give
                    GlobalFunctions.LogAndPrint(String.Format("Selected type of support  : {0}", acTypeSup));
                    GlobalFunctions.LogAndPrint(String.Format("Pipe Center Point         : ({0}; {1}; {2})", Math.Round(PipeCenterPt.X, 3), Math.Round(PipeCenterPt.Y, 3), Math.Round(PipeCenterPt.Z, 3)));
                    GlobalFunctions.LogAndPrint(String.Format("Building Connection Point : ({0}; {1}; {2})", Math.Round(ConPt.X, 3), Math.Round(ConPt.Y, 3), Math.Round(ConPt.Z, 3)));
                    GlobalFunctions.LogAndPrint(String.Format("2. Point                  : ({0}; {1}; {2})", Math.Round(ConPt2.X, 3), Math.Round(ConPt2.Y, 3), Math.Round(ConPt2.Z, 3)));
                    GlobalFunctions.LogAndPrint(String.Format("Pipe kind                 : {0}", PipeKind));
                    GlobalFunctions.LogAndPrint(String.Format("Pipe diameter             : {0}", Math.Round(PipeDiameter, 3)));
                    GlobalFunctions.LogAndPrint(String.Format("Width                     : {0}", Math.Round(Width, 3)));
                    GlobalFunctions.LogAndPrint(String.Format("2. Trapeze Z offset       : {0}", Math.Round(Trapeze2Zoffset, 3)));

                    // Only this commit keeps what the jigs added to the database; every path that
                    // returns earlier discards it.
                    acTrans.Commit();
                }		// End of using (Transaction acTrans...
            }
            catch (System.Exception ex)
            {
                // acDoc is scoped inside the try block, so the active document is fetched again to
                // report the exception before returning -100.
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                acDoc.Editor.WriteMessage(Environment.NewLine + ex.ToString() + Environment.NewLine);

                return -100;
            }
            return 0;
        } // End of public static int GetInfo(

        /// <summary>
        /// An eventhandler to break the keyword input if needed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MyKeywordInputEventHandler(object sender, SelectionTextInputEventArgs e)
        {
            // Throwing from the event handler is the way out of the ongoing keyword input; the
            // exception passes through the code that raised the event to the caller that
            // subscribed.
            throw new MyKeywordBreakException();
        }

        /// <summary>
        /// Builds or reuses the UCS named "New_UCS" through the caller's transaction, so nothing is
        /// kept unless that transaction is later committed.
        /// </summary>
        public static void NewUCS(Point3d PipeCenterPt, Vector3d PipeDirection, Document acDoc, Database acCurDb, Transaction acTrans, Editor ed)
        {
            try
            {
                // Opens the UCS table for read
                UcsTable acUCSTbl = acTrans.GetObject(acCurDb.UcsTableId, OpenMode.ForRead) as UcsTable;

                UcsTableRecord newUCS;

                // Checking the name first avoids adding a second record with the same name; a
                // record that already exists is simply redefined.
                if (!acUCSTbl.Has("New_UCS"))
                {
                    // Opens the UCS table record for new uscs
                    newUCS = new UcsTableRecord();
                    newUCS.Name = "New_UCS";

                    // Upgrade the UCS table for write
                    acUCSTbl.UpgradeOpen();

                    acUCSTbl.Add(newUCS);
                    // Registering the new record with the transaction lets it be committed or
                    // discarded together with everything else in acTrans.
                    acTrans.AddNewlyCreatedDBObject(newUCS, true);

                }
                else
                {
                    // Opens the UCS table record for modify
                    newUCS = acTrans.GetObject(acUCSTbl["New_UCS"], OpenMode.ForWrite) as UcsTableRecord;
                }

                // X runs along the pipe and Y along world Z, so the UCS plane is the vertical
                // plane through the pipe; this is a valid frame only when PipeDirection is at
                // right angles to world Z.
                newUCS.Origin = PipeCenterPt;
                newUCS.XAxis = PipeDirection;
                newUCS.YAxis = Vector3d.ZAxis;

                // Get the current viewport table record
                ObjectId acVPTblId = acDoc.Editor.ActiveViewportId;
                Autodesk.AutoCAD.DatabaseServices.ViewportTableRecord acVPTblRec = acTrans.GetObject(acVPTblId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.ViewportTableRecord;

                acVPTblRec.IconAtOrigin = true;
                acVPTblRec.IconEnabled = true;

                // Setting the UCS on the active viewport record makes it current there, with the
                // UCS icon shown at the new origin.
                acVPTblRec.SetUcs(newUCS.ObjectId);


                // The viewport record was changed in the database, so this call is what makes the
                // displayed viewports pick up the new UCS.
                ed.UpdateTiledViewportsFromDatabase();

            } // end of try
            catch (System.Exception ex)
            {
                // Errors are only logged, so the caller gets no sign that the UCS was not set.
                GlobalFunctions.LogAndPrint(ex);
            }
        } // end of public static void NewUCS

    } // End of class SupportDef
}

/*
 * Collects the geometry for placing or editing a pipe support in an AutoCAD Plant 3D model through
 * GetInfo, which runs a fixed sequence: read any pickfirst selection, prompt for an existing
 * support in edit mode (ConfigNo -1), read or generate a hanger mark, prompt for a straight pipe
 * unless one is already known, then run a pipe-centre jig followed by one or two connection-point
 * jigs chosen by the configuration number. The selected object ids pass between these steps
 * through GlobalObjects.SelectedPipeOid and SelectedSupportOid. Temporary transient markers live
 * in two static fields, which ClearMarkers empties when GetInfo exits. Results leave through out
 * parameters, scaled to millimetres on the full path, together with an integer status code.
 * SetPipeSupportUCS and NewUCS separately create or update a named UCS aligned with a pipe and
 * make it current in the active viewport.
 */
#region Using directives

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Autodesk.ProcessPower.PnP3dObjects;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using DRALAVIK.AutoCAD3D.Plugin.Properties;
using DRALAVIK.AutoCAD3D.Plugin.Jig;

using DRALAVIK.AutoCAD3D.Plugin.SupportClasses;

using DRALAVIK.AutoCAD3D.Plugin.Utils;

#endregion

namespace DRALAVIK.AutoCAD3D.Plugin
{
  /// <summary>
  /// Holds only static members. The two static fields are shared between calls, so GetInfo relies
  /// on ClearMarkers in its finally block to leave them empty for the next call.
  /// </summary>
  public class SupportDef
  {
    // Variables
    static DBObjectCollection m_mrkers = new DBObjectCollection();
    /// <summary>
    /// Viewport number list passed both when adding transients and when erasing them in
    /// ClearMarkers, so the same collection must be used for both calls. m_mrkers above holds the
    /// marker entities drawn for a selected pipe until ClearMarkers erases and disposes them.
    /// </summary>
    static IntegerCollection intColl = new IntegerCollection();

    /// <summary>
    /// Hooked to the pipe prompt's KeywordInput event. Throwing here ends the running GetSelection
    /// call, and GetInfo catches MyKeywordBreakException to treat the FRee keyword as going on
    /// without a pipe.
    /// </summary>
    private static void MyKeywordInputEventHandler(Object sender, SelectionTextInputEventArgs e)
    {
      throw new MyKeywordBreakException();
    }

    /// <summary>
    /// Returns 0 when the support geometry was collected or, in edit mode, kept. It returns -5 when
    /// a selection was cancelled or rejected, -98 when the keep-or-change prompt is not answered
    /// with OK, -3 when the pipe-centre jig ends with anything but 0 or -1, -4 when a
    /// connection-point jig fails, and -100 on an unhandled exception. ConfigNo is in/out: -1
    /// requests an edit, other values are clamped to 1–5, and on return it holds the configuration
    /// the jig settled on, or 0 when the original values were kept.
    /// </summary>
    public static int GetInfo(ref int ConfigNo, out Point3d PipeCenterPt, out Vector3d SupportOrientation,
          out Point3d ConPt, out Vector3d ConPtNormal, out Point3d ConPt2, out Vector3d ConPt2Normal,
          out double PipeDiameter, out double Trapeze2Zoffset, out double Width,
          out string PipeKind, out string sHangerMarkNo)
    {
      // Every out parameter gets a zero or empty default first, so each early return still hands
      // back defined values: origin points, zero vectors, 0.0 lengths and empty strings.
      Vector3d defVect = new Vector3d(0.0, 0.0, 0.0);
      PipeCenterPt = Point3d.Origin;
      SupportOrientation = defVect;
      ConPt = Point3d.Origin;
      ConPtNormal = defVect;
      ConPt2 = Point3d.Origin;
      ConPt2Normal = defVect;
      PipeDiameter = 0.0;
      Trapeze2Zoffset = 0.0;
      Width = 0.0;
      PipeKind = string.Empty;
      sHangerMarkNo = string.Empty;

      #region Main Entry

      try
      {
        // -1 is the edit-mode marker and bypasses the range check. Any other value outside 1–5,
        // such as 0 or 7, is logged and forced to 1.
        if (-1 != ConfigNo)
        {
          if ((ConfigNo < 1) || (ConfigNo > 5))
          {
            GlobalFunctions.LogAndPrint(string.Format("Function GetInfo: Config no out of range (1-5)! ConfigNo={0} (setting it to 1!)", ConfigNo));
            ConfigNo = 1;
          }
        }

        Document acDoc = acApp.DocumentManager.MdiActiveDocument;
        Database acCurDb = acDoc.Database;

        Editor ed = acDoc.Editor;

        // This one transaction spans the selection, the XData reads and every jig, and each jig
        // receives it as a constructor argument.
        using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
        {
          // config keeps the clamped input as text. ConfigNo is overwritten later by the jig, so
          // the edit-mode test and the final log line use this copy instead.
          string config = ConfigNo.ToString();
          PipeKind = "H"; //fixed for export at GetInfo and DRALAVIK-Pipesupport is not allowed to be pre-selected any more => ConfigNo with values 6 and 7 are obsolete

          // 1. check if objects are preselected
          // if more than one selected > print warning for each selected object
          GlobalObjects.SelectedSupportOid = ObjectId.Null;
          GlobalObjects.SelectedPipeOid = ObjectId.Null;
          SelectionSet acSSet = null;

          // Reads the pickfirst set. Both global ids were reset just above so that ids left over
          // from an earlier command cannot carry into this run.
          PromptSelectionResult selectionImpliedResultRes = ed.SelectImplied();
          if (selectionImpliedResultRes.Status == PromptStatus.OK)
          {
            acSSet = selectionImpliedResultRes.Value;
            ed.WriteMessage(Environment.NewLine + Resources.Number_of_objects_in_Pickfirst_selection + acSSet.Count);
            ObjectId[] selectedObjectIdsArr = acSSet.GetObjectIds();
            // With several pre-selected objects, each one is only reported and neither global id
            // is set. The later prompts then run as if nothing had been pre-selected.
            if (1 < selectedObjectIdsArr.Length)
            {
              ed.WriteMessage(Environment.NewLine + Resources.More_than_1_object_pre_selected_but_only_one_expected);
              foreach (ObjectId selectedObjId in selectedObjectIdsArr)
              {
                PrintInfos4Oid(selectedObjId);
              }
            }
            else
            {
              ed.WriteMessage(Environment.NewLine + Resources.Excactly_only_1_object_selected);
              // The single object is stored as the pipe first. The checks below either move it to
              // the support slot or clear it, depending on its class.
              GlobalObjects.SelectedPipeOid = selectedObjectIdsArr[0];
              PrintInfos4Oid(GlobalObjects.SelectedPipeOid);
              try
              {
                // A pre-selected support moves into SelectedSupportOid. For DRALAVIK supports,
                // their connections are then searched for the first attached Pipe, on either end
                // of a connection.
                if (GlobalObjects.SelectedPipeOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Support))))
                {
                  GlobalObjects.SelectedSupportOid = GlobalObjects.SelectedPipeOid;
                  GlobalObjects.SelectedPipeOid = ObjectId.Null;
                  if (GlobalObjects.SelectedSupportOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DRALAVIK_Support))))
                  {
                    ConnectionManager connectionMngr = new ConnectionManager();
                    PnP3dCollection connections = connectionMngr.GetConnections(GlobalObjects.SelectedSupportOid);

                    foreach (Connection conn in connections)
                    {
                      // A connection's two ids come in no fixed order. When ObjectId1 is the
                      // support, ObjectId2 is tested as the partner; otherwise ObjectId1 is
                      // tested. The first pipe found ends the loop, and if none is found
                      // SelectedPipeOid stays null.
                      if (conn.ObjectId1.Equals(GlobalObjects.SelectedSupportOid))
                      {
                        if (conn.ObjectId2.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Pipe))))
                        {
                          GlobalObjects.SelectedPipeOid = conn.ObjectId2;
                          break;
                        }
                      }
                      else if (conn.ObjectId1.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Pipe))))
                      {
                        GlobalObjects.SelectedPipeOid = conn.ObjectId1;
                        break;
                      }
                    }
                  }
                }
                else if (!GlobalObjects.SelectedPipeOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Pipe))))
                {
                  // A single pre-selected object that is neither a support nor a pipe is dropped,
                  // and the user is prompted for a pipe later.
                  GlobalObjects.SelectedPipeOid = ObjectId.Null;
                }
              }
              catch (System.Exception)
              {
                // Any failure while classifying the object discards only the pipe id. A support id
                // that was already moved over is kept.
                GlobalObjects.SelectedPipeOid = ObjectId.Null;
              }
            }
          }

          // 2. in case of changing an existing support (configNo == -1), check whether a Support has been selected
          // but only if no support has been marked before this Support-Command
          // do not allow multiple selection
          // selection has to be done until a Support-Object has be selected or the selection has been canceled
          try
          {
            // Edit mode with nothing pre-selected: prompt, filtered to ACPPSUPPORT, until the
            // result is OK or Cancel. Only DRALAVIK supports are accepted, and anything else
            // returns -5.
            if (ConfigNo == -1 && GlobalObjects.SelectedSupportOid.IsNull)
            {
              // An edit starts with no pipe, so the pipe prompt further down runs once the support
              // is chosen.
              GlobalObjects.SelectedPipeOid = ObjectId.Null;

              TypedValue[] selPipeType = new TypedValue[1];
              // The DXF start-name filter restricts picking to Plant 3D support entities, and
              // SingleOnly ends the prompt after one pick.
              selPipeType.SetValue(new TypedValue((int)DxfCode.Start, "ACPPSUPPORT"), 0);

              SelectionFilter selPipeFilter = new SelectionFilter(selPipeType);
              PromptSelectionOptions pso = new PromptSelectionOptions();
              pso.SingleOnly = true;
              pso.MessageForAdding = Resources.SelectALISEGAPipeSupport;
              // Loops on any status other than OK and Cancel, printing the status each time, so a
              // mis-pick simply re-prompts.
              do
              {
                selectionImpliedResultRes = ed.GetSelection(pso, selPipeFilter);
                if ((selectionImpliedResultRes.Status != PromptStatus.OK) && (selectionImpliedResultRes.Status != PromptStatus.Cancel))
                {
                  ed.WriteMessage(Environment.NewLine + Resources.Selection_Error_Return_value + selectionImpliedResultRes.Status.ToString() + Environment.NewLine +
                  Resources.Selected_object_wasn_t_a_straight_pipe);
                }
              } while ((selectionImpliedResultRes.Status != PromptStatus.OK) && (selectionImpliedResultRes.Status != PromptStatus.Cancel));

              // Cancel ends edit mode with -5.
              if (selectionImpliedResultRes.Status != PromptStatus.OK)
              {
                ed.WriteMessage(Environment.NewLine + Resources.SelectionWrongCommandCanceled);
                return (-5);
              }

              acSSet = selectionImpliedResultRes.Value;
              ObjectId[] selectedObjectIdsArr = acSSet.GetObjectIds();
              // Each check that follows returns -5 unless exactly one DRALAVIK_Support was picked.
              // A plain Plant 3D support is rejected in edit mode.
              if (1 < selectedObjectIdsArr.Length)
              {
                ed.WriteMessage(Environment.NewLine + Resources.OnlyOneObjectAllowedToSelectCommandCancele);
                return (-5);
              }

              if (acSSet.Count == 1)
              {
                ed.WriteMessage(Environment.NewLine + Resources.OnlyOneObjectSelectedOk);
                GlobalObjects.SelectedSupportOid = selectedObjectIdsArr[0];
                ed.WriteMessage(Environment.NewLine + Resources.CheckingNowSelectionObjectType);
                if (GlobalObjects.SelectedSupportOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Support))))
                {
                  if (GlobalObjects.SelectedSupportOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DRALAVIK_Support))))
                  {
                    ed.WriteMessage(Environment.NewLine + Resources.DRALAVIKSupportSelectedOk);
                  }
                  else
                  {
                    ed.WriteMessage(Environment.NewLine + Resources.SelectedObjectIsNotDRALAVIKSupportCommandAbo);
                    return (-5);
                  }
                }
                else
                {
                  ed.WriteMessage(Environment.NewLine + Resources.SelectedObjectIsNotSupportCommandAborted);
                  return (-5);
                }

              }
              else
              {
                if (acSSet.Count == 0)
                {
                  ed.WriteMessage(Environment.NewLine + Resources.NothingSelectedCommandCanceled);
                  return (-5);
                }
                else
                {
                  if (acSSet.Count > 1)
                  {
                    ed.WriteMessage(Environment.NewLine + Resources.MoreThanOneObjectSelectedCommandCanceled);
                    return (-5);
                  }
                }
              }
            }
          }
          catch (System.Exception pre) //during selection a start command was sent which leads to the catch which resets the variables back to 'nothing selected'
          {
            acApp.ShowAlertDialog(string.Format(Resources.PickFirstSelectionFuncsErrorX0X1, Environment.NewLine, pre.Message));
            GlobalObjects.SelectedSupportOid = ObjectId.Null;
            GlobalObjects.SelectedPipeOid = ObjectId.Null;
            return (-5);
          }

          // test for a hangermarkno
          if (!GlobalObjects.SelectedSupportOid.IsNull)
          {
            // The hanger mark is read from the XData on the support's symbol block record, not on
            // the support entity itself. The read happens inside its own nested transaction with
            // the document locked.
            Database db = ed.Document.Database;
            ResultBuffer paramSupp = null;
            try
            {
              using (Transaction hangerTrans = db.TransactionManager.StartTransaction())
              {
                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                  // The as-cast yields null for a non-support id, which leaves paramSupp null and
                  // sHangerMarkNo empty.
                  Support DRALAVIKSupport = hangerTrans.GetObject(GlobalObjects.SelectedSupportOid, OpenMode.ForRead) as Support;
                  if (null != DRALAVIKSupport)
                  {
                    BlockTableRecord btr = hangerTrans.GetObject(DRALAVIKSupport.SymbolId, OpenMode.ForRead) as BlockTableRecord;

                    if (null != btr)
                    {
                      paramSupp = btr.XData;
                    }
                  }

                  if (null != paramSupp)
                  {
                    // Skips to the first ASCII-string entry equal to "Hangermark" and takes the
                    // entry right after it, which must also be an ASCII string; for example, the
                    // strings "Hangermark" and "HM-12" give "HM-12". When the label is absent or
                    // is the last entry, First throws, the catch below shows the error, and
                    // sHangerMarkNo stays empty.
                    sHangerMarkNo = paramSupp.AsArray().SkipWhile(tv => tv.TypeCode != (int)DxfCode.ExtendedDataAsciiString || !tv.Value.ToString().Equals("Hangermark")).Skip(1).
                      Take(1).First(tv => tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString).Value.ToString();
                  }
                }
              }
            }
            catch (System.Exception ex)
            {
              GlobalFunctions.ShowExceptionMessage(ex);
            }
          }
          // Edit mode returns -5 when no hanger mark could be read, because an existing support
          // must keep its mark.
          if (config == "-1" && sHangerMarkNo.Equals(string.Empty))
          {
            ed.WriteMessage(Environment.NewLine + Resources.NoHangerMarkNFoundInXDataCommandAborted);
            return (-5);
          }
          // A new support gets a generated mark: the fixed prefix followed by a random number from
          // 0 to 99999.
          if (sHangerMarkNo.Equals(string.Empty))
          {
            sHangerMarkNo = "Licad4Plant3D_";
            System.Random r = new Random();
            sHangerMarkNo = sHangerMarkNo + Convert.ToString(r.Next(100000));
          }

          // Factor from drawing units to millimetres, used here to give the pipe diameter in
          // millimetres.
          double scaleFactor = UnitConverter.AcadUnits2MM(acCurDb);
          PipeCenter acPipeCenter = null;
          int PipeCenterReturn = -1;
          // Repeats pipe selection and the pipe-centre jig until the jig returns something other
          // than -1. A -1 discards the chosen pipe and starts another pass.
          while (true)
          {
            bool breakexec = false;
            // Prompts only when no pipe came from the pickfirst set, a support connection or the
            // previous pass.
            if (GlobalObjects.SelectedPipeOid.IsNull)
            {
              TypedValue[] selPipeType = new TypedValue[1];
              selPipeType.SetValue(new TypedValue((int)DxfCode.Start, "ACPPPIPE"), 0);
              SelectionFilter selPipeFilter = new SelectionFilter(selPipeType);

              PromptSelectionOptions pso = new PromptSelectionOptions();
              pso.SingleOnly = true;
              // FRee lets the user go on without a pipe. Keyword input makes the handler throw,
              // which breaks out of GetSelection and sets breakexec.
              pso.Keywords.Add("FRee");
              string kwds = pso.Keywords.GetDisplayString(true);
              pso.MessageForAdding = Resources.Please_select_a_straight_pipe_or + kwds;

              // The handler is attached only for this prompt and is removed in the finally block,
              // so it does not fire for later prompts.
              pso.KeywordInput += new SelectionTextInputEventHandler(MyKeywordInputEventHandler);

              //do wait for correct selection while selection is an option
              try
              {
                // A mis-pick re-prompts. OK, Cancel and keyword input end the loop.
                do
                {
                  selectionImpliedResultRes = ed.GetSelection(pso, selPipeFilter);

                  if ((selectionImpliedResultRes.Status != PromptStatus.OK) && (selectionImpliedResultRes.Status != PromptStatus.Cancel) && (selectionImpliedResultRes.Status != PromptStatus.Keyword))
                  {
                    ed.WriteMessage(Environment.NewLine + Resources.Selection_Error_Return_value + selectionImpliedResultRes.Status.ToString() + Environment.NewLine +
                    Resources.Selected_object_wasn_t_a_straight_pipe);
                  }
                }
                while ((selectionImpliedResultRes.Status != PromptStatus.OK) && (selectionImpliedResultRes.Status != PromptStatus.Cancel) && (selectionImpliedResultRes.Status != PromptStatus.Keyword));
              }
              catch (MyKeywordBreakException ex)
              {
                // Keyword path: no pipe is read, and the pipe analysis and markers are skipped, so
                // the pipe-centre jig runs with no pipe id.
                breakexec = true;
                GlobalFunctions.LogAndPrint(ex);
              }
              catch (System.Exception ex)
              {
                // Any other exception is only logged, and execution continues with whatever status
                // selectionImpliedResultRes held before.
                GlobalFunctions.LogAndPrint(ex);
              }
              finally
              {
                // Detaches the handler on every exit from the prompt. A new delegate for the same
                // static method compares equal, so the removal succeeds.
                pso.KeywordInput -= new SelectionTextInputEventHandler(MyKeywordInputEventHandler);
              }

              // Cancel at the pipe prompt returns -5.
              if (selectionImpliedResultRes.Status == PromptStatus.Cancel)
              {
                return (-5);
              }

              // After FRee the status still holds its earlier value, possibly OK from an earlier
              // selection, so breakexec is tested first to keep that old status from being read as
              // a pick.
              if (!breakexec && selectionImpliedResultRes.Status == PromptStatus.OK) //selection = true
              {
                acSSet = selectionImpliedResultRes.Value; //get the selectionset from the promt
                ObjectId[] selectedObjectIdsArr = acSSet.GetObjectIds();
                // SingleOnly limits the set to one pick, so the first id is the chosen pipe.
                GlobalObjects.SelectedPipeOid = selectedObjectIdsArr[0];
                PrintInfos4Oid(GlobalObjects.SelectedPipeOid);
              }
            }

            if (!breakexec)
            {
              // Defaults to the world X axis, which is kept when there is no pipe.
              SupportOrientation = Vector3d.XAxis;
              Pipe selectedPipeLoc = null;
              // With no pipe, PipeDiameter stays 0 and PipeKind stays the "H" set earlier.
              if (!GlobalObjects.SelectedPipeOid.IsNull)
              {
                selectedPipeLoc = acTrans.GetObject(GlobalObjects.SelectedPipeOid, OpenMode.ForRead) as Pipe;
                // OuterDiameter is in drawing units, and multiplying by scaleFactor gives
                // millimetres; for example, with a factor of 25.4 an outer diameter of 12 becomes
                // 304.8.
                PipeDiameter = selectedPipeLoc.OuterDiameter * scaleFactor;
                Vector3d pipeVect = (selectedPipeLoc.EndPoint - selectedPipeLoc.StartPoint).GetNormal();

                // The angle to world Z decides the kind. Within 4° of vertical in either direction
                // (0–4° or 176–180°) the pipe counts as "V"; every other slope ends up as "H". For
                // example, direction (0,0,1) gives 0° and so "V", while (1,0,0) gives 90° and a
                // 45° slope gives 45°, both "H".
                double angl2Z = pipeVect.GetAngleTo(Vector3d.ZAxis);
                angl2Z = Math.Abs(angl2Z);
                if ((angl2Z <= (4.0 * Math.PI / 180.0)) || (angl2Z >= (176.0 * Math.PI / 180.0))) //less than 4 degrees or more than 176 degrees
                {
                  PipeKind = "V";
                  SupportOrientation = Vector3d.XAxis;
                }
                else if ((angl2Z >= (86.0 * Math.PI / 180.0)) || (angl2Z <= (94.0 * Math.PI / 180.0)))
                {
                  PipeKind = "H";
                }
                else
                {
                  PipeKind = "H";
                }
                // Horizontal pipes orient the support along the pipe axis, while vertical ones
                // keep world X.
                if (PipeKind == "H")
                {
                  SupportOrientation = pipeVect;
                }
                else
                {
                  SupportOrientation = Vector3d.XAxis;
                }
              }

              // In edit mode the user may keep the existing placement (No, the default) or place
              // the support again (Yes).
              if (!GlobalObjects.SelectedSupportOid.IsNull)
              {
                //option = 'do nothing' or 'change orientation'
                PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(Resources.Change_installation_situation);
                pKeyOpts.Keywords.Add(Resources.Yes);
                pKeyOpts.Keywords.Add(Resources.No);
                pKeyOpts.Keywords.Default = Resources.No;

                PromptResult ikWantToChange = ed.GetKeywords(pKeyOpts);
                if (PromptStatus.OK != ikWantToChange.Status)
                {
                  // Escape or any other non-OK answer returns -98 before any out value is changed
                  // from its default.
                  return (-98);
                }
                else
                {
                  // Compared upper-cased so the keyword matches in any letter case. Yes skips this
                  // block and falls through to the markers and jigs to place the support again.
                  if (ikWantToChange.StringResult.ToUpper().Equals(Resources.No.ToUpper()))
                  {
                    //take original values
                    try
                    {
                      // Then determine the current position at moment of configNo == -1 of the point of clamping at selectedSupport
                      Support selectedSupportLoc = acTrans.GetObject(GlobalObjects.SelectedSupportOid, OpenMode.ForRead) as Support;
                      // The stored geometry is read from the symbol block record's XData, the same
                      // place as the hanger mark.
                      ResultBuffer paramAcSupport = null;
                      if (null != selectedSupportLoc)
                      {
                        BlockTableRecord btr = acTrans.GetObject(selectedSupportLoc.SymbolId, OpenMode.ForRead) as BlockTableRecord;
                        if (null != btr)
                        {
                          paramAcSupport = btr.XData;
                        }
                      }

                      if (null != paramAcSupport)
                      {
                        int iPipeCenter = -1;
                        int iConPt1 = -1;
                        int iConPt2 = -1;
                        int iConPt2Z = -1;
                        double convPt2Z = double.NaN;
                        int dxfcodeCount = -1;

                        // Walks the XData once, tracking each entry's index in dxfcodeCount. A
                        // label string fixes its index, and a point entry (code 1010) at the very
                        // next index is taken as that label's value. For example, "PipeCenter" at
                        // index 5 followed by a point at index 6 sets PipeCenterPt. Only the first
                        // occurrence of each label is used.
                        foreach (TypedValue xDataParam in paramAcSupport.AsArray())
                        {
                          dxfcodeCount++;
                          if (iPipeCenter == -1 && xDataParam.TypeCode == (int)DxfCode.ExtendedDataAsciiString && xDataParam.Value.ToString().Equals("PipeCenter"))
                          {
                            iPipeCenter = dxfcodeCount;
                          }
                          if ((iPipeCenter + 1) == dxfcodeCount && xDataParam.TypeCode == 1010)
                          {
                            PipeCenterPt = (Point3d)xDataParam.Value;
                          }
                          if (iConPt1 == -1 && xDataParam.TypeCode == (int)DxfCode.ExtendedDataAsciiString && xDataParam.Value.ToString().Equals("ConPt1"))
                          {
                            iConPt1 = dxfcodeCount;
                          }
                          if ((iConPt1 + 1) == dxfcodeCount && xDataParam.TypeCode == 1010)
                          {
                            ConPt = (Point3d)xDataParam.Value;
                          }
                          if (iConPt2 == -1 && xDataParam.TypeCode == (int)DxfCode.ExtendedDataAsciiString && xDataParam.Value.ToString().Equals("ConPt2"))
                          {
                            iConPt2 = dxfcodeCount;
                          }
                          if ((iConPt2 + 1) == dxfcodeCount && xDataParam.TypeCode == 1010)
                          {
                            ConPt2 = (Point3d)xDataParam.Value;
                          }

                          //determine Height
                          if (iConPt2 == -1 && xDataParam.TypeCode == (int)DxfCode.ExtendedDataAsciiString && xDataParam.Value.ToString().Equals("Height"))
                          {
                            iConPt2Z = dxfcodeCount;
                          }
                          if ((iConPt2Z + 1) == dxfcodeCount && xDataParam.TypeCode == 1040)
                          {
                            convPt2Z = (double)(xDataParam.Value);
                          }
                        }
                        // With no ConPt1 but a PipeCenter and a Height value, the connection point
                        // is placed Height units straight above the pipe center. The support data
                        // holds every point and Height in millimetres, so none is scaled.
                        if ((!double.IsNaN(convPt2Z)) && (iConPt1 == -1 && iPipeCenter != -1))
                        {
                          // ConPt built here is in millimetres, as the -1 branch returns before the
                          // conversion to millimetres further down.
                          ConPt = PipeCenterPt + new Vector3d(0.0, 0.0, convPt2Z);
                        }
                      }
                    }
                    catch (System.Exception e)
                    {
                      GlobalFunctions.LogAndPrint(e);
                    }

                    // ConfigNo 0 tells the caller that the original values were kept. Both normals
                    // point up and Width is 0.
                    ConfigNo = 0;
                    ConPtNormal = Vector3d.ZAxis;
                    ConPt2Normal = Vector3d.ZAxis;
                    Width = 0.0 * scaleFactor;
                    // Both points are read in millimetres, so this offset is in millimetres. If
                    // ConPt2 was never found it is Origin, and the offset is just ConPt.Z.
                    Trapeze2Zoffset = ConPt.Z - ConPt2.Z; //not included in the PSType_Top
                    // Returns without committing. acTrans was only read on this path, and
                    // disposing it ends it; the finally block still clears the markers.
                    return (0);
                  }

                }
              }

              // Draws temporary markers for the chosen pipe: a circle at each end with a radius of
              // 1.5 × the outer diameter in the plane normal to the pipe, and a line along its
              // axis, each in its own colour. For example, an outer diameter of 200 gives circles
              // of radius 300.
              if (null != selectedPipeLoc)
              {
                Database acCurDb2 = acApp.DocumentManager.MdiActiveDocument.Database;

                Vector3d straightPipeDirection = selectedPipeLoc.StartPoint - selectedPipeLoc.EndPoint;

                Circle circleStart = new Circle(selectedPipeLoc.StartPoint, straightPipeDirection, selectedPipeLoc.OuterDiameter * 1.5)
                {
                  ColorIndex = 23
                };
                Circle circleEnd = new Circle(selectedPipeLoc.EndPoint, straightPipeDirection, selectedPipeLoc.OuterDiameter * 1.5)
                {
                  ColorIndex = 25
                };
                Line lne = new Line(selectedPipeLoc.StartPoint, selectedPipeLoc.EndPoint)
                {
                  ColorIndex = 24
                };

                // Show visual marker using transients in mdlspce, as we use completly virtual jigs.
                TransientManager.CurrentTransientManager.AddTransient(circleStart, TransientDrawingMode.DirectTopmost, 128, intColl);
                // Every marker is also kept in m_mrkers so ClearMarkers can erase and dispose it.
                // Markers added on repeated passes stay on screen until GetInfo exits.
                m_mrkers.Add(circleStart);
                TransientManager.CurrentTransientManager.AddTransient(circleEnd, TransientDrawingMode.DirectTopmost, 128, intColl);
                m_mrkers.Add(circleEnd);
                TransientManager.CurrentTransientManager.AddTransient(lne, TransientDrawingMode.DirectTopmost, 128, intColl);
                m_mrkers.Add(lne);
              }
            }

            // The pipe-centre jig gets the current ConfigNo, which is still -1 when an edit chose
            // Yes, and may run with no pipe id after FRee. A result of 0 continues, and -1 retries
            // with another pipe.
            acPipeCenter = new PipeCenter(ConfigNo, acDoc, ed, acCurDb, acTrans, GlobalObjects.SelectedPipeOid);
            PipeCenterReturn = acPipeCenter.StartJig();
            if (-1 != PipeCenterReturn)
            {
              break;
            }
            else
            {
              GlobalObjects.SelectedPipeOid = GlobalObjects.NullObject;
            }
          }

          // Any result other than 0 aborts the transaction and returns -3.
          if (0 != PipeCenterReturn)
          {
            ed.WriteMessage(string.Format(Resources.X0CommandSupAborted2X0, Environment.NewLine));
            acTrans.Abort();
            return (-3);
          }
          else
          {
            // The jig supplies the pipe centre, the orientation, the final configuration and the
            // UCS-to-WCS matrix that the connection-point jigs need. The configuration chosen here
            // selects the branch below.
            PipeCenterPt = acPipeCenter.PipeCenterPoint;
            SupportOrientation = acPipeCenter.SupportOrientation;
            ConfigNo = acPipeCenter.ConfigNo;
            Matrix3d matUCStoWCS = acPipeCenter.RotationMatrix;
            acPipeCenter = null;

            double pipeDiam = PipeDiameter;
            // Without a pipe (FRee), PipeDiameter is still 0, so the jigs get 300 as a working
            // diameter. PipeDiameter itself stays 0 for the caller.
            if (Double.IsNaN(pipeDiam) || pipeDiam == 0.0) //If pipediameter not set, set it to some initial value for jigging
            {
              pipeDiam = 300.0;
            }

            // Config 1 jigs one top connection point. With a pipeDiam of 300, the last two
            // arguments are 350 and 10000.
            if (1 == ConfigNo)
            {
              // Get ConPoint here !
              ConPointTopCenter acConPoint = new ConPointTopCenter(ConfigNo,
                                                                    PipeKind,
                                                                    acDoc,
                                                                    ed,
                                                                    acCurDb,
                                                                    acTrans,
                                                                    PipeCenterPt,
                                                                    SupportOrientation,
                                                                    pipeDiam,
                                                                    matUCStoWCS,
                                                                    (pipeDiam / 2.0) + 200.0,
                                                                    1000.0 * 10.0);
              if (!acConPoint.StartJig())
              {
                ed.WriteMessage(string.Format(Resources.X0CommandSupAborted3X0, Environment.NewLine));
                acTrans.Abort();
                return (-4);
              }
              else
              {
                ConPt = acConPoint.TopCenterPoint;
                acConPoint = null;
              }
            }
            else if (2 == ConfigNo)
            {
              // Get ConPoint here !
              ConPointBottomCenter acConPoint = new ConPointBottomCenter(ConfigNo,
                                                                          PipeKind,
                                                                          acDoc,
                                                                          ed,
                                                                          acCurDb,
                                                                          acTrans,
                                                                          PipeCenterPt,
                                                                          SupportOrientation,
                                                                          pipeDiam,
                                                                          matUCStoWCS,
                                                                          (pipeDiam / 2.0) + 50.0,
                                                                          (pipeDiam / 2.0) + 1000.0);

              // Config 2 jigs a bottom connection point. With a pipeDiam of 300, the constructor
              // got 200 and 1150 as its last two arguments.
              if (!acConPoint.StartJig())
              {
                ed.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                acTrans.Abort();
                return (-4);
              }
              else
              {
                ConPt = acConPoint.BottomCenterPoint;
              }
            }
            else if (3 == ConfigNo)
            {
              // Get ConPoint here !
              ConPointBottomCenter acConPoint = new ConPointBottomCenter(ConfigNo,
                                                                          PipeKind,
                                                                          acDoc,
                                                                          ed,
                                                                          acCurDb,
                                                                          acTrans,
                                                                          PipeCenterPt,
                                                                          SupportOrientation,
                                                                          pipeDiam,
                                                                          matUCStoWCS,
                                                                          (pipeDiam / 2.0) + 50.0 + 200.0,
                                                                          (pipeDiam / 2.0) + 2000.0);
              // Config 3 uses the same bottom jig, with 200 more on the first value and a base of
              // 2000 on the second. With a pipeDiam of 300, that gives 400 and 2150.
              if (!acConPoint.StartJig())
              {
                ed.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                acTrans.Abort();
                return (-4);
              }
              else
              {
                ConPt = acConPoint.BottomCenterPoint;
              }
            }
            else if (4 == ConfigNo)
            {
              // Get ConPoint here !
              ConPoint1_Conf4 acConPoint = new ConPoint1_Conf4(ConfigNo,
                                                                PipeKind,
                                                                acDoc,
                                                                ed,
                                                                acCurDb,
                                                                acTrans,
                                                                PipeCenterPt,
                                                                SupportOrientation,
                                                                pipeDiam,
                                                                matUCStoWCS,
                                                                1.1 * pipeDiam / 2.0,
                                                                1400.0,
                                                                pipeDiam / 2.0,
                                                                1000.0 * 10.0);
              // Config 4 runs two jigs in order. The first gives ConPt and Width (with a pipeDiam
              // of 300, its trailing arguments are 165, 1400, 150 and 10000). Its Width,
              // multiplied by the drawing-to-millimetre factor, and its SupportEdim then feed the
              // second jig, which gives ConPt2.
              if (!acConPoint.StartJig())
              {
                ed.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                acTrans.Abort();
                return (-4);
              }
              else
              {
                ConPt = acConPoint.ConPoint1;
                Width = acConPoint.Width;
                var supEdim = acConPoint.SupportEdim;

                ConPoint2_Conf4 acConPoint2 = new ConPoint2_Conf4(ConfigNo,
                                                                  PipeKind,
                                                                  acDoc,
                                                                  ed,
                                                                  acCurDb,
                                                                  acTrans,
                                                                  PipeCenterPt,
                                                                  ConPt,
                                                                  SupportOrientation,
                                                                  PipeDiameter,
                                                                  matUCStoWCS,
                                                                  Width * UnitConverter.AcadUnits2MM(acCurDb),
                                                                  pipeDiam / 2.0,
                                                                  1000.0 * 10.0,
                                                                  supEdim);
                if (!acConPoint2.StartJig())
                {
                  ed.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                  acTrans.Abort();
                  return (-4);
                }
                else
                {
                  ConPt2 = acConPoint2.ConPoint2;
                  // Only the magnitude of Width is returned.
                  Width = Math.Abs(Width);
                }
              }
            }
            else if (5 == ConfigNo) //trapeze
            {
              // First calculate width and Trapeze2Zoffset, then give parameters to next jig
              TrapezeEdgePoint_Conf5 acConPoint = new TrapezeEdgePoint_Conf5(ConfigNo,
                                                                              PipeKind,
                                                                              acDoc,
                                                                              ed,
                                                                              acCurDb,
                                                                              acTrans,
                                                                              PipeCenterPt,
                                                                              SupportOrientation,
                                                                              pipeDiam,
                                                                              matUCStoWCS,
                                                                              1.1 * pipeDiam / 2.0,
                                                                              1400.0,
                                                                              pipeDiam / 2.0 + 100.0,
                                                                              9000.0);
              // Config 5 also runs two jigs. The edge-point jig gives ConPt2 and Width (with a
              // pipeDiam of 300, its trailing arguments are 165, 1400, 250 and 9000). The
              // top-point jig then receives the height offset both as-is and multiplied by the
              // drawing-to-millimetre factor.
              if (!acConPoint.StartJig())
              {
                ed.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                acTrans.Abort();
                return (-4);
              }
              else
              {
                ConPt2 = acConPoint.TrapezeEdgePoint;
                Width = acConPoint.Width;
                // Height of the edge point relative to the pipe centre, in drawing units; for
                // example, an edge at Z 800 and a centre at Z 1000 give -200. It is used only as
                // jig input and is recomputed differently after scaling.
                Trapeze2Zoffset = ConPt2.Z - PipeCenterPt.Z; //not included in the PSType_Top
                ConPointTopCenter_Conf5 acConPoint2 = new ConPointTopCenter_Conf5(ConfigNo,
                                                                                  PipeKind,
                                                                                  acDoc,
                                                                                  ed,
                                                                                  acCurDb,
                                                                                  acTrans,
                                                                                  PipeCenterPt,
                                                                                  SupportOrientation,
                                                                                  pipeDiam,
                                                                                  matUCStoWCS,
                                                                                  Trapeze2Zoffset,
                                                                                  Width,
                                                                                  Trapeze2Zoffset * UnitConverter.AcadUnits2MM(acCurDb),
                                                                                  1000.0 * 10.0);
                if (!acConPoint2.StartJig())
                {
                  ed.WriteMessage(Environment.NewLine + Resources.CommandSupAborted3 + Environment.NewLine);
                  acTrans.Abort();
                  return (-4);
                }
                else
                {
                  ConPt = acConPoint2.TopCenterPoint;
                }
              }
            }

            // Converts every returned point and the width from drawing units to millimetres by
            // scaling about the origin; for example, with a factor of 25.4 a Z of 10 becomes 254.
            // Configs 1–3 leave ConPt2 at the origin, and scaling keeps it there.
            double scaleFactor2 = UnitConverter.AcadUnits2MM(acCurDb);
            PipeCenterPt = PipeCenterPt * scaleFactor2;
            ConPt = ConPt * scaleFactor2;
            ConPt2 = ConPt2 * scaleFactor2;
            Width = Width * scaleFactor2;
            // The final offset is the vertical distance from ConPt2 up to ConPt, in millimetres.
            // For configs 1–3 it is simply ConPt.Z, because ConPt2 is the origin.
            Trapeze2Zoffset = ConPt.Z - ConPt2.Z;

            //log to console
            GlobalFunctions.LogAndPrint(string.Format("Selected type of support  : {0}", config));
            GlobalFunctions.LogAndPrint(string.Format("Pipe Center Point         : ({0}; {1}; {2})", Math.Round(PipeCenterPt.X, 3), Math.Round(PipeCenterPt.Y, 3), Math.Round(PipeCenterPt.Z, 3)));
            GlobalFunctions.LogAndPrint(string.Format("Building Connection Point : ({0}; {1}; {2})", Math.Round(ConPt.X, 3), Math.Round(ConPt.Y, 3), Math.Round(ConPt.Z, 3)));
            GlobalFunctions.LogAndPrint(string.Format("2. Point                  : ({0}; {1}; {2})", Math.Round(ConPt2.X, 3), Math.Round(ConPt2.Y, 3), Math.Round(ConPt2.Z, 3)));
            GlobalFunctions.LogAndPrint(string.Format("Pipe kind                 : {0}", PipeKind));
            GlobalFunctions.LogAndPrint(string.Format("Pipe diameter             : {0}", Math.Round(PipeDiameter, 3)));
            GlobalFunctions.LogAndPrint(string.Format("Width                     : {0}", Math.Round(Width, 3)));
            GlobalFunctions.LogAndPrint(string.Format("2. Trapeze Z offset       : {0}", Math.Round(Trapeze2Zoffset, 3)));

            // Commit happens only here, after every jig has succeeded. Each earlier return either
            // leaves acTrans uncommitted or aborts it explicitly.
            acTrans.Commit();
          }
        }
        return (0); //All went well, return OK
      }
      catch (System.Exception ex)
      {
        // Any unhandled exception is written in full to the command line and becomes -100. The
        // transaction is disposed uncommitted on the way out.
        acApp.DocumentManager.MdiActiveDocument.Editor
                  .WriteMessage(Environment.NewLine + ex.ToString() + Environment.NewLine);
        return (-100);
      }
      finally
      {
        // Runs on every exit, including the early returns, so no transient marker outlives the
        // command.
        ClearMarkers();
      }

      #endregion
    }

    /// <summary>
    /// Points the active viewport at a named UCS, created the first time and updated afterwards.
    /// Its origin is the pipe's start point and its X axis runs along the pipe. The method works in
    /// its own transaction and commits it.
    /// </summary>
    public static void SetPipeSupportUCS(Pipe pipe)
    {
      Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Database db = doc.Database;
      using (Transaction trans = db.TransactionManager.StartTransaction())
      {
        // If no DralavikPipeSupportHelpUCS create one, else change it
        UcsTable ucsTable = (UcsTable)trans.GetObject(db.UcsTableId, OpenMode.ForRead);
        UcsTableRecord ucsTableRecord;
        // The record is created on first use. Later calls reopen the same named record for write
        // and move it.
        if (!ucsTable.Has("DralavikPipeSupportHelpUCS"))
        {
          ucsTableRecord = new UcsTableRecord() { Name = "DralavikPipeSupportHelpUCS" };
          ucsTable.UpgradeOpen();
          ucsTable.Add(ucsTableRecord);
          trans.AddNewlyCreatedDBObject(ucsTableRecord, true);
        }
        else
        {
          ucsTableRecord = (UcsTableRecord)trans.GetObject(ucsTable["DralavikPipeSupportHelpUCS"], OpenMode.ForWrite);
        }
        ucsTableRecord.Origin = pipe.StartPoint;
        ucsTableRecord.XAxis = (pipe.EndPoint - pipe.StartPoint).GetNormal();
        // For a vertical pipe, world Z cannot serve as the Y axis, so Y becomes X × world X; for
        // example, X = (0,0,1) gives Y = (0,1,0), and X = (0,0,-1) gives (0,-1,0). Any other pipe
        // keeps world Z as Y.
        if (ucsTableRecord.XAxis.IsParallelTo(Vector3d.ZAxis))
        {
          ucsTableRecord.YAxis = ucsTableRecord.XAxis.CrossProduct(Vector3d.XAxis);
        }
        else
        {
          ucsTableRecord.YAxis = Vector3d.ZAxis;
        }

        // The viewport record is opened for write so its UCS and icon settings can change.
        // UpdateTiledViewportsFromDatabase then applies those database changes to the screen.
        ViewportTableRecord vptr = (ViewportTableRecord)trans.GetObject(doc.Editor.ActiveViewportId, OpenMode.ForWrite);
        vptr.IconAtOrigin = true;
        vptr.IconEnabled = true;
        vptr.SetUcs(ucsTableRecord.ObjectId);
        doc.Editor.UpdateTiledViewportsFromDatabase();

        UcsTableRecord existingUCSTableRecord = (UcsTableRecord)trans.GetObject(vptr.UcsName, OpenMode.ForRead);
        trans.Commit();
      }
    }

    /// <summary>
    /// Reports the object type only. DRALAVIK_Support is tested before Support because it derives
    /// from it.
    /// </summary>
    private static void PrintInfos4Oid(ObjectId oid)
    {
      Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

      if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DRALAVIK_Support))))
      {
        ed.WriteMessage(Environment.NewLine + Resources.Object_is_a_DRALAVIK_support);
      }
      else if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Support))))
      {
        ed.WriteMessage(Environment.NewLine + Resources.Object_is_only_a_Plant3D_support);
      }
      else if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Pipe))))
      {
        ed.WriteMessage(Environment.NewLine + Resources.Object_is_a_pipe);
      }
      else
      {
        ed.WriteMessage(Environment.NewLine + Resources.Object_is_NOT_a_pipe_or_a_support);
      }
    }

    /// <summary>
    /// Walks the collection backwards, erasing each transient with the same viewport list it was
    /// added with and then disposing the entity. Finally it empties the collection, so the next
    /// GetInfo call starts with no markers.
    /// </summary>
    private static void ClearMarkers()
    {
      for (int i = (m_mrkers.Count - 1); i >= 0; i--)
      {
        TransientManager.CurrentTransientManager.EraseTransient(m_mrkers[i], intColl);
        m_mrkers[i].Dispose();
      }
      m_mrkers.Clear();
    }

    /// <summary>
    /// Follows the same UCS pattern as SetPipeSupportUCS, but the UCS is named New_UCS and placed
    /// at the pipe centre, with X set to PipeDirection and Y set to world Z. It works in the
    /// caller's transaction and does not commit, so the caller must commit for the change to
    /// persist. Failures are only logged.
    /// </summary>
    public static void NewUCS(Point3d PipeCenterPt, Vector3d PipeDirection, Document acDoc, Database acCurDb, Transaction acTrans, Editor ed)
    {
      try
      {
        UcsTable ucsTable = acTrans.GetObject(acCurDb.UcsTableId, OpenMode.ForRead) as UcsTable;

        UcsTableRecord ucsTableRecord;

        // The record is created on first use. Afterwards the existing one is reopened for write
        // and moved.
        if (!ucsTable.Has("New_UCS"))
        {
          ucsTableRecord = new UcsTableRecord() { Name = "New_UCS" };
          ucsTable.UpgradeOpen();
          ucsTable.Add(ucsTableRecord);
          acTrans.AddNewlyCreatedDBObject(ucsTableRecord, true);
        }
        else
        {
          ucsTableRecord = acTrans.GetObject(ucsTable["New_UCS"], OpenMode.ForWrite) as UcsTableRecord;
        }
        ucsTableRecord.Origin = PipeCenterPt;

        ucsTableRecord.XAxis = PipeDirection;
        ucsTableRecord.YAxis = Vector3d.ZAxis;

        ObjectId vpID = acDoc.Editor.ActiveViewportId;
        ViewportTableRecord vptr = acTrans.GetObject(vpID, OpenMode.ForWrite) as ViewportTableRecord;

        vptr.IconAtOrigin = true;
        vptr.IconEnabled = true;
        vptr.SetUcs(ucsTableRecord.ObjectId);
        ed.UpdateTiledViewportsFromDatabase();
      }
      catch (System.Exception e)
      {
        GlobalFunctions.LogAndPrint(e);
      }
    }
  }
}

/*
 * Adapts the support workflow to Plant 3D pipes and supports and keeps the current picks in
 * GlobalObjects.SelectedSupportOid and GlobalObjects.SelectedPipeOid. CheckPreselection fills
 * those two ids from the pick-first set, or prompts for a support, and SelectPipe then reuses or
 * asks for a pipe. SelectPipe copies the pipe's diameter, kind and orientation into Info and
 * offers to keep a support's stored position instead. If the position is to be updated, it marks
 * the pipe with transient graphics that Cleanup erases. GetPipeOid separately searches the whole
 * drawing for a pipe matching a given center, axis and diameter in millimetres.
 */
using Autodesk.AutoCAD.ApplicationServices; // Include Object ARX-class declarations
using Autodesk.AutoCAD.DatabaseServices; // Include Database and Transaction ARX-class declarations
using Autodesk.AutoCAD.EditorInput; // Include Editor ARX-class declarations
using Autodesk.AutoCAD.Geometry; // Include 3D-transform and 3D-vector ARX-class declarations
using Autodesk.AutoCAD.GraphicsInterface; // Include TransientManager ARX-class
using Autodesk.AutoCAD.Runtime; // Include RXObject and ObjectID classes
using Autodesk.ProcessPower.DataObjects; // Include in references also PnPDataObjects.dll from Acad base programme dir
using Autodesk.ProcessPower.PnP3dObjects;
using Dravarix.Habitus.Geometry;
using DRALAVIK.AutoCAD.Plugin.Jig;
using DRALAVIK.AutoCAD.Plugin.SupportClasses;
using System;



namespace DRALAVIK.AutoCAD.Plugin
{
	using Support = Autodesk.ProcessPower.PnP3dObjects.Support;

	internal class SupportDefPlant3D : SupportDef
	{
		/// <summary>
		/// Transient entities created by HighlightPipe; each stays drawn until ClearMarkers erases
		/// and disposes it.
		/// </summary>
		private readonly DBObjectCollection markers = [];
		/// <summary>
		/// Viewport collection handed to every AddTransient and EraseTransient call; erasing uses
		/// the same collection that was used when adding.
		/// </summary>
		private readonly IntegerCollection intColl = [];

		protected override string HangerMarkNoPrefix { get; set; } = "Licad4Plant3D_";

		internal SupportDefPlant3D() : base()
		{
		}

		/// <summary>
		/// Removes the pipe highlight; without this the transient circles and line would stay on
		/// screen after the command.
		/// </summary>
		protected override void Cleanup()
		{
			ClearMarkers();
		}

		/// <summary>
		/// Only the orientation goes through the jig matrix; the position is just shifted by -v,
		/// e.g. source (100,0,0) with v (10,0,0) gives (90,0,0).
		/// </summary>
		public override Anchor CalculateNewAnchor(Anchor source, Vector3d v, DralavikSupportJig jig)
		{
			var pt = Transform.ToPoint3D(Transform.ToPoint3d(source.Position) - v);
			var direction = Transform.TransformBy(source.Orientation, jig.TransformationMatrix);
			return new Anchor(pt, direction);
		}

		/// <summary>
		/// Returns the first pipe in the drawing whose diameter, position, extent and direction all
		/// fall within the Settings3D tolerances; center and diameter are compared in millimetres,
		/// so callers pass millimetre values.
		/// </summary>
		public override ObjectId GetPipeOid(DatabaseAccess dba, Point3d center, Vector3d axis, double diameter)
		{
			// A center at the origin is treated as "no center" and yields ObjectId.Null without
			// searching.
			if (center != Point3d.Origin)
				{
                // Build a filter list so that only pipes are selected
                TypedValue[] filList = [new TypedValue((int)DxfCode.Start, "ACPPPIPE")];
				SelectionFilter filter = new(filList);
				PromptSelectionResult selection = Application.DocumentManager.MdiActiveDocument.Editor.SelectAll(filter);
				if (selection.Status == PromptStatus.OK)
				{
					// Factor from drawing units to millimetres; pipe diameter and end points are
					// scaled by it before any comparison.
					double iFactor = UnitConverter.AcadUnits2MM(dba.Database);
					ObjectId[] avoids = selection.Value.GetObjectIds();
					foreach (ObjectId oid in avoids)
					{
                        Pipe pipe = dba.GetObject(oid, OpenMode.ForRead) as Pipe;
						// schon mal ein Test weniger
						double diffd = pipe.OuterDiameter * iFactor - diameter;
                        double tol = Settings.Instance.Settings3D.TolerancePipeDiameter;
						// A pipe is skipped when the diameter difference reaches the tolerance,
						// e.g. tol 1 keeps 114.3 against 114.0 (difference 0.3). With a tolerance
						// of 0 or less every pipe is skipped.
						if (tol <= Math.Abs(diffd)) continue;
						// Scaling the points multiplies their coordinates, so the pipe line is
						// expressed in the same millimetre space as center.
						Point3d ptStart = pipe.StartPoint * iFactor;
                        Point3d ptEnde = pipe.EndPoint * iFactor;
                        Vector3d vPipe = ptEnde - ptStart;
						// Projezierung Ziel-Pipe => Start-Pipe
                        Plane plane = new(center, vPipe);
                        // Projecting the start point along the pipe direction onto the plane
                        // through center perpendicular to the pipe gives where the pipe's line
                        // crosses that plane; its distance to center is the radial offset.
                        Point3d ptPipe2 = ptStart.Project(plane, vPipe);
						double diffP = ptPipe2.DistanceTo(center);

						tol = Settings.Instance.Settings3D.TolerancePipePosition;
						// The crossing point must lie closer to center than the position
						// tolerance.
						if (tol <= diffP) continue;
						// Jetzt die Winkelprüfung. Allgemein darf kein Winkel > 90 Grad sein
                        double angleP = vPipe.GetAngleTo(ptPipe2 - ptStart);
                        double angleP2 = vPipe.Negate().GetAngleTo(ptPipe2 - ptEnde);
                        // The crossing point lies on the pipe line, so these angles are 0 when it
                        // sits ahead of the start and behind the end, and π otherwise; this keeps
                        // only pipes whose segment actually reaches the center's plane.
                        if (0.5 * Math.PI <= angleP || 0.5 * Math.PI <= angleP2) continue;
						// Vertikal zweitrangig?
                        double angle = axis.GetAngleTo(vPipe);
						tol = Settings.Instance.Settings3D.TolerancePipeAngle;
						// Tolerance is in degrees, e.g. 5 becomes about 0.0873 rad; a value of 0
						// or less disables the direction check. GetAngleTo does not care about
						// sign, so an axis opposite to the pipe gives π and fails any tolerance
						// below 180.
						if (0 < tol && tol * Math.PI / 180 < angle) continue;
						// The first match in SelectAll order wins; later pipes are not examined.
						return oid;
                    }
				}
			}
			return ObjectId.Null;
		}

		/// <summary>
		/// Resets both global ids, then derives them from the pick-first set; when configNo is -1
		/// and no support was found, it prompts for one support. Returns false only on a cancelled
		/// or wrong prompt selection or an exception.
		/// </summary>
		protected override bool CheckPreselection(int configNo)
		{
            GlobalObjects.SelectedSupportOid = ObjectId.Null;
            GlobalObjects.SelectedPipeOid = ObjectId.Null;
            AcSSPrompt = Editor.SelectImplied();
			if (PromptStatus.OK == AcSSPrompt.Status)
			{
				SelectionSet SS = AcSSPrompt.Value;
				Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.Number_of_objects_in_Pickfirst_selection + SS.Count.ToString());

				ObjectId[] aIDs = SS.GetObjectIds();
				// With several objects preselected only their types are printed, and both global
				// ids stay null.
				if (1 < aIDs.Length)
				{
					Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.More_than_1_object_pre_selected_but_only_one_expected);
					foreach (ObjectId oid in aIDs)
						PrintInfos4Oid(oid);
				}
				else
				{
					Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.Excactly_only_1_object_selected);
                    // The single object is first stored as the pipe and is then moved to the
                    // support slot if it is a support.
                    GlobalObjects.SelectedPipeOid = aIDs[0];
                    PrintInfos4Oid(GlobalObjects.SelectedPipeOid);
					// besser und schneller soweit möglich, mit dynamic-casts die 0 od nicht 0 testen aber für das hier nicht wichtig
					try
					{
						// The support test comes before the pipe test, so a support never remains
						// in SelectedPipeOid.
						if (GlobalObjects.SelectedPipeOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Support))))
						{
                            GlobalObjects.SelectedSupportOid = GlobalObjects.SelectedPipeOid;
                            GlobalObjects.SelectedPipeOid = ObjectId.Null;
                            if (GlobalObjects.SelectedSupportOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DRALAVIK_Support))))
							{
								// now search for all connections of this support
								ConnectionManager connectMgr = new();
								// Each connection has two ends; the loop takes the end that is not
								// this support and stops at the first one that is a Pipe, so with
								// no connected pipe SelectedPipeOid stays null.
								ConnectionCollection ccol = connectMgr.GetConnections(GlobalObjects.SelectedSupportOid);
								foreach (Connection con in ccol)
								{
									if (con.ObjectId1.Equals(GlobalObjects.SelectedSupportOid))
									{
										// look at only the para which is not this support
										if (con.ObjectId2.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Pipe))))
										{
                                            GlobalObjects.SelectedPipeOid = con.ObjectId2;
											break;
										}
									}
									else
									{
										if (con.ObjectId1.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Pipe))))
										{
                                            GlobalObjects.SelectedPipeOid = con.ObjectId1;
											break;
										}
									}
								}
							}
						}
						else
						{
							// ignore other connection related object types
							if (!GlobalObjects.SelectedPipeOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Pipe))))
                                GlobalObjects.SelectedPipeOid = ObjectId.Null;
						}
					}
					catch (System.Exception)
					{
                        // Only the pipe id is cleared here; a support id set before the failure is
                        // kept.
                        GlobalObjects.SelectedPipeOid = ObjectId.Null;
					}
				}
			}
			try
			{
                // The prompt only runs when the pick-first set did not supply a support; any pipe
                // found earlier is discarded.
                if (configNo == -1 && GlobalObjects.SelectedSupportOid.IsNull)
				{
                    GlobalObjects.SelectedPipeOid = ObjectId.Null;
                    // create TypedValeu of ObjectId to look for
                    TypedValue[] filList = [new TypedValue((int)DxfCode.Start, "ACPPSUPPORT")];
                    SelectionFilter filter = new(filList);
					PromptSelectionOptions options = new()
					{
						SingleOnly = true,
						MessageForAdding = Plugin.Properties.Resources.SelectALISEGAPipeSupport
					};
					// Repeats the prompt on any status other than OK or Cancel, printing the
					// status each time.
					do
					{
						AcSSPrompt = Editor.GetSelection(options, filter);
						if (PromptStatus.OK != AcSSPrompt.Status
							&& PromptStatus.Cancel != AcSSPrompt.Status)
							Editor.WriteMessage(
								Environment.NewLine +
								Plugin.Properties.Resources.Selection_Error_Return_value +
								AcSSPrompt.Status.ToString() +
								Environment.NewLine +
								Plugin.Properties.Resources.Selected_object_wasn_t_a_straight_pipe);
					} while (PromptStatus.OK != AcSSPrompt.Status && PromptStatus.Cancel != AcSSPrompt.Status);

					// Cancel ends the command here because the loop only leaves on OK or Cancel.
					if (PromptStatus.OK != AcSSPrompt.Status)
					{
						Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.SelectionWrongCommandCanceled);
						return false;
					}
					SelectionSet ss = AcSSPrompt.Value;
					ObjectId[] loids = ss.GetObjectIds();
					// SingleOnly should limit the set, but more than one id is still checked and
					// rejected.
					if (1 < loids.Length)
					{
						Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.OnlyOneObjectAllowedToSelectCommandCancele);
						return false;
					}
					if (ss.Count == 1)
					{
						Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.OnlyOneObjectSelectedOk);
                        GlobalObjects.SelectedSupportOid = loids[0];
						Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.CheckingNowSelectionObjectType);
                        // The object must be a Support and additionally a DRALAVIK_Support; any
                        // other support aborts.
                        if (GlobalObjects.SelectedSupportOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Support))))
						{
                            if (GlobalObjects.SelectedSupportOid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DRALAVIK_Support))))
							{
								Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.DRALAVIKSupportSelectedOk);
								// ok, lets go on 
							}
							else
							{
								Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.SelectedObjectIsNotDRALAVIKSupportCommandAbo);
								return false;
							}
						}
						else
						{
							Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.SelectedObjectIsNotSupportCommandAborted);
							return false;
						}
					}
					else if (ss.Count == 0)
					{
						// nothing selected? - broken?!
						Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.NothingSelectedCommandCanceled);
						return false;
					}
					else if (ss.Count > 1)
					{
						Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.MoreThanOneObjectSelectedCommandCanceled);
						return false;
					}
				}
			}
			catch (System.Exception exc)
			{
				// Any exception shows an alert, clears both ids and reports failure.
				Application.ShowAlertDialog(String.Format(Plugin.Properties.Resources.PickFirstSelectionFuncsErrorX0X1, Environment.NewLine, exc.Message));
                GlobalObjects.SelectedSupportOid = ObjectId.Null;
                GlobalObjects.SelectedPipeOid = ObjectId.Null;
				return false;
			}
			// Also reached when nothing was preselected and configNo is not -1, leaving both ids
			// null.
			return true;
		}

		/// <summary>
		/// Reads the extension data from the block table record the selected support uses as its
		/// symbol; returns null when the id is not a Support or the record cannot be opened.
		/// </summary>
		protected override ResultBuffer GetExtensionDataFromSupport(DatabaseAccess dba)
		{
            ResultBuffer rb = null;
			using Support s = dba.GetObject(GlobalObjects.SelectedSupportOid, OpenMode.ForRead) as Support;
			if (null != s)
			{
				using BlockTableRecord btr = dba.GetObject(s.SymbolId, OpenMode.ForRead) as BlockTableRecord;
				if (null != btr)
                    rb = XData.GetExtensionData(dba, btr);
			}
			return rb;
		}

		/// <summary>
		/// Returns true at once when a pipe id is already set, e.g. from CheckPreselection;
		/// otherwise prompts for one pipe, offering the keyword FRee.
		/// </summary>
		public override bool SelectPipeOid(string prompt, bool ignoreKeys)
		{
			bool bRet = false;
            if (!GlobalObjects.SelectedPipeOid.IsNull)
				bRet = true;
			else
			{
                // create TypedValeu of ObjectId to look for
                TypedValue[] filList = new TypedValue[1];
                // Restricts the selection to objects whose DXF type is ACPPPIPE.
                filList.SetValue(new TypedValue((int)DxfCode.Start, "ACPPPIPE"), 0);
                SelectionFilter filter = new(filList);
				PromptSelectionOptions pso = new()
				{
					SingleOnly = true,
					MessageForAdding = ((String.IsNullOrEmpty(prompt)) ? "" : prompt + ": ") + Plugin.Properties.Resources.Please_select_a_straight_pipe_or
				};
				pso.Keywords.Add("FRee");
				// The keyword's display text is appended so it is shown in the prompt.
				String kw = pso.Keywords.GetDisplayString(true);
				pso.MessageForAdding += kw;
				// Typing a keyword throws from the handler, which leaves GetSelection immediately;
				// the exception is caught below instead of looping.
				pso.KeywordInput += 
					new SelectionTextInputEventHandler(
						(sender, e) => { throw (new KeywordBreakException()); });

				bool keyCanceled = false;
				try
				{
					do
					{
						AcSSPrompt = Editor.GetSelection(pso, filter);
						if (PromptStatus.OK != AcSSPrompt.Status
							&& PromptStatus.Cancel != AcSSPrompt.Status
							&& PromptStatus.Keyword != AcSSPrompt.Status)
							Editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.Selection_Error_Return_value
								+ AcSSPrompt.Status.ToString()
								+ Environment.NewLine
								+ Plugin.Properties.Resources.Selected_object_wasn_t_a_straight_pipe);
					} while (PromptStatus.OK != AcSSPrompt.Status
						&& PromptStatus.Cancel != AcSSPrompt.Status
						&& PromptStatus.Keyword != AcSSPrompt.Status);
				}
				catch (KeywordBreakException kbe)
				{
					// With ignoreKeys true a keyword does not count as cancel, so the method can
					// return true without setting a pipe id.
					if (!ignoreKeys) keyCanceled = true;
					GlobalFunctions.LogAndPrint(kbe);
				}
				catch (System.Exception e)
				{
					GlobalFunctions.LogAndPrint(e);
				}
				// The result is false for Cancel or a caught keyword; in every other case it is
				// true, and a pipe id is stored only when the status is OK.
				if (PromptStatus.Cancel == AcSSPrompt.Status)
					bRet = false;
				else if (keyCanceled) bRet = false; // Alternative source selected
				else
				{
					if (PromptStatus.OK == AcSSPrompt.Status)
					{
						SelectionSet ss = AcSSPrompt.Value;
						ObjectId[] loids = ss.GetObjectIds();
                        // SingleOnly makes the first id the picked pipe.
                        GlobalObjects.SelectedPipeOid = loids[0];
                        PrintInfos4Oid(GlobalObjects.SelectedPipeOid);
					}
					bRet = true;
				}
			}
			return bRet;
		}

		/// <summary>
		/// Order matters: select the pipe, reset the orientation, copy the pipe data into Info,
		/// then ask about an existing support. The highlight is drawn only when the support's
		/// position is to be updated.
		/// </summary>
		protected override ModifyResult SelectPipe(DatabaseAccess dba)
		{
			if (!SelectPipeOid(String.Empty, false)) return ModifyResult.Abort;
			Info.SupportOrientation = Vector3d.XAxis;
            CollectDataFromSelectedPipe(dba, GlobalObjects.SelectedPipeOid);
            ModifyResult ret = AskIfInstallationSituatiionShouldBeUpdated(dba, GlobalObjects.SelectedSupportOid);
			if (ret != ModifyResult.UpdatePosition)
				return ret;

			// hilite current pipe
			HighlightPipe(dba, GlobalObjects.SelectedPipeOid);
			return ModifyResult.UpdatePosition;
		}

		/// <summary>
		/// Collect following data:
		///	- Diameter of the pipe
		///	- Kind of Pipe in a vertical / horizintal variant
		///	- Support orientation
		///
		/// </summary>
		/// <param name="dba"></param>
		/// <param name="pipeOid"></param>
		private void CollectDataFromSelectedPipe(DatabaseAccess dba, ObjectId pipeOid)
		{
			// Both null and erased ids are reported as ArgumentNullException.
			if (pipeOid.IsNull) throw new ArgumentNullException(nameof(pipeOid), "the selected pipe is null");
			if (pipeOid.IsErased) throw new ArgumentNullException(nameof(pipeOid), "the selected pipe is erased");
			if (dba.GetObject(pipeOid, OpenMode.ForRead) is Pipe pipe)
			{
				// The diameter is stored in millimetres; the direction needs no scaling since it
				// is normalised.
				double iFactor = UnitConverter.AcadUnits2MM(dba.Database);
				// Get diameter of pipe and orientation
				Info.PipeDiameter = pipe.OuterDiameter * iFactor;
				Vector3d vPipe = (pipe.EndPoint - pipe.StartPoint).GetNormal();
				// is the pipe vertical or horizontal oriented?
				double angleZ = vPipe.GetAngleTo(Vector3d.ZAxis);
				// The angle to Z lies between 0 and π, so both upward and downward pipes count as
				// vertical.
				angleZ = Math.Abs(angleZ);
				// HORIZ<->VERT Trap / Kit / Rollenlager
				if (angleZ <= 4 * Math.PI / 180 || 176 * Math.PI / 180 <= angleZ)
				{
                    // vertical, but it could also be 4deg or 176 deg
                    Info.PipeKind = "V";
					// Within 4 degrees of Z either way the pipe is "V" with the support along X;
					// e.g. from (0,0,0) to (0,0,1000) gives 0 rad.
					Info.SupportOrientation = Vector3d.XAxis;
				}
				else
				if (86 * Math.PI / 180 <= angleZ && angleZ <= 94 * Math.PI / 180)
					Info.PipeKind = "H";
				else
					Info.PipeKind = "H";
				// Every other angle gives "H" with the support along the pipe direction, e.g. a 45
				// degree pipe is oriented along its own unit vector.
				if (Info.PipeKind == "H") // Horizontal lay down
					Info.SupportOrientation = vPipe;
				else  // Vertical lay down
					Info.SupportOrientation = Vector3d.XAxis;
			}
		}

		private ModifyResult AskIfInstallationSituatiionShouldBeUpdated(DatabaseAccess dba, ObjectId supportOid)
		{
			// Without a valid support there is nothing to ask, so the position is recomputed.
			if (supportOid.IsNull) return ModifyResult.UpdatePosition;
			if (supportOid.IsErased) return ModifyResult.UpdatePosition;
			if (dba.GetObject(supportOid, OpenMode.ForRead) is Support support)
			{
				// yes, we have already an support
				PromptKeywordOptions pko = new(Plugin.Properties.Resources.Change_installation_situation);
				pko.Keywords.Add(Plugin.Properties.Resources.Yes);
				pko.Keywords.Add(Plugin.Properties.Resources.No);
				pko.Keywords.Default = Plugin.Properties.Resources.No;
				// A non-OK status returns Abort; the answer No keeps the stored geometry and Yes
				// recomputes it from the pipe.
				PromptResult pdr = Editor.GetKeywords(pko);
				if (PromptStatus.OK != pdr.Status) // Status = Cancel or others
					return ModifyResult.Abort;
				else if (pdr.StringResult.Equals(Plugin.Properties.Resources.No, StringComparison.InvariantCultureIgnoreCase))
				{
					// read back all values from support to keep old position and orientation
					CollectDataFromSelectedSupport(dba, GlobalObjects.SelectedSupportOid);
					// default, not used here
					Info.ConfigNo = 0;
					// Fixed values for the fields the stored support data does not provide.
					Info.ConPointNormal = Vector3d.ZAxis;
					Info.ConPoint2Normal = Vector3d.ZAxis;
					Info.Width = 0;
					// Vertical distance between the two connection points, e.g. ConPoint.Z 1500
					// and ConPoint2.Z 1200 give 300.
					Info.Trapeze2Zoffset = Info.ConPoint.Z - Info.ConPoint2.Z;
					// An id that does not open as a Support falls through to Abort below.
					return ModifyResult.KeepPosition;
				}
				else // keep the pipe to relocate on
					return ModifyResult.UpdatePosition;
			}
			// no suppport - we cannot relocate
			return ModifyResult.Abort;
		}

		/// <summary>
		/// Copies PipeCenter, ConPt1 and ConPt2 (group code 1010, 3D points) from the support's
		/// symbol data into Info. Entries that are missing or have another code leave the previous
		/// Info values untouched.
		/// </summary>
		private void CollectDataFromSelectedSupport(DatabaseAccess dba, ObjectId supportOid)
		{
            try
			{
				// Get bloickId collection of static 3d objects
				if (dba.GetObject(supportOid, OpenMode.ForRead) is Support support)
				{
					if (dba.GetObject(support.SymbolId, OpenMode.ForRead) is BlockTableRecord btr)
					{
						ResultBuffer erb = XData.GetExtensionData(dba, btr);

						Tuple<string, object, int> t = XData.GetTuple(erb, "PipeCenter");
						if (t != null)
						{
							if (t.Item3 == 1010)
							{
								Info.PipeCenter = (Point3d)t.Item2;
							}
						}
						Tuple<string, object, int> t2 = XData.GetTuple(erb, "ConPt1");
						if (t2 != null)
						{
							if (t2.Item3 == 1010)
							{
								Info.ConPoint = (Point3d)t2.Item2;
							}
						}
						Tuple<string, object, int> t3 = XData.GetTuple(erb, "ConPt2");
						if (t3 != null)
						{
							if (t3.Item3 == 1010)
							{
								Info.ConPoint2 = (Point3d)t3.Item2;
							}
						}
						Tuple<string, object, int> ht = XData.GetTuple(erb, "Height");
						// Height is only used when ConPt1 is missing but PipeCenter exists, e.g.
						// PipeCenter (0,0,500) and Height 200 give ConPoint (0,0,700).
						if (ht != null && ht.Item3 == 1040)   // Real double
						{
							double hTolerance = (double)ht.Item2;
							// consider situation: no connection points found
							if (t2 == null && t != null)
							{
								Info.ConPoint = Info.PipeCenter + new Vector3d(0, 0, hTolerance);
							}
						}
					}
				}
			}
			catch (System.Exception exc)
			{
				// Errors are logged and swallowed, so Info may be only partly updated.
				GlobalFunctions.LogAndPrint(exc);
			}
		}

		/// <summary>
		/// Draws in drawing units, without the millimetre factor: two circles at the pipe ends
		/// whose radius is 1.5 times the outer diameter, plus a centre line.
		/// </summary>
		private void HighlightPipe(DatabaseAccess dba, ObjectId pipeOid)
		{
			if (pipeOid.IsNull) throw new ArgumentNullException(nameof(pipeOid), "the selected pipe is null");
			if (pipeOid.IsErased) throw new ArgumentNullException(nameof(pipeOid), "the selected pipe is erased");
			if (dba.GetObject(pipeOid, OpenMode.ForRead) is Pipe pipe)
			{
				// hilite current pipe
				Vector3d n = pipe.StartPoint - pipe.EndPoint;
				// The normal along the pipe axis makes each circle wrap around the pipe, e.g. an
				// outer diameter of 0.1 gives radius 0.15.
				Circle x1 = new(pipe.StartPoint, n, pipe.OuterDiameter * 1.5) { ColorIndex = 23 };
				Circle x2 = new(pipe.EndPoint, n, pipe.OuterDiameter * 1.5) { ColorIndex = 25 };
				Line ln = new(pipe.StartPoint, pipe.EndPoint) { ColorIndex = 24 };
				// Each entity is recorded in markers right after it is added, so ClearMarkers can
				// erase and dispose all of them.
				TransientManager.CurrentTransientManager.AddTransient(x1, TransientDrawingMode.DirectTopmost, 128, intColl);
				markers.Add(x1);
				TransientManager.CurrentTransientManager.AddTransient(x2, TransientDrawingMode.DirectTopmost, 128, intColl);
				markers.Add(x2);
				TransientManager.CurrentTransientManager.AddTransient(ln, TransientDrawingMode.DirectTopmost, 128, intColl);
				markers.Add(ln);
			}
		}

		private void ClearMarkers()
		{
			// Each entity is removed from the TransientManager before it is disposed, then the
			// list is emptied.
			for (int i = markers.Count - 1; 0 <= i; i += -1)
			{
				TransientManager.CurrentTransientManager.EraseTransient(markers[i], intColl);
				markers[i].Dispose();
			}
			markers.Clear();
		}

		/// <summary>
		/// Prints the most specific matching type; DRALAVIK_Support is tested before Support, and
		/// Pipe is tested last before the fallback message.
		/// </summary>
		private static void PrintInfos4Oid(ObjectId oid)
		{
			Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DRALAVIK_Support))))
				editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.Object_is_a_DRALAVIK_support);
			else
			if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Support))))
				editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.Object_is_only_a_Plant3D_support);
			else
			if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Pipe))))
				editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.Object_is_a_pipe);
			else
				editor.WriteMessage(Environment.NewLine + Plugin.Properties.Resources.Object_is_NOT_a_pipe_or_a_support);
		}
	}
}

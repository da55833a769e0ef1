/*
 * Interactive MicroStation placement tool for a numbered pipe-support configuration. It collects
 * one to three data-button clicks, previews a sketch of the support under the cursor, and then
 * passes the picked points to LICAD, which generates the support. StartRunCommand parses the
 * key-in into a config number and a pipe diameter, and InstallNewInstance creates and installs a
 * tool carrying them. OnPostInstall sets State to 1 and starts dynamics. Each click goes through
 * OnDataButton to the handler for ConfigNo, which stores points in the shared fields and, on its
 * last click, calls RunLicad; the flag it returns either advances State or resets it to 1, and
 * OnDynamicFrame reads the same State and fields to decide what the preview shows. RunLicad wires
 * LICAD's hint, log, exception and new-support events, lets SupportBuilder build the result, and
 * reports the errors and warnings collected in the static LogMessages list.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using DRALAVIK.LICAD;
using DRALAVIK.MicroStation.AddIn.Extensions;
using DRALAVIK.MicroStation.AddIn.Properties;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.OLE;
using DRALAVIK.Support.OLE.Project;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using Point = DRALAVIK.Support.Classes.Point;
using Vector = DRALAVIK.Support.Classes.Vector;
using DrawPurpose = DRALAVIK.Support.Interface.DrawPurpose;
using MessageBox = System.Windows.MessageBox;

namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// One instance exists per installed tool, and its instance fields carry picks from one click
    /// to the next. LogMessages and the LICAD event handlers are static, so every run shares them.
    /// </summary>
    internal class CreateLicadTool : DgnPrimitiveTool
    {
        // State  1: Pick the pipe center point
        // State 2: Second operation - Depends on Licad-Configno (see projects wiki)

        private int State;
        /// <summary>
        /// Chooses both the click handler and the preview sketch. It is 0 only when
        /// InstallNewInstance runs with its default, and OnPostInstall then turns it into 1. Any
        /// value outside 1–5 falls back to the config 1 handler and preview.
        /// </summary>
        private int ConfigNo;

        /// <summary>
        /// Set by the first click in configs 1, 3, 4 and 5, and by every click in config 2. Later
        /// clicks and the previews in state 2 read it. It is in UORs, like all the DPoint3d fields.
        /// </summary>
        private DPoint3d PipeCenter = DPoint3d.Zero;
        /// <summary>
        /// Set by the click that completes a support, so it is only read in the same handler call
        /// that sets it.
        /// </summary>
        private DPoint3d ConPoint = DPoint3d.Zero;
        private DPoint3d ConPoint2 = DPoint3d.Zero;
        /// <summary>
        /// Second click of configs 4 and 5. Config 4 uses only its Z, for the second rod; config 5
        /// uses its height difference and plan distance to the pipe centre.
        /// </summary>
        private DPoint3d TrapezePoint = DPoint3d.Zero;
        /// <summary>
        /// Millimetres from the key-in, or 0 when none was given. It is passed unchanged to LICAD
        /// and sizes only the config 1 preview circle.
        /// </summary>
        private double PipeDiameter;

        /// <summary>
        /// Private, so the tool is created only through InstallNewInstance, which sets ConfigNo and
        /// PipeDiameter before InstallTool.
        /// </summary>
        private CreateLicadTool()
            : base(0, 0)
        {
        }

        protected override void OnPostInstall()
        {
            NotificationManager.OutputPrompt("Select config");
            // Turns on snapping and locate, so clicks and the dynamic cursor can land on existing
            // geometry.
            AccuSnap.SnapEnabled = true;
            AccuSnap.LocateEnabled = true;

            // A tool installed with the default ConfigNo of 0 is treated as config 1.
            if (ConfigNo == 0)
            {
                State = 0;
                ConfigNo = 1;
            }

            // Whatever happened above, the next data button is handled as the first pick, the pipe
            // centre.
            State = 1;
            NotificationManager.OutputPrompt("Select pipe center point");
            // From here on, cursor motion calls OnDynamicFrame, which draws the preview for the
            // current State.
            BeginDynamics();
        }

        /// <summary>
        /// Called by OnResetButton; it adds nothing to the base behaviour.
        /// </summary>
        protected override void ExitTool()
        {
            base.ExitTool();
        }

        /// <summary>
        /// Two clicks: the pipe centre, then the connection point, which triggers the LICAD run. It
        /// returns true only on the second click so OnDataButton resets State to 1; for a State
        /// other than 1 or 2 it returns false and stores nothing.
        /// </summary>
        private bool OnDataButtonConfig1(DgnButtonEvent ev)
        {
            // Builds "Namespace.Class.Method started" by reflection and writes it with LogAndPrint
            // as an entry trace; the other methods repeat this pattern.
            var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
            fName.LogAndPrint();
            switch (State)
            {
                case 1:
                    PipeCenter = ev.Point;
                    break;
                case 2:
                    ConPoint = ev.Point;
                    try
                    {
                        // Fixed +X orientation and normals, with no trapeze offset or width.
                        // ConPoint2 stays zero because RunLicad passes ConPoint2 to LICAD only for
                        // config 4.
                        var SupportOrientation = DVector3d.UnitX;
                        var ConPointNormal = DVector3d.UnitX;
                        var ConPoint2 = DPoint3d.Zero;
                        var ConPoint2Normal = DVector3d.UnitX;
                        double Trapeze2Zoffset = 0;
                        double Width = 0;
                        const string PipeKind = "H";
                        // Each call makes a new Random, and Next excludes its upper bound, so the
                        // mark ranges from Test_10000 to Test_99998. Two supports can receive the
                        // same mark.
                        var sHangerMarkNo = $"Test_{new Random().Next(10000, 99999)}" ;
                        RunLicad(null, sHangerMarkNo, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConPoint2, ConPoint2Normal, PipeDiameter, Trapeze2Zoffset, Width, PipeKind);
                    }
                    catch (Exception ex)
                    {
                        ex.ShowExceptionMessage();
                    }
                    // Returned even when RunLicad threw, so a failed run still ends the sequence,
                    // and the next click starts again at the pipe centre.
                    return true;
            }
            return false;
        }

        /// <summary>
        /// One click per support: the click is both the pipe centre and the connection point, and
        /// every click starts a LICAD run.
        /// </summary>
        private bool OnDataButtonConfig2(DgnButtonEvent ev)
        {
            PipeCenter = ev.Point;
            ConPoint = PipeCenter;

            var SupportOrientation = DVector3d.UnitX;
            var ConPointNormal = DVector3d.UnitX;
            var ConPoint2 = DPoint3d.Zero;
            var ConPoint2Normal = DVector3d.UnitX;
            const double Trapeze2Zoffset = 0;
            const double Width = 0;
            const string PipeKind = "H";
            var sHangerMarkNo = $"Test_{new Random().Next(10000, 99999)}" ;
            RunLicad(null, sHangerMarkNo, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConPoint2, ConPoint2Normal, PipeDiameter, Trapeze2Zoffset, Width, PipeKind);

            // Always false, so OnDataButton raises State on every click. Neither this handler nor
            // JigConfig2 reads State, so the growing value changes nothing.
            return false;
        }

        /// <summary>
        /// Follows the same two-click sequence and LICAD arguments as config 1; only the ConfigNo
        /// passed to LICAD and the preview differ.
        /// </summary>
        private bool OnDataButtonConfig3(DgnButtonEvent ev)
        {
            var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
            fName.LogAndPrint();
            switch (State)
            {
                case 1:
                    PipeCenter = ev.Point;
                    break;
                case 2:
                    ConPoint = ev.Point;
                    try
                    {
                        var SupportOrientation = DVector3d.UnitX;
                        var ConPointNormal = DVector3d.UnitX;
                        var ConPoint2 = DPoint3d.Zero;
                        var ConPoint2Normal = DVector3d.UnitX;
                        double Trapeze2Zoffset = 0;
                        double Width = 0;
                        const string PipeKind = "H";
                        var sHangerMarkNo = $"Test_{new Random().Next(10000, 99999)}" ;
                        RunLicad(null, sHangerMarkNo, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConPoint2, ConPoint2Normal, PipeDiameter, Trapeze2Zoffset, Width, PipeKind);
                    }
                    catch (Exception ex)
                    {
                        ex.ShowExceptionMessage();
                    }
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Three clicks: the pipe centre, the trapeze point and the connection point. Only the
        /// third click runs LICAD and returns true; the first two return false, which lets State
        /// climb from 1 to 3.
        /// </summary>
        private bool OnDataButtonConfig4(DgnButtonEvent ev)
        {
            var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
            fName.LogAndPrint();
            switch (State)
            {
                case 1:
                    PipeCenter = ev.Point;
                    break;
                case 2:
                    // Only this point's Z is used later, as the height of the mirrored second rod.
                    TrapezePoint = ev.Point;
                    break;
                case 3:
                    ConPoint = ev.Point;
                    try
                    {
                        var SupportOrientation = DVector3d.UnitX;
                        var ConPointNormal = DVector3d.UnitX;
                        // The second rod sits opposite the connection point, mirrored through the
                        // pipe centre in plan, at the height of the second click.
                        var ConPoint2 = new DPoint3d(2 * PipeCenter.X - ConPoint.X, 2 * PipeCenter.Y - ConPoint.Y, TrapezePoint.Z);
                        var ConPoint2Normal = DVector3d.UnitX;
                        double Trapeze2Zoffset = 0;
                        // Twice the plan distance from the pipe centre to the connection point.
                        double Width = 2 * DistanceXYInMM(PipeCenter, ConPoint);
                        const string PipeKind = "H";
                        var sHangerMarkNo = $"Test_{new Random().Next(10000, 99999)}" ;
                        RunLicad(null, sHangerMarkNo, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConPoint2, ConPoint2Normal, PipeDiameter, Trapeze2Zoffset, Width, PipeKind);
                    }
                    catch (Exception ex)
                    {
                        ex.ShowExceptionMessage();
                    }
                    // Ends the sequence; the next click picks a new pipe centre.
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The distance in plan only, ignoring Z, converted from UORs to millimetres. For a
        /// difference of (3, 4, 9) UORs it takes √(9 + 16) = 5 UORs and converts that value.
        /// </summary>
        private static double DistanceXYInMM(DPoint3d a, DPoint3d b)
        {
            var d = a - b;
            // Both points are in UORs, so the conversion happens once, on the final length.
            return global::UnitConverter.Uors2mm(Math.Sqrt(d.X * d.X + d.Y * d.Y));
        }

        /// <summary>
        /// The clicks are the pipe centre, the trapeze point and the connection point.
        /// </summary>
        private bool OnDataButtonConfig5(DgnButtonEvent ev)
        {
            var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
            fName.LogAndPrint();
            switch (State)
            {
                case 1:
                    PipeCenter = ev.Point;
                    break;
                case 2:
                    TrapezePoint = ev.Point;
                    break;
                case 3:
                    ConPoint = ev.Point;
                    try
                    {
                        var SupportOrientation = DVector3d.UnitX;
                        var ConPointNormal = DVector3d.UnitX;
                        // Passed as ConPoint2 but ignored, because RunLicad uses ConPoint2 only
                        // when ConfigNo is 4.
                        var ConComDist = DPoint3d.Zero;
                        var ConPoint2Normal = DVector3d.UnitX;
                        // The trapeze lies as far below or above the pipe centre as the trapeze
                        // point, and is twice its plan distance wide.
                        double Trapeze2Zoffset = global::UnitConverter.Uors2mm(Math.Abs(PipeCenter.Z - TrapezePoint.Z));
                        // Unlike config 4, the width is measured to the trapeze point, not to the
                        // connection point. A trapeze point 400 mm off the pipe centre in plan
                        // gives 800.
                        double Width = 2 * DistanceXYInMM(PipeCenter, TrapezePoint);
                        const string PipeKind = "H";
                        var sHangerMarkNo = $"Test_{new Random().Next(10000, 99999)}" ;
                        RunLicad(null, sHangerMarkNo, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConComDist, ConPoint2Normal, PipeDiameter, Trapeze2Zoffset, Width, PipeKind);
                    }
                    catch (Exception ex)
                    {
                        ex.ShowExceptionMessage();
                    }
                    // Reached even when RunLicad threw, so the next click starts over at the pipe
                    // centre.
                    return true;
            }
            return false;
        }

        protected override bool OnDataButton(DgnButtonEvent ev)
        {
            var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
            fName.LogAndPrint();
            // Shows the State before this click is counted.
            NotificationManager.OutputPrompt($"State = {State} - Next step");
            // Any ConfigNo outside 1–5 is handled like config 1.
            var retVal = ConfigNo switch
            {
                1 => OnDataButtonConfig1(ev),
                2 => OnDataButtonConfig2(ev),
                3 => OnDataButtonConfig3(ev),
                4 => OnDataButtonConfig4(ev),
                5 => OnDataButtonConfig5(ev),
                _ => OnDataButtonConfig1(ev),
            };
            // State is raised only after the config handler has run, so a handler sees the number
            // of the click being handled: the first click sees 1, the second sees 2. A handler that
            // finished its support returns true, and the next click picks a new pipe centre.
            State = retVal ? 1 : State + 1;

            return retVal;
        }

        #region Draw Config Sketches
        /// <summary>
        /// Pipe circle around Point1, plus a rod from the top of the circle to Point2. Both are in
        /// UORs.
        /// </summary>
        private List<Element> DrawConfigSketch1(DPoint3d Point1, DPoint3d Point2)
        {
            var model = Session.Instance.GetActiveDgnModel();
            // A PipeDiameter of 10 mm or less, 0 when the key-in gave none, draws 300 mm, a radius of
            // 150 mm.
            var PipeRadius = global::UnitConverter.mm2Uors(Math.Abs(PipeDiameter) <= 10 ? 300 : PipeDiameter) / 2;
            // Every entry of each row and column is 0 except a single ±1, which swaps X and Z. The
            // circle therefore lies in a plane perpendicular to the X axis, matching the +X
            // support orientation passed to LICAD.
            var rmat = new DMatrix3d(0, 0, 1, 0, 1, 0, -1, 0, 0);
            return new List<Element>(){
                    new ArcElement(model,null, Point1, PipeRadius, PipeRadius, rmat, 0, Math.PI *2),
                    new LineElement(model,null, new DSegment3d(new DPoint3d(Point1.X, Point1.Y, Point1.Z + PipeRadius), Point2)) };
        }

        /// <summary>
        /// Outline of a spring support, built in millimetres in a plane perpendicular to X, with Z
        /// going down from the top connection point. The last steps scale it to UORs and shift it
        /// to TopConPoint. Points 0–3 form a narrow top part D2 wide, reaching from 0 down to H1 −
        /// E; points 4–7 form the body, D1 wide, from H1 − E down to −E.
        /// </summary>
        private List<Element> Federstütze(DPoint3d TopConPoint, double D1, double H1, double D2, double E)
        {
            // With DrawConfigSketch3's values (D1 300, H1 450, D2 100, E 600), the top part is 100
            // wide from 0 to −150, and the body is 300 wide from −150 to −600.
            var pointList = new List<DPoint3d>() { new DPoint3d(0, D2 / 2, 0) };
            pointList.Add(new DPoint3d(0, pointList[0].Y, -E + H1));
            pointList.Add(new DPoint3d(0, -1 * pointList[1].Y, pointList[1].Z));
            pointList.Add(new DPoint3d(0, -1 * pointList[0].Y, pointList[0].Z));
            pointList.Add(new DPoint3d(0, -1 * D1 / 2, pointList[1].Z));
            pointList.Add(new DPoint3d(0, pointList[4].Y, -E));
            pointList.Add(new DPoint3d(0, -1 * pointList[5].Y, pointList[5].Z));
            pointList.Add(new DPoint3d(0, pointList[6].Y, pointList[4].Z));

            var returnList = new List<Element>();
            DgnModel dgnModel = Session.Instance.GetActiveDgnModel();
            var uorsFactor = global::UnitConverter.Millimeter2Uors;
            for (int i = 0; i < pointList.Count; i++)
            {
                // Scales about the local origin first and translates second; reversing the order
                // would also scale TopConPoint.
                pointList[i] *= uorsFactor;
                pointList[i] += TopConPoint;
            }
            // These three lines leave the top part open at its bottom. That edge lies on the
            // body's top edge (7 to 4), which is wider and is drawn below.
            returnList.Add(new LineElement(dgnModel, null, new DSegment3d(pointList[1], pointList[0])));
            returnList.Add(new LineElement(dgnModel, null, new DSegment3d(pointList[0], pointList[3])));
            returnList.Add(new LineElement(dgnModel, null, new DSegment3d(pointList[3], pointList[2])));
            // Draws 4→5, 5→6 and 6→7; the line after the loop closes the body with 7→4.
            for (int i = 4; i < 7; i++)
            {
                returnList.Add(new LineElement(dgnModel, null, new DSegment3d(pointList[i], pointList[i + 1])));
            }
            returnList.Add(new LineElement(dgnModel, null, new DSegment3d(pointList[7], pointList[4])));
            return returnList;
        }

        /// <summary>
        /// Pipe circle plus a cradle underneath. All offsets are computed in millimetres relative
        /// to the pipe centre and converted to UORs before they are added to PipeCenter.
        /// </summary>
        private List<Element> Rohrlager(DPoint3d PipeCenter, double PipeDia, double B, double E)
        {
            var dgnModel = Session.Instance.GetActiveDgnModel();
            // Millimetres, not UORs, unlike DrawConfigSketch1. A diameter of 10 mm or less draws a
            // 300 mm pipe, radius 150.
            var PipeRadius = (Math.Abs(PipeDia) <= 10 ? 300 : PipeDia) / 2;
            // Turns (0, R, 0) by 240° about the X axis, so Y becomes R·cos 240° = −R/2. For R 150,
            // P1 is about (0, −75, −129.9), a point on the lower pipe surface 30° off the downward
            // vertical.
            DPoint3d P1 = (DPoint3d)(DMatrix3d.Rotation(0, Angle.FromDegrees(240)) * new DVector3d(0, PipeRadius, 0));
            // Lies on the same 30° ray from the centre, at half the base width. For B 200 it is
            // (0, −100, −173.2), so P1→P2 runs straight outward from the pipe surface.
            var P2 = new DPoint3d(P1.X, -1 * B / 2, -1 * B / 2 / Math.Tan(Angle.DegreesToRadians(30)));
            // P3 and P4 are the foot at depth E. P4, P5 and P6 mirror P3, P2 and P1 in Y, which
            // closes the cradle symmetrically.
            var P3 = new DPoint3d(P2.X, P2.Y, -1 * E);
            var P4 = P3;
            P4.Y *= -1;
            var P5 = P2;
            P5.Y *= -1;
            var P6 = P1;
            P6.Y *= -1;
            var uorsFactor = global::UnitConverter.Millimeter2Uors;
            // The circle radius is converted separately because the arc takes a length, not an
            // offset point.
            var ArcRadius = PipeRadius * uorsFactor;
            P1 *= uorsFactor;
            P2 *= uorsFactor;
            P3 *= uorsFactor;
            P4 *= uorsFactor;
            P5 *= uorsFactor;
            P6 *= uorsFactor;
            P1 += PipeCenter;
            P2 += PipeCenter;
            P3 += PipeCenter;
            P4 += PipeCenter;
            P5 += PipeCenter;
            P6 += PipeCenter;
            return new List<Element>()
                {

                    new ArcElement(dgnModel,null, PipeCenter, ArcRadius, ArcRadius,
                                        new DMatrix3d(0, 0, 1, 0, 1, 0, -1, 0, 0), 0, Math.PI *2),
                    new LineElement(dgnModel,null, new DSegment3d( P1, P2)),
                    new LineElement(dgnModel,null, new DSegment3d( P2, P3)),
                    new LineElement(dgnModel,null, new DSegment3d( P3, P4)),
                    new LineElement(dgnModel,null, new DSegment3d( P4, P5)),
                    new LineElement(dgnModel,null, new DSegment3d( P5, P6))

                };
        }

        /// <summary>
        /// Fixed 300 mm pipe, 200 mm base width and 600 mm depth; the key-in PipeDiameter does not
        /// change this preview.
        /// </summary>
        private List<Element> DrawConfigSketch2(DPoint3d Point1)
        {
            return Rohrlager(Point1, 300, 200, 600);
        }

        /// <summary>
        /// In state 1 the pipe follows the cursor with a provisional rod. In state 2 the pipe stays
        /// at the picked centre and the rod ends at the cursor. Any other State leaves both points
        /// at the model origin.
        /// </summary>
        private List<Element> JigConfig1(DgnButtonEvent ev)
        {
            var Point1 = DPoint3d.Zero;
            var Point2 = DPoint3d.Zero;
            switch (State)
            {
                case 1:
                    Point1 = ev.Point;
                    Point2 = Point1;
                    // Before the connection point is known, the rod is drawn 1500 mm straight up
                    // from the cursor.
                    Point2.Z += global::UnitConverter.mm2Uors(1500);
                    break;
                case 2:
                    Point1 = PipeCenter;
                    Point2 = ev.Point;
                    break;
            }
            return DrawConfigSketch1(Point1, Point2);
        }

        /// <summary>
        /// Always draws the cradle at the cursor, whatever the State.
        /// </summary>
        private List<Element> JigConfig2(DgnButtonEvent ev)
        {
            var Point1 = ev.Point;
            return DrawConfigSketch2(Point1);
        }

        /// <summary>
        /// Cradle with 400 mm depth, plus a spring support whose top is 600 mm below the pipe
        /// centre. With Federstütze's sizes, its narrow part spans −600 to −750 and its body −750
        /// to −1200, relative to the centre. Point2 is not drawn.
        /// </summary>
        private List<Element> DrawConfigSketch3(DPoint3d Point1, DPoint3d Point2)
        {
            var elemList = new List<Element>();
            elemList.AddRange(Rohrlager(Point1, 300, 200, 400));
            elemList.AddRange(Federstütze(new DPoint3d(Point1.X, Point1.Y, Point1.Z - global::UnitConverter.mm2Uors(600)), 300, 450, 100, 600));
            return elemList;
        }

        /// <summary>
        /// Uses the same point choice per State as JigConfig1, but draws the config 3 sketch.
        /// </summary>
        private List<Element> JigConfig3(DgnButtonEvent ev)
        {
            var Point1 = DPoint3d.Zero;
            var Point2 = DPoint3d.Zero;
            switch (State)
            {
                case 1:
                    Point1 = ev.Point;
                    Point2 = Point1;
                    Point2.Z += global::UnitConverter.mm2Uors(1500);
                    break;
                case 2:
                    Point1 = PipeCenter;
                    Point2 = ev.Point;
                    break;
            }
            return DrawConfigSketch3(Point1, Point2);
        }

        /// <summary>
        /// Closed rectangle, Width wide and Height tall, given in millimetres. With IsTopCenter it
        /// hangs below CenterPoint, which is the middle of its top edge; otherwise the 180° turn
        /// about X negates Y and Z, so it stands above CenterPoint instead.
        /// </summary>
        private List<Element> Trapeze(DPoint3d CenterPoint, double Width, double Height, bool IsTopCenter)
        {
            var model = Session.Instance.GetActiveDgnModel();
            var rmat = IsTopCenter ? DMatrix3d.Identity : DMatrix3d.Rotation(0, Angle.FromDegrees(180));
            var uorsFactor = global::UnitConverter.Millimeter2Uors;
            // The fifth point repeats the first, so four segments close the outline.
            var pointList = new List<DPoint3d>() {
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(  0, -Width / 2,       0 ))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(  0, -Width / 2,  -Height))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(  0,  Width / 2,  -Height))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(  0,  Width / 2,       0 ))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(  0, -Width / 2,       0)))
                                      };
            var retVal = new List<Element>();
            for (int i = 1; i < pointList.Count; i += 1) //Step Size to connect first/last in ForLoop
            {
                retVal.Add(new LineElement(model, null, new DSegment3d(CenterPoint + pointList[i - 1], CenterPoint + pointList[i])));
            }
            return retVal;
        }

        /// <summary>
        /// Clamp outline in millimetres below CenterPoint. Straight sides run down to half height,
        /// then taper to a bottom edge one third of Width, and the top is closed. With
        /// DrawConfigSketch4Vert's 1200 × 300, the sides are at ±600 down to −150 and the bottom at
        /// ±200, at −300.
        /// </summary>
        private List<Element> Vertikalschelle(DPoint3d CenterPoint, double Width, double Height)
        {
            var model = Session.Instance.GetActiveDgnModel();
            var rmat = DMatrix3d.Identity;
            var uorsFactor = global::UnitConverter.Millimeter2Uors;
            // Seven points with the last equal to the first, so six segments close the outline.
            var pointList = new List<DPoint3d>() {
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(0,  -Width / 2 ,                    0 ))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(0,  -Width / 2 ,          -Height / 2))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(0,  -(Width / 3) / 2,       -Height))), //1/3 / 2
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(0,  Width / 3 / 2,          -Height))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(0,  Width / 2,            -Height / 2))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(0,  Width / 2,                0))),
                                      (DPoint3d)(rmat * (uorsFactor * new DVector3d(0, -Width / 2,                0)))
                                      };
            var retVal = new List<Element>();
            for (int i = 1; i < pointList.Count; i += 1) //Step Size to connect first/last in ForLoop
            {
                retVal.Add(new LineElement(model, null, new DSegment3d(CenterPoint + pointList[i - 1], CenterPoint + pointList[i])));
            }
            return retVal;
        }

        private List<Element> DrawConfigSketch4Hori(DPoint3d Point1, DPoint3d Point2, DPoint3d Point3)
        {
            var model = Session.Instance.GetActiveDgnModel();
            var uorsFactor = global::UnitConverter.Millimeter2Uors;
            //Dimensions...
            var D = 1200;
            // These dimensions are int, so D / 2 is integer division; with 1200 it is exactly 600.
            var roeDia = 300;
            var B = 200;
            var E = 600;
            var H = 100;
            var L = 1500;
            var retVal = new List<Element>();//Return list
            retVal.AddRange(Rohrlager(Point1, roeDia, B, E));
            // The trapeze's top edge sits at the cradle foot, 600 mm below the pipe centre, and is
            // 1200 wide and 100 tall.
            retVal.AddRange(Trapeze(Point1 + uorsFactor * new DVector3d(0, 0, -E), D, H, true));//topTrapez
            // Two rods at Y ±600 from the trapeze top upward 1500 mm, ending 900 mm above the pipe
            // centre.
            retVal.Add(new LineElement(model, null, new DSegment3d(Point1 + uorsFactor * new DVector3d(0, -D / 2, -E), Point1 + uorsFactor * new DVector3d(0, -D / 2, -E + L))));
            retVal.Add(new LineElement(model, null, new DSegment3d(Point1 + uorsFactor * new DVector3d(0, D / 2, -E), Point1 + uorsFactor * new DVector3d(0, D / 2, -E + L))));
            return retVal;
        }

        /// <summary>
        /// Clamp of 1200 by 300 hanging below Point1, with two 1500 mm rods rising from the ends of
        /// its top edge.
        /// </summary>
        private List<Element> DrawConfigSketch4Vert(DPoint3d Point1, DPoint3d Point2, DPoint3d Point3)
        {
            var model = Session.Instance.GetActiveDgnModel();
            var retVal = new List<Element>();
            var uorsFactor = global::UnitConverter.Millimeter2Uors;
            var D = 1200;
            var B = 300;
            const int L = 1500;
            retVal.AddRange(Vertikalschelle(Point1, D, B));
            retVal.Add(new LineElement(model, null, new DSegment3d(Point1 + uorsFactor * new DVector3d(0, -D / 2, 0), Point1 + uorsFactor * new DVector3d(0, -D / 2, L))));
            retVal.Add(new LineElement(model, null, new DSegment3d(Point1 + uorsFactor * new DVector3d(0, D / 2, 0), Point1 + uorsFactor * new DVector3d(0, D / 2, L))));
            return retVal;
        }

        /// <summary>
        /// Only the horizontal variant is reachable from the callers shown, since both jigs pass
        /// true.
        /// </summary>
        private List<Element> DrawConfigSketch4(DPoint3d Point1, DPoint3d Point2, DPoint3d Point3, bool IsHorizontalPipe)
        {
            return IsHorizontalPipe ? DrawConfigSketch4Hori(Point1, Point2, Point3) : DrawConfigSketch4Vert(Point1, Point2, Point3);
        }

        /// <summary>
        /// State 1 previews at the cursor, and State 2 keeps the pipe at the picked centre. While
        /// the third click, the connection point, is awaited, State is 3 and the default case draws
        /// the sketch at the model origin.
        /// </summary>
        private List<Element> JigConfig4(DgnButtonEvent ev)
        {

            var IsHorizontal = true;
            DPoint3d Point1;
            DPoint3d Point2;
            DPoint3d Point3;
            switch (State)
            {
                case 1:
                    Point1 = ev.Point;
                    Point2 = new DPoint3d(Point1.X, Point1.Y - 500, global::UnitConverter.mm2Uors(1500));
                    Point3 = new DPoint3d(Point1.X, Point1.Y + 500, global::UnitConverter.mm2Uors(1500));
                    break;
                case 2:
                    Point1 = PipeCenter;
                    Point2 = ev.Point;
                    Point3 = new DPoint3d(Point1.X, Point1.Y + 500, global::UnitConverter.mm2Uors(1500));
                    break;
                default:
                    Point1 = DPoint3d.Zero;
                    Point2 = DPoint3d.Zero;
                    Point3 = DPoint3d.Zero;
                    break;

            }
            return DrawConfigSketch4(Point1, Point2, Point3, IsHorizontal);
        }

        private List<Element> DrawConfigSketch5(DPoint3d Point1, DPoint3d Point2, DPoint3d Point3, bool IsHorizontalPipe)
        {
            var retVal = new List<Element>();
            retVal.AddRange(Rohrlager(Point1, 300, 200, 600));
            return retVal;
        }

        /// <summary>
        /// State 1 draws at the cursor and state 2 at the picked pipe centre. Only the cradle is
        /// drawn, and Point1 stays at the origin for State 3.
        /// </summary>
        private List<Element> JigConfig5(DgnButtonEvent ev)
        {

            var IsHorizontal = true;
            var Point1 = DPoint3d.Zero;
            var Point2 = DPoint3d.Zero;
            var Point3 = DPoint3d.Zero;
            switch (State)
            {
                case 1:
                    Point1 = ev.Point;
                    Point2 = new DPoint3d(Point1.X, Point1.Y - 500, global::UnitConverter.mm2Uors(1500));
                    Point3 = new DPoint3d(Point1.X, Point1.Y + 500, global::UnitConverter.mm2Uors(1500));
                    break;
                case 2:
                    Point1 = PipeCenter;
                    Point2 = ev.Point;
                    Point3 = new DPoint3d(Point1.X, Point1.Y + 500, global::UnitConverter.mm2Uors(1500));
                    break;
            }
            return DrawConfigSketch5(Point1, Point2, Point3, IsHorizontal);
        }
        #endregion
        /// <summary>
        /// Runs on each cursor move while dynamics are on. It builds fresh elements for the current
        /// ConfigNo and State and draws them as temporary graphics in the active views.
        /// </summary>
        protected override void OnDynamicFrame(DgnButtonEvent ev)
        {
            var dshl = new RedrawElems();
            dshl.SetDynamicsViewsFromActiveViewSet(Session.GetActiveViewport());
            dshl.DrawMode = DgnDrawMode.TempDraw;
            // Converts through the underlying integer, so the two DrawPurpose enums must number
            // ConstructionModify the same way.
            dshl.DrawPurpose = (Bentley.DgnPlatformNET.DrawPurpose)DrawPurpose.ConstructionModify;
            var elementList = new List<Element>();
            switch (ConfigNo)
            {
                case 1:
                    elementList.AddRange(JigConfig1(ev));
                    break;
                case 2:
                    elementList.AddRange(JigConfig2(ev));
                    break;
                case 3:
                    elementList.AddRange(JigConfig3(ev));
                    break;
                case 4:
                    elementList.AddRange(JigConfig4(ev));
                    break;
                case 5:
                    elementList.AddRange(JigConfig5(ev));
                    break;
                default:
                    elementList.AddRange(JigConfig1(ev));
                    break;
            }
            // Each element is disposed right after it is drawn; none of them is added to the model
            // here.
            elementList.ForEach(elm =>
            {
                dshl.DoRedraw(elm);
                elm.Dispose();
            });
        }

        /// <summary>
        /// A reset ends the tool at any State; points picked so far are dropped with the instance.
        /// </summary>
        protected override bool OnResetButton(DgnButtonEvent ev)
        {
            ExitTool();
            return false;
        }

        /// <summary>
        /// Restart reinstalls the tool with the same config and pipe diameter.
        /// </summary>
        protected override void OnRestartTool()
        {
            InstallNewInstance(ConfigNo, PipeDiameter);
        }

        /// <summary>
        /// The defaults of 0 mean "config 1" (applied in OnPostInstall) and "no diameter" (300 mm
        /// in the sketches, 0 passed to LICAD).
        /// </summary>
        public static void InstallNewInstance(int ConfigNo = 0, double PipeDiameter = 0)
        {
            var createLicadTool = new CreateLicadTool();
            createLicadTool.ConfigNo = ConfigNo;
            createLicadTool.PipeDiameter = PipeDiameter;
            createLicadTool.InstallTool();
        }

        /// <summary>
        /// The key-in text is the config number, optionally followed by the pipe diameter in mm.
        /// </summary>
        public static new void StartRunCommand(string unparsed = "")
        {
            // Splits on spaces and drops empty entries; null counts as empty. "4 250.5" gives
            // config 4 and 250.5 mm, and extra words are ignored.
            var args = (unparsed ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A missing or non-numeric first word leaves 0, which the next line turns into 1.
            int.TryParse(args.Length > 0 ? args[0] : "", out var configNum);
            // Anything outside 1–5 becomes config 1; for example "7" runs config 1.
            configNum = configNum >= 1 && configNum <= 5 ? configNum : 1;
            // Invariant culture, so the decimal separator must be a point: "250,5" fails to parse
            // and leaves 0.
            double.TryParse(args.Length > 1 ? args[1] : "", System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var pipeDiameter);
            InstallNewInstance(configNum, pipeDiameter);
        }

        /// <summary>
        /// adding errors and warnings from LICAD to list<string></string>
        /// </summary>
        /// <param name="msg">message from LICAD</param>
        public static void AddLogToList(string msg)
        {
            // Keeps only messages that contain "error" or "warning" in any letter case; all
            // others, including null and empty messages, are dropped.
            if (msg != null && msg != "")
            {
                if (msg.ToLower().Contains("error") || msg.ToLower().Contains("warning"))
                {
                    // The list is created lazily and is set back to null by Ole_Finished, so each
                    // run starts collecting from nothing.
                    LogMessages ??= new List<string>();
                    LogMessages.Add(msg);
                }
            }
        }

        /// <summary>
        /// Filters SupportBuilder output: errors are kept, and so are warnings unless their text
        /// contains "nut" in any case. The test also matches longer words such as "minute".
        /// </summary>
        public static void AddSupportBuilderLogToList(string msg)
        {
            if (msg != null && msg != "")
            {
                // Creates the list for any non-empty message, even one the filter below rejects,
                // so an empty list can exist; Ole_Finished treats that as no errors.
                LogMessages ??= new List<string>();
                // StartsWith is a case-sensitive prefix test, so a message must begin exactly with
                // "SupportBuilder (Error)" or "SupportBuilder (Warning)".
                if (msg.StartsWith("SupportBuilder (Error)") || (msg.StartsWith("SupportBuilder (Warning)") && !msg.ToLower().Contains("nut")))
                {
                    LogMessages.Add(msg);
                }
            }
        }

        /// <summary>
        /// Reports the outcome of one LICAD run: an error dialog listing every collected message,
        /// or an info balloon when nothing was collected.
        /// </summary>
        private static void Ole_Finished()
        {
            var hasErrors = false;
            // A null list and an empty list both fail this test.
            if (LogMessages?.Count > 0)
            {
                hasErrors = true;
                NotificationManager.OutputMessage(new NotifyMessageDetails(OutputMessagePriority.Error, Resources.LICAD_run_finished_with_errors, string.Join(Environment.NewLine, LogMessages), NotifyTextAttributes.None, OutputMessageAlert.Dialog));
                // Clears the shared list after showing it, so the next run's report holds only its
                // own messages.
                LogMessages = null;
            }

            if (!hasErrors)
            {
                NotificationManager.OutputMessage(new NotifyMessageDetails(OutputMessagePriority.Info, Resources.LICAD_run_finished_without_error, "", NotifyTextAttributes.None, OutputMessageAlert.Balloon));
            }
        }

        /// <summary>
        /// Builds a dialog text that compares the plugin's major.minor version with the one LICAD
        /// reported, using "?" for any part LICAD did not supply.
        /// </summary>
        private static void LicadOle_UnKnownVersionException(Versions.UnKnownVersionException uvex)
        {
            System.Version pluginVersion = Assembly.GetCallingAssembly().GetName().Version;
            string major = uvex.UnknownMajorVersion.HasValue ? uvex.UnknownMajorVersion.Value.ToString() : "?";
            string minor = uvex.UnknownMinorVersion.HasValue ? uvex.UnknownMinorVersion.Value.ToString() : "?";
            string hint = String.IsNullOrEmpty(uvex.Hint) ? string.Empty : " (" + uvex.Hint + ")";
            var msg = new StringBuilder();
            msg.AppendLine(string.Format("Your DRALAVIK plugin for MicroStation has the version number {0}.{1}", pluginVersion.Major, pluginVersion.Minor));
            msg.AppendLine("and the LICAD" + hint + " OLE-server has the version " + major + "." + minor + ".");
            msg.AppendLine();
            msg.AppendLine("This LICAD version is not supported by the current plugin.");
            msg.AppendLine("Please look on our WEB site, if an update for this plugin is available!");
            GlobalFunctions.ShowErrorMsgDlg(msg.ToString());
        }

        /// <summary>
        /// Version mismatches get a user dialog; every other exception from LICAD is only logged.
        /// </summary>
        private static void LicadOle_ExceptionHandler(Exception ex)
        {
            if (ex is Versions.UnKnownVersionException uvex)
            {
                LicadOle_UnKnownVersionException(uvex);
            }
            else
            {
                ex.LogAndPrint();
            }
        }

        /// <summary>
        /// Runs one LICAD generation. It converts the UOR points to millimetres, subscribes the
        /// static handlers, calls Build, reports the collected log, and then adopts LICAD's project
        /// info when the drawing had none. Exceptions are shown, not rethrown.
        /// </summary>
        protected static void RunLicad(Element? selectedElement, string sHangerMarkNo, int ConfigNo, DPoint3d PipeCenter, DVector3d SupportOrientation, DPoint3d ConPoint, DVector3d ConPointNormal, DPoint3d ConPoint2, DVector3d ConPoint2Normal, double PipeDiameter, double Trapeze2Zoffset, double Width, string PipeKind)
        {
            var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
            fName.LogAndPrint();

            // A failure to read the project settings is logged, and the run continues with null
            // project info.
            IProjectInfo? currentProjectInfo = null;
            try
            {
                currentProjectInfo = Configuration.Instance?.CurrentDrawingSettings?.ProjectConfiguration?.CurrentProject;
            }
            catch (Exception ex)
            {
                ex.LogAndPrint();
            }

            try
            {
                // These stay null unless ConfigNo is 4, so the second point and normal reach LICAD
                // only for the combined trapeze.
                Point? ConPoint2InMM = null;
                Vector? ConPoint2Normal1 = null;
                if (ConfigNo == 4)  // Combined Trapeze (new Hanger)
                {
                    ConPoint2InMM = ConPoint2.ToPointInMM();
                    ConPoint2Normal1 = new Vector(ConPoint2Normal.X, ConPoint2Normal.Y, ConPoint2Normal.Z);
                }

                //See: Licad 10 WEB Help: 3.8 Interconnections with AutoCAD - There the Hanger no. allays had lowercase characters, we don't know, if that is required
                var licad = new Licad(new InputParameters("2020", sHangerMarkNo
                                                             , "", ConfigNo
                                                             , PipeCenter.ToPointInMM(), SupportOrientation.ToVector()
                                                             , ConPoint.ToPointInMM(), ConPointNormal.ToVector()
                                                             , ConPoint2InMM, ConPoint2Normal1
                                                             , PipeDiameter, Trapeze2Zoffset, Width, PipeKind, currentProjectInfo, "")
                                                         , Versions.LicadV10, false);

                // A new Licad instance is created per call, so these subscriptions do not pile up
                // across runs.
                licad.ConfigNoOutOfRange += EventHandlerConfigNoOutOfRange;

                // SupportBuilder is static and global, so these settings and its Log subscription
                // affect any other user of it until they are undone.
                SupportBuilder.UseZoomToSupport = false;
                // Subscribed only for the duration of Build, so SupportBuilder messages from other
                // code do not reach LogMessages.
                SupportBuilder.Log += AddSupportBuilderLogToList;
                IFactory ole = licad;
                ole.Hint += EventHandlerHint;
                ole.Log += AddLogToList;
                ole.Exception += LicadOle_ExceptionHandler;
                // Each support LICAD reports during Build is passed to SupportBuilder.Build to be
                // created in the drawing.
                ole.NewSupport += SupportBuilder.Build;
                // If Build throws, control jumps to the outer catch: the unsubscribe and
                // Ole_Finished below are skipped, and collected messages stay in LogMessages until
                // a run finishes.
                ole.Build();
                SupportBuilder.Log -= AddSupportBuilderLogToList;

                // Must come after Build, because LogMessages is filled through the log events
                // raised during it.
                Ole_Finished();

                // refreshing project info with new info, e.g. if this is a new project, that link license was found, etc.
                try
                {
                    IProjectInfo? newProjInfo = licad.GetProjectInfo();
                    // Only fills a missing project. An existing project in the drawing settings is
                    // never replaced, even if LICAD reports a different one.
                    if (currentProjectInfo == null && newProjInfo != null)
                    {
                        // currentProjectInfo was null, but we got new project info from current licad project, set them to plugin
                        ProjectConfiguration dwgProjectConfig = Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration;
                        dwgProjectConfig.CurrentProject = newProjInfo;
                        Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration = dwgProjectConfig;
                    }
                }
                catch (Exception ex)
                {
                    ex.LogAndPrint();
                }
            }
            catch (Exception ex)
            {
                // Catches anything from building the input, subscribing or Build, and shows it
                // instead of letting it reach the calling click handler.
                GlobalFunctions.ShowExceptionMessage("Calling Licad.GenerateSupport causes:", ex);
            }
        }

        /// <summary>
        /// Reacts only to a missing LICAD installation; every other hint is ignored.
        /// </summary>
        private static void EventHandlerHint(Hint hint)
        {
            if (hint == Hint.InstalledLicadVersionNotFound)
            {
                MessageBox.Show("It seems that LICAD 10 isn't installed! - ABORTING !!!", "", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Logs and shows the resource message that matches the pipe alignment; other alignment
        /// values do nothing.
        /// </summary>
        private static void EventHandlerConfigNoOutOfRange(int configNo, Licad.Align alignment)
        {
            switch (alignment)
            {
                case Licad.Align.Horizontal:
                    $"Function TranslateConfigNo: Config no out of range Horizontal (1 - 5)! ConfigNo = {configNo}; Return : 0".LogAndPrint();
                    MessageBox.Show($"{Environment.NewLine}{Resources.HorizontalPipeButConfignoNotInRange1To5}", "", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    break;

                case Licad.Align.Vertical:
                    $"Function TranslateConfigNo: Config no out of range Vertical (4 or 5)! ConfigNo = {configNo}; Return : 0".LogAndPrint();
                    MessageBox.Show($"{Environment.NewLine}{Resources.VerticalPipeButConfigNo4Or5}", "", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    break;
            }
        }

        /// <summary>
        /// Always returns an empty string after logging its entry.
        /// </summary>
        private static string GetCurrentLicadProjectDirectory4CurrentDwg()
        {
            var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
            fName.LogAndPrint();
            return string.Empty;
        }

        /// <summary>
        /// Simply forwards to the method above, so its result is also always empty.
        /// </summary>
        private static string GetCurrentLicadProjectDirectory()
        {
            var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
            fName.LogAndPrint();
            return GetCurrentLicadProjectDirectory4CurrentDwg();
        }

        /// <summary>
        /// Always returns an empty string. Each read writes three "started" entries: this getter
        /// (as get_ProjectDirectory) and the two methods it calls.
        /// </summary>
        public static string ProjectDirectory
        {
            get
            {
                var fName = $"{MethodBase.GetCurrentMethod().DeclaringType.FullName}.{MethodBase.GetCurrentMethod().Name} started";
                fName.LogAndPrint();
                return GetCurrentLicadProjectDirectory();
            }
        }

        public static void DelSupport(string sHangerMarkNo)
        {
            try
            {
                var currentProject = (IProjectInfo) null; // we don't know, so we don't pass this info
                // Opens LICAD with no project info and deletes the support whose hanger mark
                // matches. The empty string is passed as given.
                var licad = new Licad("2020", currentProject, false);
                licad.Delete(sHangerMarkNo, "");
            }
            catch (LicadException ex)
            {
                // LicadException must be caught before Exception; both end in the same message
                // display, and nothing is rethrown.
                ex.ShowExceptionMessage();
            }
            catch (Exception ex)
            {
                ex.ShowExceptionMessage();
            }
        }

        #region member vars
        /// <summary>
        /// Liste für die Fehlermeldungen von LICAD
        /// </summary>
        private static List<string>? LogMessages;
        #endregion
    }
}

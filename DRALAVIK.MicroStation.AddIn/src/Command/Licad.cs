/*
 * Runs an interactive MicroStation placement command for pipe hangers in five configurations: each
 * data point is converted to millimetres, stored, and advances a small state machine, while the
 * dynamics callback redraws a coloured sketch of the support under the cursor. The static
 * StartCommand and InstallNewInstance path parses the key-in arguments, creates the single
 * ActiveTool instance and starts the primitive with dynamics. DataPoint then dispatches by
 * ConfigNo to the matching OnDataButtonConfig method, and Dynamics to the matching JigConfig
 * method. Except for config 2, the jig methods compute SupportOrientation, which the final pick
 * passes on, so the orientation follows the cursor only once dynamics have run. RunLicad hands the
 * points to the LICAD OLE factory, whose NewSupport events are drawn by SupportBuilder and whose
 * log lines are gathered in a static list and reported once the build ends.
 */
using Bentley.Interop.MicroStationDGN;
using DRALAVIK.MicroStation.AddIn.Extensions;
using DRALAVIK.MicroStation.AddIn.Utilities;
using DRALAVIK.MicroStation.Painter;
using DRALAVIK.Support.OLE;
using DRALAVIK.Support.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using static System.Math;

namespace DRALAVIK.MicroStation.AddIn.Command
{
    /// <summary>
    /// To place a hanger with MicroStation the LICAD premitive command is to be used.
    /// </summary>
    internal class Licad : IPrimitiveCommandEvents
    {
        /// <summary>
        /// Steps of the pick sequence. Besides the switch statements, the sketch methods compare
        /// states with &gt; and &gt;=, so the declaration order Init &lt; PipeCenter &lt;
        /// TrapezeBottom &lt; TrapezeTop &lt; Connection1 &lt; Connection2 &lt; Done &lt; Fail is
        /// part of the logic and must be kept when members are added or moved.
        /// </summary>
        private enum State_t
        {
            Init,
            PipeCenter,
            TrapezeBottom,
            TrapezeTop,
            Connection1,
            Connection2,
            Done,
            Fail
        }
        /// <summary>
        /// Current pick step. Start sets it to PipeCenter, DataPoint replaces it with the value
        /// returned by the OnDataButtonConfig method for ConfigNo, and Prompt, the JigConfig
        /// methods and the sketch methods read it to decide which point the cursor stands for.
        /// </summary>
        private State_t State;

        /// <summary>
        /// Actually we talk about 5 configurations.
        /// </summary>
        private int ConfigNo;

        /// <summary>
        /// We need the pipe center point for each configuration.
        /// </summary>
        private Point3d PipeCenter = Point3d.Zero;

        /// <summary>
        /// We need this pipe diameter for each configuration too.
        /// 
        /// If PipeDiameter is 0 we will use a default value of 300 mm only for the Jig drawing.
        /// </summary>
        private double PipeDiameter;

        /// <summary>
        /// Colour templates: created once in the constructor and passed as the template argument of
        /// the CreateLineElement2 and CreateArcElement2 calls in the sketches, so each sketch
        /// element takes its colour from one of these four lines.
        /// </summary>
        private Element red;
        private Element green;
        private Element yellow;
        private Element cyan;

        /// <summary>
        /// Generally first action is to pick a point as connection center.
        /// </summary>
        private Point3d ConPoint = Point3d.Zero;

        /// <summary>
        /// For config 4 a second building connection point comes into play.
        /// </summary>
        private Point3d ConPoint2 = Point3d.Zero;

        /// <summary>
        /// The second action for config 5 is to pick a trapez point.
        /// </summary>
        private Point3d TrapezePoint = Point3d.Zero;

        /// <summary>
        /// This orientation of a support has to be calculate again after PipeCenter and ConPoint has been picked.
        /// The initial value is a unit vector in X.
        /// </summary>
        private Vector3d SupportOrientation = Vector3d.XAxis;

        /// <summary>
        /// Used in Config 4 and 5 to decide what kind of support is drawn during the progress of this command.
        /// </summary>
        private string PipeKind = "H";
        /// <summary>
        /// Initialize our LICAD command.
        /// </summary>
        private Licad()
        {
            // Zero-length lines without a template; they serve only as carriers of a colour for
            // the sketch elements built later.
            red = BentleyInteropClasses.ComApp.CreateLineElement2(null, new Bentley.Interop.MicroStationDGN.Point3d(), new Bentley.Interop.MicroStationDGN.Point3d());
            green = BentleyInteropClasses.ComApp.CreateLineElement2(null, new Bentley.Interop.MicroStationDGN.Point3d(), new Bentley.Interop.MicroStationDGN.Point3d());
            yellow = BentleyInteropClasses.ComApp.CreateLineElement2(null, new Bentley.Interop.MicroStationDGN.Point3d(), new Bentley.Interop.MicroStationDGN.Point3d());
            cyan = BentleyInteropClasses.ComApp.CreateLineElement2(null, new Bentley.Interop.MicroStationDGN.Point3d(), new Bentley.Interop.MicroStationDGN.Point3d());
            // InternalColorFromRGBColor maps the packed RGB value to a colour of the active model,
            // so the templates depend on the model that is active when the instance is created.
            red.Color = BentleyInteropClasses.ComApp.ActiveModelReference.InternalColorFromRGBColor(RGB(255, 0, 0));
            green.Color = BentleyInteropClasses.ComApp.ActiveModelReference.InternalColorFromRGBColor(RGB(0, 255, 0));
            yellow.Color = BentleyInteropClasses.ComApp.ActiveModelReference.InternalColorFromRGBColor(RGB(255, 255, 0));
            cyan.Color = BentleyInteropClasses.ComApp.ActiveModelReference.InternalColorFromRGBColor(RGB(0, 255, 255));
        }

        private int RGB(byte R, byte G, byte B)
        {
            // Packs red into the low byte and blue into the high byte: RGB(255, 0, 0) gives
            // 0x0000FF and RGB(0, 255, 255) gives 0xFFFF00.
            return B << 16 | G << 8 | R;
        }

        /// <summary>
        /// Interface entry that opens the pick sequence; a ConfigNo of 0 falls back to
        /// configuration 1, and every configuration then begins with the pipe-centre pick.
        /// </summary>
        public void Start()
        {
            BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = "Select config";
            
            if (ConfigNo == 0)
            {
                State = State_t.Init;
                ConfigNo = 1;
            }
            
            // Every configuration starts with the pipe centre; Prompt then replaces the status
            // prompt written above with the request for that point.
            State = State_t.PipeCenter;
            Prompt();
        }

        /// <summary>
        /// Shows the request for the point the next data button will supply. Done leaves the prompt
        /// untouched; after a completed build RunLicad has already cleared it.
        /// </summary>
        private void Prompt()
        {
            switch (State)
            {
                case State_t.PipeCenter:
                    BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = "Select pipe center point";
                    break;
                case State_t.TrapezeBottom:
                    BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = "Select trapeze point";
                    break;
                case State_t.TrapezeTop:
                    BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = "Select trapeze hight";
                    break;
                case State_t.Connection1:
                    BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = "Select building connection point";
                    break;
                case State_t.Connection2:
                    BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = "Select second building connection point";
                    break;
                case State_t.Fail:
                    BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = "Failed inserting support";
                    break;
                case State_t.Done:
                    break;
            }
        }

        /// <summary>
        /// Accepts only H or V, in any letter case, and only while ConfigNo is 4 or 5; any other
        /// text or configuration leaves PipeKind unchanged. Because IsHorizontalPipe is read on
        /// every Dynamics call, a Set issued mid-command switches the sketch at the next redraw,
        /// e.g. "set v" during config 4 shows the vertical clamp.
        /// </summary>
        private void Set(string parameter)
        {
            var uparameter = parameter.ToUpper();

            if (uparameter == "H" || uparameter == "V")
            {
                if (ConfigNo == 4 || ConfigNo == 5)
                {
                    PipeKind = uparameter;
                }
            }
        }

        #region Transform

        /// <summary>
        /// Rotation taking direction from onto direction to: the axis is their cross product and
        /// the angle the one between them. Example: from X to Y gives axis Z and angle π/2.
        /// </summary>
        private static Matrix3d MatrixFromVectors(Vector3d from, Vector3d to)
        {
            Vector3d axis = BentleyInteropClasses.ComApp.Vector3dCrossProduct(from, to);

            // Parallel or opposite vectors give a zero cross product; Z is used then, so X to -X
            // becomes a half turn about Z and X to X a zero-angle rotation. For the horizontal
            // orientations the jigs produce, the axis is Z in every case.
            axis = axis.IsZero ? Vector3d.ZAxis : axis;

            var angle = BentleyInteropClasses.ComApp.Vector3dAngleBetweenVectors(from, to);

            return BentleyInteropClasses.ComApp.Matrix3dFromVectorAndRotationAngle(axis.AsPoint3d, angle);
        }

        /// <summary>
        /// Wraps that rotation with origin as fixed point, so sketches built around the pipe centre
        /// turn in place instead of around the model origin.
        /// </summary>
        private static Transform3d TransformFromVectors(Point3d origin, Vector3d from, Vector3d to)
        {
            var matrix = MatrixFromVectors(from, to);

            return BentleyInteropClasses.ComApp.Transform3dFromMatrix3dAndFixedPoint3d(matrix, origin);
        }

        #endregion
        /// <summary>
        /// Config 1 takes two picks: the pipe centre, then the building connection point, whose
        /// pick starts LICAD with the orientation last computed by JigConfig1.
        /// </summary>
        private State_t OnDataButtonConfig1(Point3d point, View view)
        {            
            switch (State)
            {
                case State_t.PipeCenter:
                    PipeCenter = point;
                    return State_t.Connection1;

                case State_t.Connection1:
                    ConPoint = point;
                    try
                    {
                        // Normals, second connection and both offsets are fixed for this
                        // configuration; only pipe centre, connection point, orientation, diameter
                        // and pipe kind come from the user.
                        Vector3d ConPointNormal = Vector3d.XAxis;
                        Point3d ConPoint2 = Point3d.Zero;
                        Vector3d ConPoint2Normal = Vector3d.XAxis;
                        double TrapezeZOffset = 0.0;
                        double Trapeze2ZOffset = 0.0;
                        // Random.Next excludes the upper bound, so the hanger mark is Licad4MS_
                        // followed by a number from 10000 to 99998.
                        string supportName = $"Licad4MS_{Random.Next(10000, 99999)}";

                        RunLicad(null, supportName, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConPoint2, ConPoint2Normal, PipeDiameter, TrapezeZOffset, Trapeze2ZOffset, PipeKind);//errors are handled within RunLicad
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.ShowExceptionMessage(ex);
                    }
                    
                    // Done is returned whether or not the build succeeded, so DataPoint ends the
                    // command after this pick in either case.
                    return State_t.Done;

                case State_t.Init:
                default:
                    break;
            }

            // Reached from Init or any state this configuration does not use; Fail makes DataPoint
            // show the failure prompt and end the command.
            return State_t.Fail;
        }

        /// <summary>
        /// Config 2 needs a single pick: the pipe centre doubles as the connection point.
        /// JigConfig2 does not touch SupportOrientation, so the value passed here stays the initial
        /// X axis.
        /// </summary>
        private State_t OnDataButtonConfig2(Point3d point, View view)
        {
            switch (State)
            {
                case State_t.PipeCenter:
                    try
                    {
                        // here we resume the point picking, because LICAD asks for just one point
                        PipeCenter = point;
                        ConPoint = PipeCenter;
                        Vector3d ConPointNormal = Vector3d.XAxis;
                        Point3d ConPoint2 = Point3d.Zero;
                        Vector3d ConPoint2Normal = Vector3d.XAxis;
                        double TrapezeZOffset = 0.0;
                        double Trapeze2ZOffset = 0.0;
                        string supportName = $"Licad4MS_{Random.Next(10000, 99999)}";

                        RunLicad(null, supportName, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConPoint2, ConPoint2Normal, PipeDiameter, TrapezeZOffset, Trapeze2ZOffset, PipeKind);//errors are handled within RunLicad
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.ShowExceptionMessage(ex);
                    }

                    // As in config 1, Done is returned even when RunLicad or building its
                    // arguments threw.
                    return State_t.Done;
            }

            // Any state other than PipeCenter ends here; the switch has no default branch.
            return State_t.Fail;
        }

        /// <summary>
        /// Same two-pick flow as config 1; it differs in the configuration number passed to LICAD
        /// and in the spring-hanger sketch drawn by JigConfig3.
        /// </summary>
        private State_t OnDataButtonConfig3(Point3d point, View view)
        {
            switch (State)
            {
                case State_t.PipeCenter:
                    PipeCenter = point;
                    return State_t.Connection1;

                case State_t.Connection1:
                    ConPoint = point;
                    try
                    {
                        Vector3d ConPointNormal = Vector3d.XAxis;
                        Point3d ConPoint2 = Point3d.Zero;
                        Vector3d ConPoint2Normal = Vector3d.XAxis;
                        double TrapezeZOffset = 0.0;
                        double Trapeze2ZOffset = 0.0;
                        string supportName = $"Licad4MS_{Random.Next(10000, 99999)}";

                        RunLicad(null, supportName, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConPoint2, ConPoint2Normal, PipeDiameter, TrapezeZOffset, Trapeze2ZOffset, PipeKind);//errors are handled within RunLicad
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.ShowExceptionMessage(ex);
                    }
                    
                    return State_t.Done;

                case State_t.Init:
                default:
                    break;
            }

            return State_t.Fail;
        }

        /// <summary>
        /// Mirrors connect1 through the pipe centre in plan and keeps only the height of connect2.
        /// Example: pipe centre (100, 200), connect1 (100, -300) and connect2 at Z 1800 give (100,
        /// 700, 1800); the plan position of connect2 is ignored.
        /// </summary>
        private Point3d NormalizeConnection2(Point3d pipeCenter, Point3d connect1, Point3d connect2)
        {
            return new Point3d(pipeCenter.X - (connect1.X - pipeCenter.X), pipeCenter.Y - (connect1.Y - pipeCenter.Y), connect2.Z);
        }

        /// <summary>
        /// Config 4 takes three picks: pipe centre, first building connection, second building
        /// connection. Only the last pick runs LICAD.
        /// </summary>
        private State_t OnDataButtonConfig4(Point3d point, View view)
        {
            switch (State)
            {
                case State_t.PipeCenter:
                    PipeCenter = point;
                    return State_t.Connection1;

                case State_t.Connection1:
                    ConPoint = point;
                    return State_t.Connection2;

                case State_t.Connection2:
                    ConPoint2 = point;
                    try
                    {
                        // Null normals here, unlike the X-axis normals of configs 1 to 3.
                        Vector3d ConPointNormal = Vector3d.Null;
                        Vector3d ConPoint2Normal = Vector3d.Null;
                        // The second connection sent to LICAD lies opposite the first one, taking
                        // only the height of the picked point.
                        Point3d normalizedConPoint2 = NormalizeConnection2(PipeCenter, ConPoint, ConPoint2);
                        double TrapezeZOffset = 0.0;
                        // Twice the plan distance between pipe centre and first connection; by
                        // position it is the value RunLicad receives as Width, while the 0.0 above
                        // lands in its Trapeze2Zoffset. Example: pipe centre (0, 0), ConPoint
                        // (300, 400) gives 2 × 500 = 1000 mm.
                        double Trapeze2ZOffset = 2 * BentleyInteropClasses.ComApp.Vector3dDistanceXY(PipeCenter - Point3d.Origin, ConPoint - Point3d.Origin);
                        string supportName = $"Licad4MS_{Random.Next(10000, 99999)}";

                        RunLicad(null, supportName, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, normalizedConPoint2, ConPoint2Normal, PipeDiameter, TrapezeZOffset, Trapeze2ZOffset, PipeKind);//errors are handled within RunLicad
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.ShowExceptionMessage(ex);
                    }
                    
                    return State_t.Done;

                case State_t.Init:
                default:
                    break;
            }

            return State_t.Fail;
        }

        /// <summary>
        /// Config 5 takes the pipe centre, then the trapeze point (state TrapezeTop), then the
        /// building connection, whose pick runs LICAD.
        /// </summary>
        private State_t OnDataButtonConfig5(Point3d point, View view)
        {
            switch (State)
            {
                case State_t.PipeCenter:
                    PipeCenter = point;
                    return State_t.TrapezeTop;

                case State_t.TrapezeTop:
                    TrapezePoint = point;
                    return State_t.Connection1;

                case State_t.Connection1:
                    ConPoint = point;
                    try
                    {
                        Vector3d ConPointNormal = Vector3d.Null;
                        // No second connection in config 5; RunLicad reads ConPoint2 and its
                        // normal only when ConfigNo is 4, so these nulls are not used there.
                        Point3d ConPoint2 = null;
                        Vector3d ConPoint2Normal = null;
                        // Vertical distance between pipe centre and trapeze point, and twice their
                        // plan distance. Example: pipe centre (0, 0, 0), trapeze point (0, -450,
                        // 1200) gives 1200 and 900.
                        var TrapezeZOffset = Abs(PipeCenter.Z - TrapezePoint.Z);
                        var Trapeze2ZOffset = 2 * BentleyInteropClasses.ComApp.Vector3dDistanceXY(PipeCenter - Point3d.Origin, TrapezePoint - Point3d.Origin);
                        string supportName = $"Licad4MS_{Random.Next(10000, 99999)}";

                        RunLicad(null, supportName, ConfigNo, PipeCenter, SupportOrientation, ConPoint, ConPointNormal, ConPoint2, ConPoint2Normal, PipeDiameter, TrapezeZOffset, Trapeze2ZOffset, PipeKind);//errors are handled within RunLicad
                    }
                    catch (Exception ex)
                    {
                        GlobalFunctions.ShowExceptionMessage(ex);
                    }
                    
                    return State_t.Done;

                case State_t.Init:
                default:
                    break;
            }

            return State_t.Fail;
        }

        /// <summary>
        /// Data-button callback. The point is converted to millimetres before dispatch, so every
        /// stored point field holds millimetres; an unexpected ConfigNo is handled as config 1.
        /// </summary>
        public void DataPoint(ref Bentley.Interop.MicroStationDGN.Point3d point, View view)
        {
            switch (ConfigNo)
            {
                case 1:
                    State = OnDataButtonConfig1(point.ToPointInMM(), view);
                    break;
                case 2:
                    State = OnDataButtonConfig2(point.ToPointInMM(), view);
                    break;
                case 3:
                    State = OnDataButtonConfig3(point.ToPointInMM(), view);
                    break;
                case 4:
                    State = OnDataButtonConfig4(point.ToPointInMM(), view);
                    break;
                case 5:
                    State = OnDataButtonConfig5(point.ToPointInMM(), view);
                    break;
                default:
                    State = OnDataButtonConfig1(point.ToPointInMM(), view);
                    break;
            }
            // Prompt runs after the state change so it asks for the next point or reports failure.
            Prompt();

            // Done and Fail both end the command through Cleanup, which also clears ActiveTool, so
            // each invocation runs LICAD at most once.
            if (State == State_t.Done || State == State_t.Fail)
            {
                Cleanup();
            }
        }

        #region Draw config

        /// <summary>
        /// Sketch for config 1: the pipe cross-section and a green rod from the top of the pipe to
        /// the connection height, built in a local frame whose pipe axis is X and then turned to
        /// orientation.
        /// </summary>
        private IEnumerable<Element> DrawConfigSketch1(Vector3d orientation, Point3d pipeCenter, Point3d point2)
        {
            // Radius of the pipe circle: a diameter of 10 mm or less, including the unset 0, is
            // replaced by 300, giving 150; 219.1 gives 109.55.
            double Rm = (Abs(PipeDiameter) <= 10 ? 300/*Dflt val*/ : PipeDiameter) / 2;

            List<Element> config = new List<Element>();

            // A full circle turned a quarter turn about Y lies in the YZ plane, a section across a
            // pipe running along local X.
            config.Add(BentleyInteropClasses.ComApp.CreateArcElement2(
                cyan,
                pipeCenter,
                Rm, Rm, BentleyInteropClasses.ComApp.Matrix3dFromVectorAndRotationAngle(Vector3d.YAxis.AsPoint3d, PI / 2),
                0, 2 * PI));
            // Only the Z of point2 is used; the jig has turned it about a vertical axis, which
            // leaves its height unchanged.
            config.Add(BentleyInteropClasses.ComApp.CreateLineElement2(
                green,
                new Point3d(pipeCenter.X, pipeCenter.Y, pipeCenter.Z + Rm),
                new Point3d(pipeCenter.X, pipeCenter.Y, point2.Z)));

            // All elements are built around pipeCenter first and turned together, so local X
            // follows orientation while the pipe centre stays in place.
            Transform3d rotation = TransformFromVectors(pipeCenter, Vector3d.XAxis, orientation);
            
            config.ForEach(el => { el.Transform(rotation); });

            return config;
        }

        /// <summary>
        /// Spring-hanger outline in the local YZ plane (X is 0), hung below topConPoint: an open U
        /// of width D2 from Z 0 down to -E + H1, and a closed rectangle of width D1 from -E + H1
        /// down to -E, all in red.
        /// </summary>
        private IEnumerable<Element> Federstütze(Point3d topConPoint, double D1, double H1, double D2, double E)
        {
            List<Point3d> lsPunkte = new List<Point3d>();

            // Points 0 to 3 form the U, 4 to 7 the rectangle; later points copy Y or Z from
            // earlier ones, so changing one entry moves its mirror too. With D1 300, D2 100, E
            // 600, H1 450 the U spans Z 0 to -150 and the rectangle Z -150 to -600.
            lsPunkte.Add(new Point3d(0, D2 / 2, 0));
            lsPunkte.Add(new Point3d(0, lsPunkte[0].Y, -E + H1));
            lsPunkte.Add(new Point3d(0, -lsPunkte[1].Y, lsPunkte[1].Z));
            lsPunkte.Add(new Point3d(0, -lsPunkte[0].Y, lsPunkte[0].Z));
            lsPunkte.Add(new Point3d(0, -D1 / 2, lsPunkte[1].Z));
            lsPunkte.Add(new Point3d(0, lsPunkte[4].Y, -E));
            lsPunkte.Add(new Point3d(0, -lsPunkte[5].Y, lsPunkte[5].Z));
            lsPunkte.Add(new Point3d(0, lsPunkte[6].Y, lsPunkte[4].Z));

            List<Element> lsLinien = new List<Element>();

            // koordinatenprojektion
            for (int i = 0; i < lsPunkte.Count; i++)
            {
                lsPunkte[i] = new Point3d(lsPunkte[i]);
                // Each local point is only shifted by topConPoint, not turned; the caller rotates
                // the result.
                lsPunkte[i] = lsPunkte[i] + topConPoint;
            }

            // Federstütze
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(red, lsPunkte[1], lsPunkte[0]));
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(red, lsPunkte[0], lsPunkte[3]));
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(red, lsPunkte[3], lsPunkte[2]));

            // Stange 1 mit Kraglänge
            for (int i = 4; i < 7; i++)
            {
                lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(red, lsPunkte[i], lsPunkte[i+1]));
            }

            // Stange 2 mit Kraglänge
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(red, lsPunkte[7], lsPunkte[4]));

            return lsLinien;
        }

        /// <summary>
        /// Pipe-saddle sketch: the pipe circle in the YZ plane plus a cyan polyline p1 to p6 from a
        /// point on the circle, down to a base at depth E and back, mirrored in Y.
        /// </summary>
        private IEnumerable<Element> Rohrlager(Point3d PipeCenter, double PipeDia, double B, double E)
        {
            double Rm = (Abs(PipeDia) <= 10 ? 300/*Dflt val*/ : PipeDia ) / 2;

            // 120° Winkel
            var WinkelMatrix = BentleyInteropClasses.ComApp.Matrix3dFromVectorAndRotationAngle(Vector3d.XAxis.AsPoint3d, BentleyInteropClasses.ComApp.Radians(120.0));
            // p1 is (0, Rm, 0) turned 120° about X, so it lies on the pipe circle; p6 mirrors it
            // in Y.
            Point3d p1 = (new Vector3d(0, Rm, 0) * WinkelMatrix).AsPoint3d;
            // p2 sits half the width B to the side, at a depth chosen so that its Y/Z ratio equals
            // tan 30°. Example: B 200 gives Y -100 and Z -100 / 0.577 ≈ -173.2.
            Point3d p2 = new Point3d(p1.X, -B / 2, -B / 2 / Tan(BentleyInteropClasses.ComApp.Radians(30.0)));
            // p3 and p4 drop to depth E below the centre; p4 and p5 mirror p3 and p2 in Y.
            Point3d p3 = new Point3d(p2.X, p2.Y, -E);
            Point3d p4 = new Point3d(p3.X, -p3.Y, p3.Z);
            Point3d p5 = new Point3d(p2.X, -p2.Y, p2.Z);
            Point3d p6 = new Point3d(p1.X, -p1.Y, p1.Z);

            // Points are computed relative to the centre and moved to PipeCenter only after all
            // mirroring is done.
            p1 += PipeCenter;
            p2 += PipeCenter;
            p3 += PipeCenter;
            p4 += PipeCenter;
            p5 += PipeCenter;
            p6 += PipeCenter;

            // Rohrlagerung
            List<Element> lsLinien = new List<Element>();

            lsLinien.Add(BentleyInteropClasses.ComApp.CreateArcElement2(
                cyan,
                PipeCenter,
                Rm, Rm, BentleyInteropClasses.ComApp.Matrix3dFromVectorAndRotationAngle(Vector3d.YAxis.AsPoint3d, PI / 2),
                0, 2 * PI));

            // Rohrschellen
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(cyan, p1, p2));
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(cyan, p2, p3));
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(cyan, p3, p4));
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(cyan, p4, p5));
            lsLinien.Add(BentleyInteropClasses.ComApp.CreateLineElement2(cyan, p5, p6));
            
            return lsLinien;
        }

        /// <summary>
        /// Config 2 sketch with fixed sizes, diameter 300, width 200, depth 600, whatever
        /// PipeDiameter holds; it is not rotated, so it stays aligned with the model X axis.
        /// </summary>
        private IEnumerable<Element> DrawConfigSketch2(Point3d point1)
        {
            return Rohrlager(point1, 300, 200, 600);
        }

        /// <summary>
        /// Config 1 inputs for the cursor position: on the first pick the connection is taken 1500
        /// mm above the cursor; on the second the stored pipe centre and the cursor are used. Any
        /// other state throws.
        /// </summary>
        private IEnumerable<Element> JigConfig1(Point3d point, View view)
        {
            Point3d PipeCenter;
            Point3d ConPoint;
            switch (State)
            {
                case State_t.PipeCenter:
                    // first pick
                    PipeCenter = point;
                    ConPoint = new Point3d(PipeCenter.X, PipeCenter.Y, PipeCenter.Z + 1500.0);
                    break;
                case State_t.Connection1:
                    // second pick
                    PipeCenter = this.PipeCenter;
                    ConPoint = (Point3d)point;
                    break;
                default:
                    throw new Exception($"unexpected state {State}");
            }

            // Z × (dx, dy, 0) is (-dy, dx, 0); normalised and negated it becomes (dy, -dx, 0) /
            // length. Example: a connection 500 mm in +Y from the pipe gives (1, 0, 0), so the
            // support keeps its local X.
            var xyOrientation = BentleyInteropClasses.ComApp.Vector3dCrossProduct(Vector3d.ZAxis, new Vector3d(ConPoint.X - PipeCenter.X, ConPoint.Y - PipeCenter.Y, 0));
            // Stored in the field, where the next data-button pick hands it to RunLicad.
            SupportOrientation = BentleyInteropClasses.ComApp.Vector3dNegate(BentleyInteropClasses.ComApp.Vector3dNormalize(xyOrientation));
            var rotation = BentleyInteropClasses.ComApp.Transform3dFromMatrix3dAndFixedPoint3d(MatrixFromVectors(Vector3d.XAxis, SupportOrientation), PipeCenter);
            // The connection point is turned about the pipe centre by the same transform before
            // drawing; the config 1 and 3 sketches then use only its height.
            ConPoint = BentleyInteropClasses.ComApp.Point3dFromTransform3dTimesPoint3d(rotation, ConPoint);
            return DrawConfigSketch1(SupportOrientation, PipeCenter, ConPoint);
        }

        /// <summary>
        /// Config 2 follows the cursor directly and neither stores a point nor changes
        /// SupportOrientation.
        /// </summary>
        private IEnumerable<Element> JigConfig2(Point3d point, View view)
        {
            Point3d PipeCenter = (Point3d)point;
            return DrawConfigSketch2(PipeCenter);
        }

        /// <summary>
        /// Config 3 sketch: a saddle 400 mm deep under the pipe and a spring hanger hung from its
        /// base, sized so the hanger reaches the connection height whenever that lies more than
        /// 1000 mm below the pipe.
        /// </summary>
        IEnumerable<Element> DrawConfigSketch3(Vector3d orientation, Point3d pipeCenter, Point3d Point2)
        {
            List<Element> lsConfig = new List<Element>();

            // erg is how far the connection lies below the pipe centre, positive when it is lower.
            double erg = -(Point2.Z - pipeCenter.Z);
            double E = 400;
            double H1 = 600.0;
            // Total drop is max(erg, 1000) and H1 is what remains below the saddle. Example: a
            // connection 1500 below gives H1 1100 and the hanger bottom at pipe Z -1500; a
            // connection above the pipe gives erg < 0 and H1 600.
            H1 = Math.Max(erg, E + H1) - E;

            lsConfig.AddRange(Rohrlager(pipeCenter, 300, 200, E));
            // The spring body gets height 0.75 × H1 and width 300 and reaches H1 below the saddle
            // base; the upper part is 100 wide.
            lsConfig.AddRange(Federstütze(new Point3d(pipeCenter.X, pipeCenter.Y, pipeCenter.Z - E), 300, H1 * 0.75, 100, H1));

            Transform3d rotation = TransformFromVectors(pipeCenter, Vector3d.XAxis, orientation);
            lsConfig.ForEach(e => { e.Transform(rotation); });

            return lsConfig;
        }

        private IEnumerable<Element> JigConfig3(Point3d point, View view)
        {
            Point3d PipeCenter;
            Point3d ConPoint;
            switch (State)
            {
                case State_t.PipeCenter:
                    // first pick
                    PipeCenter = point;
                    ConPoint = new Point3d(PipeCenter.X, PipeCenter.Y, PipeCenter.Z + 1500.0);
                    break;
                case State_t.Connection1:
                    // second pick
                    PipeCenter = this.PipeCenter;
                    ConPoint = (Point3d)point;
                    break;
                default:
                    throw new Exception($"unexpected state {State}");
            }

            var xyOrientation = BentleyInteropClasses.ComApp.Vector3dCrossProduct(Vector3d.ZAxis, new Vector3d(ConPoint.X - PipeCenter.X, ConPoint.Y - PipeCenter.Y, 0));
            SupportOrientation = BentleyInteropClasses.ComApp.Vector3dNegate(BentleyInteropClasses.ComApp.Vector3dNormalize(xyOrientation));
            var rotation = BentleyInteropClasses.ComApp.Transform3dFromMatrix3dAndFixedPoint3d(MatrixFromVectors(Vector3d.XAxis, SupportOrientation), PipeCenter);
            ConPoint = BentleyInteropClasses.ComApp.Point3dFromTransform3dTimesPoint3d(rotation, ConPoint);
            return DrawConfigSketch3(SupportOrientation, PipeCenter, ConPoint);
        }

        /// <summary>
        /// Closed rectangle outline of Width by Height in the YZ plane, in yellow, with its top
        /// edge centred on centerPoint when IsTopCenter is true. Otherwise the points are turned
        /// 180° about X, which flips Y and Z so the rectangle rises above the point. All four calls
        /// in this class pass true.
        /// </summary>
        private IEnumerable<Element> Trapeze(Point3d centerPoint, double Width, double Height, bool IsTopCenter)
        {
            Matrix3d rotation;
            List<Point3d> lsPoints;
            if (!IsTopCenter)
            {
                rotation = BentleyInteropClasses.ComApp.Matrix3dFromVectorAndRotationAngle(
                    Vector3d.XAxis.AsPoint3d,
                    BentleyInteropClasses.ComApp.Radians(180.0));
            }
            else
            {
                rotation = BentleyInteropClasses.ComApp.Matrix3dIdentity();
            }

            // Five points, the last repeating the first, so the loop below yields four lines that
            // close the outline.
            lsPoints = new List<Point3d>
            {
                ((new Vector3d(0, -Width / 2, 0) * rotation).AsPoint3d),
                ((new Vector3d(0, -Width / 2, -Height) * rotation).AsPoint3d),
                ((new Vector3d(0, Width / 2, -Height) * rotation).AsPoint3d),
                ((new Vector3d(0, Width / 2, 0) * rotation).AsPoint3d),
                ((new Vector3d(0, -Width / 2, 0) * rotation).AsPoint3d)
            };


            List<Element> lsLines = new List<Element>();

            // Each line joins consecutive points after moving them to centerPoint.
            for (int i = 1; i < lsPoints.Count; i++)
            {
                lsLines.Add(BentleyInteropClasses.ComApp.CreateLineElement2(
                    yellow,
                    (Point3d)(centerPoint + (Point3d)lsPoints[i - 1]),
                    (Point3d)(centerPoint + (Point3d)lsPoints[i])));
            }

            return lsLines;
        }

        /// <summary>
        /// Cyan clamp outline for vertical pipes: full Width at the top, straight sides down to
        /// half the height, then tapering to a third of the width at the bottom. Example: Width
        /// 1200, Height 300 gives a top at Y ±600 and a bottom edge at Y ±200.
        /// </summary>
        private IEnumerable<Element> Vertikalschelle(Point3d centerPoint, double Width, double Height)
        {
            Matrix3d rotation;
            List<Point3d> lsPoints;
            // The identity rotation leaves the points unchanged.
            rotation = BentleyInteropClasses.ComApp.Matrix3dIdentity();

            // Seven points with the first repeated at the end give six closed lines; local Z runs
            // from 0 down to -Height.
            lsPoints = new List<Point3d>
            {
                ((new Vector3d(0, -Width / 2, 0) * rotation).AsPoint3d),
                ((new Vector3d(0, -Width / 2, -Height / 2) * rotation).AsPoint3d),
                ((new Vector3d(0, -(Width/3) / 2, -Height) * rotation).AsPoint3d),
                ((new Vector3d(0, (Width/3) / 2, -Height) * rotation).AsPoint3d),
                ((new Vector3d(0, Width / 2, -Height / 2) * rotation).AsPoint3d),
                ((new Vector3d(0, Width / 2, 0) * rotation).AsPoint3d),
                ((new Vector3d(0, -Width / 2, 0) * rotation).AsPoint3d)
            };
            // Lifting by half the height centres the clamp on centerPoint: with Height 300 it
            // spans Z -150 to +150.
            Vector3d dvector = new Vector3d(0.0, 0.0, (Height / 2.0));

            List<Element> lsLines = new List<Element>();

            for (int i = 1; i < lsPoints.Count; i++)
            {
                lsLines.Add(BentleyInteropClasses.ComApp.CreateLineElement2(
                    cyan,
                    (Point3d)(centerPoint + (Point3d)lsPoints[i - 1] + dvector),
                    (Point3d)(centerPoint + (Point3d)lsPoints[i] + dvector)));
            }

            return lsLines;
        }
        /// <summary>
        /// Horizontal-pipe sketch for config 4: saddle, a yellow trapeze 600 mm below the pipe
        /// centre and two green rods from the trapeze ends up to the two connection heights. The
        /// defaults below, in millimetres, hold until the picks supply widths and heights.
        /// </summary>
        private IEnumerable<Element> DrawConfigSketch4Hori(Vector3d orientation, Point3d pipeCenter, Point3d connect1, Point3d connect2)
        {
            double B = 1200;            //Elementbreite bzw. Länge der Winkel
            double D = 300;             //Rohrdurchmesser PipeDiameter
            double E = 200;             //Höhe ab Oberkante Zwischenkonstruktion PipeCenter bis Unterkante Rohr inkl. evtl. 30 mm
            double H1 = 600;            //Trapezhöhe
            double H2 = 100;            //Dicke Elementsteg
            double H3 = 1500.0;         //Länge Stange1
            double T1 = 1500.0;         //Länge Stange2

            // Once the pipe centre is stored, the width follows the first connection's local Y
            // offset, never below the 300 mm diameter. Example: an offset of 450 gives B 900; an
            // offset of 100 gives 300.
            if (State > State_t.PipeCenter)
            {
                B = Math.Max(D, Abs(connect1.Y - pipeCenter.Y) * 2);
            }
            if (State >= State_t.Connection1)
            {
                // Rods start at the trapeze, H1 below the centre, so adding H1 makes the rod end
                // at the connection height, but not below D/2 above the centre. Example: a
                // connection 1500 above gives H3 2100 and a rod top at +1500; 100 above gives 750
                // and a top at +150.
                H3 = Math.Max(D / 2 + H1, connect1.Z - pipeCenter.Z + H1);
            }
            if (State >= State_t.Connection2)
            {
                // T1 sizes the rod on the -Y side from the second connection in the same way.
                T1 = Math.Max(D / 2 + H1, connect2.Z - pipeCenter.Z + H1);
            }

            List<Element> lsConfig = new List<Element>();

            // Arguments go in by position: Rohrlager receives width 200 (E) and depth 600 (H1), so
            // the saddle base meets the trapeze top at -H1.
            lsConfig.AddRange(Rohrlager(pipeCenter, D, E, H1));

            // The trapeze hangs H2 (100) below that level; the rods rise from its top corners at Y
            // ±B/2.
            lsConfig.AddRange(Trapeze(pipeCenter + new Vector3d(0, 0, -H1), B, H2, true));
            lsConfig.Add(BentleyInteropClasses.ComApp.CreateLineElement2(
                green,
                (Point3d)(pipeCenter + new Vector3d(0, +B / 2, -H1)),
                (Point3d)(pipeCenter + new Vector3d(0, +B / 2, -H1 + H3))));

            lsConfig.Add(BentleyInteropClasses.ComApp.CreateLineElement2(
                 green,
                 (Point3d)(pipeCenter + new Vector3d(0, -B / 2, -H1)),
                 (Point3d)(pipeCenter + new Vector3d(0, -B / 2, -H1 + T1))));

            Transform3d rotation = TransformFromVectors(pipeCenter, Vector3d.XAxis, orientation);
            lsConfig.ForEach(e => { e.Transform(rotation); });

            return lsConfig;
        }

        /// <summary>
        /// Vertical-pipe sketch for config 4: a 300 mm high clamp around the pipe centre and two
        /// green rods from the clamp top at Y ±B/2 up to the connection heights.
        /// </summary>
        private IEnumerable<Element> DrawConfigSketch4Vert(Vector3d orientation, Point3d pipeCenter, Point3d connect1, Point3d connect2)
        {
            double B = 1200;            //Elementbreite bzw. Länge der Winkel
            double D = 300;             //Rohrdurchmesser PipeDiameter
            double H2 = 300;            //Dicke Elementsteg
            double H3 = 1500.0;         //Länge Stange1
            double T1 = 1500.0;         //Länge Stange2

            if (State > State_t.PipeCenter)
            {
                B = Math.Max(D, Abs(connect1.Y - pipeCenter.Y) * 2);
            }
            if (State >= State_t.Connection1)
            {
                // These rods start at the clamp, not at a trapeze, so no H1 is added. Example: a
                // connection 1200 above gives 1200; 50 above gives 150.
                H3 = Math.Max(D / 2, connect1.Z - pipeCenter.Z);
            }
            if (State >= State_t.Connection2)
            {
                T1 = Math.Max(D / 2, connect2.Z - pipeCenter.Z);
            }

            List<Element> lsConfig = new List<Element>();


            // Clamp width equals the rod spacing B, so the rods meet its top corners at Z +H2/2.
            lsConfig.AddRange(Vertikalschelle(pipeCenter, B, H2));
            
            lsConfig.Add(((BentleyInteropClasses.ComApp.CreateLineElement2(
                 green,
                 (Point3d)(pipeCenter + new Vector3d(0, +B / 2, H2 / 2)),
                 (Point3d)(pipeCenter + new Vector3d(0, +B / 2, H3))))));
            lsConfig.Add(((BentleyInteropClasses.ComApp.CreateLineElement2(
                 green,
                 (Point3d)(pipeCenter + new Vector3d(0, -B / 2, H2 / 2)),
                 (Point3d)(pipeCenter + new Vector3d(0, -B / 2, T1))))));


            Transform3d rotation = TransformFromVectors(pipeCenter, Vector3d.XAxis, orientation);
            lsConfig.ForEach(e => { e.Transform(rotation); });

            return lsConfig;
        }

        /// <summary>
        /// Chooses the vertical or horizontal sketch from PipeKind on every redraw.
        /// </summary>
        IEnumerable<Element> DrawConfigSketch4(Vector3d orientation, Point3d Point1, Point3d Point2, Point3d Point3)
        {
            if (!IsHorizontalPipe)
                return DrawConfigSketch4Vert(orientation, Point1, Point2, Point3);
            else
                return DrawConfigSketch4Hori(orientation, Point1, Point2, Point3);
        }

        /// <summary>
        /// PipeKind holds only "H" or "V", since Set stores upper case, so false here means
        /// vertical.
        /// </summary>
        private bool IsHorizontalPipe
        {
            get
            {
                return PipeKind.Equals("H");
            }
        }

        /// <summary>
        /// Config 4 inputs per step: the cursor is the point being picked now, earlier picks come
        /// from the fields, and connections not yet picked are taken 500 mm to either side at Z
        /// 1500.
        /// </summary>
        private IEnumerable<Element> JigConfig4(Point3d point, View view)
        {
            Point3d PipeCenter;
            Point3d ConPoint;
            Point3d ConPoint2;

            switch (State)
            {
                case State_t.PipeCenter:
                    PipeCenter = (Point3d)point;
                    // Z 1500 here is an absolute height, not one relative to the pipe centre.
                    ConPoint = (Point3d)new Point3d(PipeCenter.X, PipeCenter.Y-500, 1500);
                    ConPoint2 = (Point3d)new Point3d(PipeCenter.X, PipeCenter.Y+500, 1500);
                    break;
                case State_t.Connection1:
                    PipeCenter = this.PipeCenter;
                    ConPoint = (Point3d)point;
                    ConPoint2 = (Point3d)new Point3d(PipeCenter.X, PipeCenter.Y + 500, 1500);
                    break;
                case State_t.Connection2:
                    PipeCenter = this.PipeCenter;
                    ConPoint = this.ConPoint;
                    ConPoint2 = (Point3d)point;
                    break;
                default:
                    throw new Exception($"unexpected state {State}");
            }

            // Only the first connection sets the orientation; both connections are turned by the
            // same transform before the sketch reads their local Y and Z.
            var xyOrientation = BentleyInteropClasses.ComApp.Vector3dCrossProduct(Vector3d.ZAxis, new Vector3d(ConPoint.X - PipeCenter.X, ConPoint.Y - PipeCenter.Y, 0));
            SupportOrientation = BentleyInteropClasses.ComApp.Vector3dNegate(BentleyInteropClasses.ComApp.Vector3dNormalize(xyOrientation));
            var rotation = BentleyInteropClasses.ComApp.Transform3dFromMatrix3dAndFixedPoint3d(MatrixFromVectors(Vector3d.XAxis, SupportOrientation), PipeCenter);
            ConPoint = BentleyInteropClasses.ComApp.Point3dFromTransform3dTimesPoint3d(rotation, ConPoint);
            ConPoint2 = BentleyInteropClasses.ComApp.Point3dFromTransform3dTimesPoint3d(rotation, ConPoint2);
            return DrawConfigSketch4(SupportOrientation, PipeCenter, ConPoint, ConPoint2);
        }

        /// <summary>
        /// Horizontal-pipe sketch for config 5: saddle and lower trapeze as in config 4, two side
        /// rods up to a second trapeze at the picked trapeze height, and one central rod from that
        /// trapeze up to the building connection.
        /// </summary>
        IEnumerable<Element> DrawConfigSketch5Hori(Vector3d orientation, Point3d pipeCenter, Point3d trapezTop, Point3d connect1)
        {
            double B = 1200;            //Elementbreite bzw. Länge der Winkel
            double D = 300;             //Rohrdurchmesser PipeDiameter
            double E = 200;             //Höhe ab Oberkante Zwischenkonstruktion PipeCenter bis Unterkante Rohr inkl. evtl. 30 mm
            double H1 = 600;            //Trapezhöhe
            double H2 = 100;            //Dicke Elementsteg
            double H3 = 1500.0;         //Länge Stange1
            // Until the connection is picked the central rod ends 400 mm above the upper trapeze
            // top; e.g. H3 1500 gives H4 2000.
            double H4 = H2 + H3 + 400.0;    //Länge Stange2

            if (State > State_t.PipeCenter)
            {
                B = Max(D, Abs(trapezTop.Y - pipeCenter.Y) * 2);
            }
            if (State >= State_t.TrapezeTop)
            {
                // Example: a trapeze point 1200 above the pipe gives H3 1800; the side rods end at
                // +1200 and the upper trapeze spans +1200 to +1300.
                H3 = Max(D / 2 + H1, trapezTop.Z - pipeCenter.Z + H1);
                H4 = H2 + H3 + 400.0;
            }
            if (State >= State_t.Connection1)
            {
                // The connection pick sets H4 so the central rod ends at the connection height, at
                // least D/2 above the centre.
                H4 = Math.Max(D / 2 + H1, connect1.Z - pipeCenter.Z + H1);
            }

            List<Element> lsConfig = new List<Element>();


            // Rohrlagerung
            lsConfig.AddRange(Rohrlager(pipeCenter, D, E, H1));

            // Linie (Schweiß-) Trapez
            lsConfig.AddRange(Trapeze(pipeCenter + new Vector3d(0, 0, -H1), B, H2, true));
            // Linie (Rohr-) Trapez
            lsConfig.Add(BentleyInteropClasses.ComApp.CreateLineElement2(green, (Point3d)(pipeCenter + new Vector3d(0, +B / 2, -H1)), (Point3d)(pipeCenter + new Vector3d(0, +B / 2, -H1 + H3))));
            lsConfig.Add(BentleyInteropClasses.ComApp.CreateLineElement2(green, (Point3d)(pipeCenter + new Vector3d(0, -B / 2, -H1)), (Point3d)(pipeCenter + new Vector3d(0, -B / 2, -H1 + H3))));
            // Trapez
            lsConfig.AddRange(Trapeze(pipeCenter + new Vector3d(0, 0, -H1+H3+H2), B, H2, true));
            // Stange
            lsConfig.Add(BentleyInteropClasses.ComApp.CreateLineElement2(green, (Point3d)(pipeCenter + new Vector3d(0, 0, -H1 + H3 + H2)), (Point3d)(pipeCenter + new Vector3d(0, 0, -H1 + H4))));

            Transform3d rotation = TransformFromVectors(pipeCenter, Vector3d.XAxis, orientation);
            lsConfig.ForEach(e => { e.Transform(rotation); });

            return lsConfig;
        }
        /// <summary>
        /// Vertical-pipe sketch for config 5: a 300 mm clamp, side rods up to the trapeze height,
        /// the trapeze on top of them and a central rod up to the connection.
        /// </summary>
        IEnumerable<Element> DrawConfigSketch5Vert(Vector3d orientation, Point3d pipeCenter, Point3d trapezTop, Point3d connect1)
        {
            double B = 1200;            //Elementbreite bzw. Länge der Winkel
            double D = 300;             //Rohrdurchmesser PipeDiameter
            double H2 = 100;            //Dicke Elementsteg
            double H3 = 300.0;
            double H4 = 1500.0;         //Länge Stange1
            double T1 = H2 + H4 + 400.0;    //Länge Stange2

            if (State > State_t.PipeCenter)
            {
                B = Max(D, Abs(trapezTop.Y - pipeCenter.Y) * 2);
            }
            if (State >= State_t.TrapezeTop)
            {
                // H4 is the side rod top, at least D/2 above the centre; T1 again defaults to 400
                // mm above the trapeze top.
                H4 = Max(D / 2, trapezTop.Z - pipeCenter.Z);
                T1 = H2 + H4 + 400.0;
            }
            if (State >= State_t.Connection1)
            {
                T1 = Max(D / 2, connect1.Z - pipeCenter.Z);
            }

            List<Element> lsConfig = new List<Element>();

            // Rohrschellen
            lsConfig.AddRange(Vertikalschelle(pipeCenter, B, H3));
            lsConfig.Add(BentleyInteropClasses.ComApp.CreateLineElement2(
                green,
                (Point3d)(pipeCenter + new Vector3d(0, +B / 2, H3 / 2)),
                (Point3d)(pipeCenter + new Vector3d(0, +B / 2, H4))));
            lsConfig.Add(BentleyInteropClasses.ComApp.CreateLineElement2(
                green,
                (Point3d)(pipeCenter + new Vector3d(0, -B / 2, H3 / 2)),
                (Point3d)(pipeCenter + new Vector3d(0, -B / 2, H4))));

            // The trapeze is centred H2 above the rod tops and hangs down to them, so its bottom
            // corners meet the side rods.
            lsConfig.AddRange(Trapeze(pipeCenter + new Vector3d(0, 0, H4+H2), B, H2, true));
            // Stange
            lsConfig.Add(BentleyInteropClasses.ComApp.CreateLineElement2(
                 green,
                 (Point3d)(pipeCenter + new Vector3d(0, 0, H4+H2)),
                 (Point3d)(pipeCenter + new Vector3d(0, 0, T1))));

            Transform3d rotation = TransformFromVectors(pipeCenter, Vector3d.XAxis, orientation);
            lsConfig.ForEach(e => { e.Transform(rotation); });

            return lsConfig;
        }

        IEnumerable<Element> DrawConfigSketch5(Vector3d orientation, Point3d Point1, Point3d Point2, Point3d Point3)
        {
            if (!IsHorizontalPipe)
                return DrawConfigSketch5Vert(orientation, Point1, Point2, Point3);
            else
                return DrawConfigSketch5Hori(orientation, Point1, Point2, Point3);
        }

        /// <summary>
        /// Config 5 inputs: Point2 is the trapeze point and Point3 the connection; before they are
        /// picked, Point2 lies 500 mm to -Y at absolute Z 1500 and Point3 500 mm above Point2.
        /// </summary>
        private IEnumerable<Element> JigConfig5(Point3d point, View view)
        {
            Point3d PipeCenter;
            Point3d Point2;
            Point3d Point3;

            switch (State)
            {
                case State_t.PipeCenter:
                    PipeCenter = (Point3d)point;
                    Point2 = (Point3d)new Point3d(PipeCenter.X, PipeCenter.Y - 500, 1500);
                    Point3 = (Point3d)new Point3d(PipeCenter.X, PipeCenter.Y, Point2.Z + 500);
                    break;
                case State_t.TrapezeTop:
                    PipeCenter = this.PipeCenter;
                    Point2 = (Point3d)point;
                    Point3 = (Point3d)new Point3d(PipeCenter.X, PipeCenter.Y, Point2.Z + 500);
                    break;
                case State_t.Connection1:
                    PipeCenter = this.PipeCenter;
                    Point2 = (Point3d)TrapezePoint;
                    Point3 = (Point3d)point;
                    break;
                default:
                    throw new Exception($"unexpected state {State}");
            }

            // Here the trapeze point, not the building connection, fixes the support orientation.
            var xyOrientation = BentleyInteropClasses.ComApp.Vector3dCrossProduct(Vector3d.ZAxis, new Vector3d(Point2.X - PipeCenter.X, Point2.Y - PipeCenter.Y, 0));
            SupportOrientation = BentleyInteropClasses.ComApp.Vector3dNegate(BentleyInteropClasses.ComApp.Vector3dNormalize(xyOrientation));
            var rotation = BentleyInteropClasses.ComApp.Transform3dFromMatrix3dAndFixedPoint3d(MatrixFromVectors(Vector3d.XAxis, SupportOrientation), PipeCenter);
            Point2 = BentleyInteropClasses.ComApp.Point3dFromTransform3dTimesPoint3d(rotation, Point2);
            Point3 = BentleyInteropClasses.ComApp.Point3dFromTransform3dTimesPoint3d(rotation, Point3);
            return DrawConfigSketch5(SupportOrientation, PipeCenter, Point2, Point3);
        }

        /// <summary>
        /// Cursor-motion callback: builds the sketch for ConfigNo from the cursor in millimetres,
        /// then scales, draws and disposes each element; an unexpected ConfigNo draws config 1.
        /// </summary>
        public void Dynamics(ref Bentley.Interop.MicroStationDGN.Point3d point, View view, MsdDrawingMode drawMode)
        {
            List<Element> dynamics = new List<Element>();

            switch (ConfigNo)
            {
                case 1:
                    dynamics.AddRange(JigConfig1(point.ToPointInMM(), view));
                    break;
                case 2:
                    dynamics.AddRange(JigConfig2(point.ToPointInMM(), view));
                    break;
                case 3:
                    dynamics.AddRange(JigConfig3(point.ToPointInMM(), view));
                    break;
                case 4:
                    dynamics.AddRange(JigConfig4(point.ToPointInMM(), view));
                    break;
                case 5:
                    dynamics.AddRange(JigConfig5(point.ToPointInMM(), view));
                    break;
                default:
                    dynamics.AddRange(JigConfig1(point.ToPointInMM(), view));
                    break;
            }

            double scale = UnitConverter.Millimeter2Uors;
            // Scaling about the zero point multiplies every coordinate by the millimetre-to-UOR
            // factor, turning the millimetre sketch into units of resolution in one step; each
            // element is disposed right after its redraw when it supports IDisposable.
            dynamics.ForEach(elm => { elm.ScaleAll(Origin, scale, scale, scale); elm.Redraw(drawMode); (elm as IDisposable)?.Dispose(); });
        }

        #endregion

        /// <summary>
        /// Key-ins are not handled by this command, but the MicroStation interface needs this function.
        /// </summary>
        /// <param name="Keyin">The key in string sent to MicroStation.</param>
        public void Keyin(string Keyin)
        {
        }

        /// <summary>
        /// If a user exits this DRALAVIK LICAD command, we shoult call for a cleanup.
        /// </summary>
        public void Reset()
        {
            DoResetOrCleanup();
        }

        /// <summary>
        /// While this command is active, MicroStation is not responsive for other command issued by the user, so we have to brake this ourself.
        /// Please call cleanup, after a successful exit of this DRALAVIK Licad command.
        /// </summary>
        public void Cleanup()
        {
            DoResetOrCleanup();
        }

        /// <summary>
        /// Shared by Reset and Cleanup: drops the static instance, stops the cursor sketch and
        /// returns MicroStation to its default command.
        /// </summary>
        private void DoResetOrCleanup()
        {
            // With ActiveTool cleared, later "set" key-ins through StartCommand do nothing until a
            // new instance is installed.
            ActiveTool = null;
            BentleyInteropClasses.ComApp.CommandState.StopDynamics();
            BentleyInteropClasses.ComApp.CommandState.SetDefaultCursor();
            BentleyInteropClasses.ComApp.CommandState.StartDefaultCommand();
        }

        /// <summary>
        /// Call this, to make sure that no older job still unterway.
        /// </summary>
        /// <param name="args"></param>
        public static void InstallNewInstance(string[] args)
        {
            // Argument 1 is the configuration, argument 2 the pipe kind and argument 3 the
            // diameter; a fresh instance replaces any earlier ActiveTool.
            var ConfigNo = 1;
            if (1 <= args.Length)
            {
                var value = default(int);
                if (int.TryParse(args[0], out value))
                {
                    // Non-numbers and values outside 1 to 5 give config 1. Example: "4" gives 4,
                    // "7" gives 1, "" gives 1.
                    ConfigNo = (1 <= value) && (value <= 5) ? value : 1;
                }
            }

            // ConfigNo must be set before Set is called, because Set ignores the pipe kind unless
            // the configuration is 4 or 5.
            ActiveTool = new Licad() { ConfigNo = ConfigNo };

            if (2 <= args.Length)
            {
                // An empty entry from a doubled space is ignored by Set: "4  v" sets no pipe kind
                // and the "v" in the third slot fails the diameter parse.
                ActiveTool.Set(args[1]);
            }

            // The optional third argument is the pipe diameter in mm.
            if (3 <= args.Length && double.TryParse(args[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var pipeDiameter))
            {
                ActiveTool.PipeDiameter = pipeDiameter;
            }

            // StartPrimitive hands the instance the data-point callbacks and StartDynamics enables
            // its Dynamics sketch.
            BentleyInteropClasses.ComApp.CommandState.StartPrimitive(ActiveTool, false);
            BentleyInteropClasses.ComApp.CommandState.StartDynamics();
        }

        /// <summary>
        /// This is a static entry point for support generation
        /// </summary>
        /// <param name="unparsed">All additional parameters for a LICAD instance</param>
        public static void StartCommand(string unparsed = "")
        {
            // A key-in starting with "set " in any case only changes the running instance, e.g.
            // "SET v" passes "v" to Set; with no instance it is ignored.
            if (unparsed.ToLower().StartsWith("set "))
            {
                ActiveTool?.Set(unparsed.Substring(4));
                return;
            }

            // Split on single spaces: "4 v 219.1" gives three arguments, while "" gives one empty
            // argument and thus config 1.
            string[] args = unparsed.Split(' ');

            InstallNewInstance(args);
        }

        /// <summary>
        /// Errors and warnings gathered during one LICAD run; created on demand and reset to null
        /// by Ole_Finished after reporting.
        /// </summary>
        private static List<string> LogMessages = null;

        /// <summary>
        /// Log handler for the LICAD factory: keeps messages containing "error" or "warning" in any
        /// case and drops null, empty and all other messages.
        /// </summary>
        public static void AddLogToList(string msg)
        {
            if (msg != null && msg != "")
            {
                if (msg.ToLower().Contains("error") || msg.ToLower().Contains("warning"))
                {
                    if (LogMessages == null)
                        LogMessages = new List<string>();
                    LogMessages.Add(msg);
                }
            }
        }

        /// <summary>
        /// Log handler for SupportBuilder: keeps messages beginning exactly with "SupportBuilder
        /// (Error)", and those beginning with "SupportBuilder (Warning)" unless they mention "nut"
        /// in any case; the list is created even when the message is then dropped.
        /// </summary>
        public static void AddSupportBuilderLogToList(string msg)
        {
            if (msg != null && msg != string.Empty)
            {
                if (LogMessages == null)
                    LogMessages = new List<string>();

                if (msg.StartsWith("SupportBuilder (Error)") || ((msg.StartsWith("SupportBuilder (Warning)")) && (!(msg.ToLower().Contains("nut")))))
                    LogMessages.Add(msg);
            }
        }

        /// <summary>
        /// Call back for LICAD OLE connection
        /// </summary>
        private static void Ole_Finished() 
        {
            // Reports the run: one error message listing every gathered line, or an info message
            // when none were gathered.
            bool showMessageCenter = false;
            if (LogMessages?.Count > 0)
            {
                showMessageCenter = true;
                BentleyInteropClasses.ComApp.MessageCenter.AddMessage(DRALAVIK.MicroStation.AddIn.Properties.Resources.LICAD_run_finished_with_errors,
                    string.Join(Environment.NewLine, LogMessages), MsdMessageCenterPriority.msdMessageCenterPriorityError, true);
                // Resetting here keeps the next run from reporting lines of this one.
                LogMessages = null;
            }

            if (!showMessageCenter)
            {
                BentleyInteropClasses.ComApp.MessageCenter.AddMessage(DRALAVIK.MicroStation.AddIn.Properties.Resources.LICAD_run_finished_without_error,
                    "", MsdMessageCenterPriority.msdMessageCenterPriorityInfo, false);
            }
        }

        /// <summary>
        /// With MicroStation we do not generate C code and insert this into the LICAD11.DLL.
        /// </summary>
        /// <param name="sHangerMarkNo">Hanger Number, this string sets the attribute SHangerMarkNo.</param>
        protected static void RunLicad(Element selectedElement, string sHangerMarkNo, int ConfigNo, Point3d PipeCenter, Vector3d supportOrientation, Point3d ConPoint, Vector3d ConPointNormal, Point3d ConPoint2, Vector3d ConPoint2Normal, double PipeDiameter, double Trapeze2Zoffset, double Width, string PipeKind)
        {
            // Project info is optional: a failure reading the configuration is logged and LICAD
            // runs with null.
            DRALAVIK.Support.OLE.Project.IProjectInfo infoForLicad = null;
            try
            {
                infoForLicad = Configuration.Instance?.CurrentDrawingSettings?.ProjectConfiguration?.CurrentProject;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }

            BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = "Starting LICAD...";

            try
            {
                DRALAVIK.Support.Classes.Point ConPoint2Point = null;
                DRALAVIK.Support.Classes.Vector ConPoint2NormalVector = null;
                
                // Only config 4 sends a second connection; the other configurations pass null,
                // whatever ConPoint2 holds.
                if (ConfigNo == 4)
                {
                    ConPoint2Point = ConPoint2.ToPoint();
                    ConPoint2NormalVector = new DRALAVIK.Support.Classes.Vector(ConPoint2Normal.X, ConPoint2Normal.Y, ConPoint2Normal.Z);
                }

                // Points and vectors are converted from this add-in's types to the support
                // library's types with ToPoint and ToVector.
                DRALAVIK.Support.OLE.InputParameters p = new Support.OLE.InputParameters("2020", sHangerMarkNo, "", ConfigNo, PipeCenter.ToPoint(), supportOrientation.ToVector(), ConPoint.ToPoint(), ConPointNormal.ToVector(), ConPoint2Point, ConPoint2NormalVector, PipeDiameter, Trapeze2Zoffset, Width, PipeKind, infoForLicad, "");

                // The unit switch is scoped to the build: the using block disposes the switcher
                // when the build finishes or throws.
                using (DRALAVIK.MicroStation.AddIn.Utilities.MillimeterSwitcher sw = new Utilities.MillimeterSwitcher())
                {
                    sw.SetToMillimeter();
                    DRALAVIK.Support.OLE.Licad lcd = new DRALAVIK.Support.OLE.Licad(p, DRALAVIK.LICAD.Versions.LicadV10, false);
                    // Handlers are attached to lcd, builder and factory objects created for this
                    // run, so they do not accumulate between runs.
                    lcd.ConfigNoOutOfRange += EventHandlerConfigNoOutOfRange;

                    DRALAVIK.MicroStation.Painter.SupportBuilder builder = new DRALAVIK.MicroStation.Painter.SupportBuilder();
                    // The builder scales LICAD's millimetre geometry by the same factor the sketch
                    // uses.
                    builder.ScaleFactor = UnitConverter.Millimeter2Uors;
                    builder.Log += AddSupportBuilderLogToList;
                    // UseZoomToSupport is static, so switching it off here affects every
                    // SupportBuilder from now on.
                    DRALAVIK.MicroStation.Painter.SupportBuilder.UseZoomToSupport = false;

                    DRALAVIK.Support.Interface.IFactory factory = lcd;
                    factory.Hint += EventHandlerHint;
                    factory.Log += AddLogToList;
                    factory.Exception += LicadOle_ExceptionHandler;
                    // Each support LICAD reports through NewSupport is passed to builder.Build.
                    factory.NewSupport += builder.Build;
                    factory.Build();

                    builder.Log -= AddSupportBuilderLogToList;
                    // The report follows Build so it covers the log lines of the whole run.
                    Ole_Finished();

                    BentleyInteropClasses.ComApp.MessageCenter.StatusPrompt = string.Empty;

                    try
                    {
                        factory.Exception -= GlobalFunctions.LogAndPrint;
                        DRALAVIK.Support.OLE.Project.IProjectInfo temp = lcd.GetProjectInfo();
                        // When no project was configured before the run and LICAD returns one, it
                        // is written back into the drawing settings, so later runs pass it to
                        // LICAD.
                        if (infoForLicad == null && temp != null)
                        {
                            DRALAVIK.Support.OLE.Project.ProjectConfiguration projectConfig = Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration;
                            projectConfig.CurrentProject = temp;
                            Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration = projectConfig;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in this block, for example from a missing configuration
                        // instance, is logged without ending the command.
                        GlobalFunctions.LogAndPrint(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures before or during the build show a message; the data-point handler still
                // returns Done.
                GlobalFunctions.ShowExceptionMessage("Calling Licad.GenerateSupport causes:", ex);
            }
        }

        /// <summary>
        /// Exception handler for the factory: version mismatches get a detailed message, everything
        /// else is logged.
        /// </summary>
        private static void LicadOle_ExceptionHandler(Exception e)
        {
            DRALAVIK.LICAD.Versions.UnKnownVersionException unknown = e as DRALAVIK.LICAD.Versions.UnKnownVersionException;
            if (null != unknown)
            {
                LicadOle_UnKnownVersionException(unknown);
            }
            else
            {
                GlobalFunctions.LogAndPrint(e);
            }
        }

        private static void LicadOle_UnKnownVersionException(DRALAVIK.LICAD.Versions.UnKnownVersionException uvex)
        {
            // Version of the assembly whose code called this method.
            var v = System.Reflection.Assembly.GetCallingAssembly().GetName().Version;
            // Version parts LICAD could not report are shown as "?", e.g. a known major 3 with an
            // unknown minor gives "3.?".
            string major = uvex.UnknownMajorVersion.HasValue
                ? uvex.UnknownMajorVersion.Value.ToString()
                : "?";
            string minor = uvex.UnknownMinorVersion.HasValue
                ? uvex.UnknownMinorVersion.Value.ToString()
                : "?";
            string hint = string.IsNullOrEmpty(uvex.Hint)
                ? string.Empty
                : " (" + uvex.Hint + ")";

            StringBuilder str = new StringBuilder();
            str.AppendLine(string.Format("Your DRALAVIK plugin for MicroStation has the version number {0}.{1}",
                v.Major, v.Minor));
            str.AppendLine("and the LICAD" + hint + " OLE server has version " + major + "." + minor + ".");
            str.AppendLine();
            str.AppendLine("This version is not supported by the current plugin.");
            str.AppendLine("Please look on our WEB site, if an update for this plugin is available!");

            BentleyInteropClasses.ComApp.MessageCenter.AddMessage(str.ToString(), "from DRALAVIK.MicroStation.AddIn", MsdMessageCenterPriority.msdMessageCenterPriorityError, true);
        }

        private static void EventHandlerHint(DRALAVIK.Support.Interface.Hint hint)
        {
            // Only a missing LICAD licence is reported; other hints are ignored.
            if (DRALAVIK.Support.Interface.Hint.LicadLicenseNotFound == hint)
            {
                BentleyInteropClasses.ComApp.MessageCenter.AddMessage("It seems that LICAD 10 isn't installed! - ABORTING !!!", "from DRALAVIK.MicroStation.AddIn", MsdMessageCenterPriority.msdMessageCenterPriorityError, true);
            }
        }
        
        private static void EventHandlerConfigNoOutOfRange(int configNo, DRALAVIK.Support.OLE.Licad.Align alignment)
        {
            // Logs and shows the message matching the pipe alignment LICAD reports; other
            // alignments are ignored.
            switch (alignment)
            {
                case DRALAVIK.Support.OLE.Licad.Align.Horizontal:
                    GlobalFunctions.LogAndPrint($"Function TranslateConfigNo: Config no out of range Horizontal (1 - 5)! ConfigNo = {configNo}; Return : 0");
                    BentleyInteropClasses.ComApp.MessageCenter.AddMessage(
                            DRALAVIK.MicroStation.AddIn.Properties.Resources.HorizontalPipeButConfignoNotInRange1To5,
                                "from DRALAVIK.MicroStation.AddIn", MsdMessageCenterPriority.msdMessageCenterPriorityError, true);
                    break;
                case DRALAVIK.Support.OLE.Licad.Align.Vertical:
                    GlobalFunctions.LogAndPrint($"Function TranslateConfigNo: Config no out of range Vertical (4 or 5)! ConfigNo = {configNo}; Return : 0");
                    BentleyInteropClasses.ComApp.MessageCenter.AddMessage(
                            DRALAVIK.MicroStation.AddIn.Properties.Resources.VerticalPipeButConfigNo4Or5,
                                "from DRALAVIK.MicroStation.AddIn", MsdMessageCenterPriority.msdMessageCenterPriorityError, true);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Deletes the support with the given hanger mark number.
        /// </summary>
        /// <param name="sHangerMarkNo"></param>
        public static void DelSupport(string sHangerMarkNo)
        {
            try
            {
                // A separate LICAD connection, opened with the catalog name for LicadV10 and no
                // input parameters, serves only for the deletion.
                DRALAVIK.Support.OLE.Licad lcd1 = new DRALAVIK.Support.OLE.Licad(DRALAVIK.LICAD.Versions.CatalogName4Licad(DRALAVIK.LICAD.Versions.LicadV10), null, false);
                lcd1.Delete(sHangerMarkNo, string.Empty);
            }
            catch (LicadException ex)
            {
                // Both catch branches show the exception in the same way.
                GlobalFunctions.ShowExceptionMessage(ex);
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        #region Private Types

        /// <summary>
        /// The one running command instance; InstallNewInstance replaces it and DoResetOrCleanup
        /// clears it.
        /// </summary>
        private static Licad ActiveTool = null;

        /// <summary>
        /// Zero point used as the fixed point when scaling the sketch to units of resolution.
        /// </summary>
        private static Bentley.Interop.MicroStationDGN.Point3d Origin = new Bentley.Interop.MicroStationDGN.Point3d { X = 0.0, Y = 0.0, Z = 0.0 };

        /// <summary>
        /// One shared generator for all hanger mark numbers.
        /// </summary>
        private static readonly Random Random = new Random();

        #endregion
    }
}

/*
 * Draws a live schematic preview of a pipe support while a point is being entered, as an abstract
 * base for jigs built on DrawJig. The constructor converts default millimetre sizes into drawing
 * units, fills in a configuration number from the pipe kind when none is given, and derives the
 * stand heights from that number. On each redraw WorldDraw picks one WorldDraw_ layout by pipe
 * kind and configuration number. Each layout places points in a local YZ plane with the pipe
 * centre at the origin. It builds temporary lines, plus a circle for horizontal pipes, through
 * NewCircle and NewLine, rotates them by m_RotMat, moves them to m_PipeCenterPoint, then draws and
 * disposes them.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Bricscad.PlottingServices;

using System;

using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;

using Ld = DRALAVIK.Utilities.Logging;

namespace DRALAVIK.BricsCAD.Plugin.Jig
{
    /// <summary>
    /// The protected fields below are shared state for derived jigs; WorldDraw reads them on every
    /// call, so a change is picked up at the next redraw.
    /// </summary>
    public abstract class Template : DrawJig
    {
        /// <summary>
        /// Target of the final displacement in every layout, applied after the rotation; starts at
        /// the world origin.
        /// </summary>
        protected Point3d m_PipeCenterPoint;
        /// <summary>
        /// Set to 300 mm in drawing units; half of it is the circle radius and the sideways offset
        /// of most clamp corners.
        /// </summary>
        protected double m_DrawPipeDia; // the diameter of the  part of the clamp that holds the pipe
        /// <summary>
        /// Stand height from the pipe centre: 1H, 4H, 4V, 5H and 5V end rods at +m_SupportEdim,
        /// while 2H and 3H place the clamp or spring bottom at -m_SupportEdim.
        /// </summary>
        protected double m_SupportEdim;
        /// <summary>
        /// Top of the second rod in 4H and 4V; the constructor sets it equal to m_SupportEdim, so
        /// both rods start level.
        /// </summary>
        protected double m_SupportEdim2;
        /// <summary>
        /// Top of the upper trapeze in 5H and 5V, two thirds of m_SupportEdim.
        /// </summary>
        protected double m_Trapeze2zOffset;

        /// <summary>
        /// Side of the square lug drawn only by WorldDraw_1H.
        /// </summary>
        protected double m_RectLength;
        /// <summary>
        /// Trapeze span; the rods stand at plus and minus half of it. In 4V its sign also decides
        /// which side p2 falls on.
        /// </summary>
        protected double m_width;
        protected double m_ClampBaseFoot_Height;
        protected double m_ClampBase_Height;
        protected double m_SpringSupport_Height;
        /// <summary>
        /// Set by the constructor to the Z axis for "V" and the X axis otherwise; m_BuildDir is set
        /// to the negative X axis.
        /// </summary>
        protected Vector3d m_SupportOri;
        protected Vector3d m_BuildDir;
        /// <summary>
        /// Multiplies every millimetre constant in this class; the reverse factor sits beside it
        /// for converting back.
        /// </summary>
        protected double m_scaleFactor_MM2AcadUnits;
        protected double m_scaleFactor_AcadUnits2MM;

        /// <summary>
        /// Applied before the displacement; while it is identity the preview lies in the world YZ
        /// plane with the pipe along X.
        /// </summary>
        protected Matrix3d m_RotMat = Matrix3d.Identity;
        /// <summary>
        /// Values 1 to 5 select the layout in WorldDraw; values below 1 are replaced in the
        /// constructor.
        /// </summary>
        protected int m_ConfigNo;
        /// <summary>
        /// Only an exact "V" takes the vertical branch of WorldDraw, so any other text is drawn as
        /// a horizontal pipe.
        /// </summary>
        protected string m_PipeKind;

        /// <summary>
        /// Held from the constructor; m_Dba also supplies the Database used for unit conversion.
        /// </summary>
        protected Document m_Doc;
        protected Editor m_ed;
        protected DatabaseAccess m_Dba;

        /// <summary>
        /// Prompt text taken from the resource strings.
        /// </summary>
        protected string m_JigMessage = Properties.Resources.PleaseEnterPoint;
        /// <summary>
        /// Color indices given to the ColorIndex of each kind of part through NewCircle and
        /// NewLine.
        /// </summary>
        protected int m_ClampColor = 4;
        protected int m_RodColor = 3;
        protected int m_TrapezeColor = 2;
        protected int m_SpringColor = 1;
        protected int m_LugColor = 5;

        /// <summary>
        /// Returned by EnteredPoint; holds the default origin until assigned.
        /// </summary>
        protected Point3d m_EnteredPoint;
        /// <summary>
        /// The order of steps matters: the clamp heights derive from m_DrawPipeDia, m_SupportEdim
        /// from those heights and the final configuration number, and m_Trapeze2zOffset from
        /// m_SupportEdim. dba must carry a Database because the unit factors are read from it
        /// first.
        /// </summary>
        public Template(int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor, DatabaseAccess dba)
        {
            m_ConfigNo = ConfigNo;
            m_PipeKind = PipeKind;

            m_Doc = ActiveDoc;
            m_ed = ActiveEditor;
            m_Dba = dba;
            // Every length set below depends on these factors, so they must be computed before
            // them.
            m_scaleFactor_MM2AcadUnits = UnitConverter.MM2AcadUnits(m_Dba.Database); m_scaleFactor_AcadUnits2MM = UnitConverter.AcadUnits2MM(m_Dba.Database);


            m_DrawPipeDia = 300 * m_scaleFactor_MM2AcadUnits;
            m_RectLength = 100 * m_scaleFactor_MM2AcadUnits;
            m_width = 1000 * m_scaleFactor_MM2AcadUnits;
            m_SpringSupport_Height = 300 * m_scaleFactor_MM2AcadUnits;//400 by default is too high
            m_PipeCenterPoint = Point3d.Origin;
            // Two thirds of the diameter: 200 with a factor of 1, giving a base height of 150 +
            // 200 = 350.
            m_ClampBaseFoot_Height = 2.0 / 3.0 * m_DrawPipeDia;
            m_ClampBase_Height = m_DrawPipeDia / 2 + m_ClampBaseFoot_Height;

            //Set kind of pipe and build config if needed
            if (m_ConfigNo < 1)
            {
                // Only "H" gets configuration 1; "V" and any other kind get 4.
                if (m_PipeKind.Equals("H")) m_ConfigNo = 1;
                else m_ConfigNo = 4;//Vertical config
            }

            //Set default vertical pipe support stand lenght
            if (m_ConfigNo == 2)
                m_SupportEdim = m_ClampBase_Height; //fixed clamp
            else if (m_ConfigNo == 3)
                m_SupportEdim = m_ClampBase_Height + m_SpringSupport_Height;//spring support
            else
                m_SupportEdim = 1500 * m_scaleFactor_MM2AcadUnits;

            // With a factor of 1 the branches above give 350 for configuration 2, 350 + 300 = 650
            // for configuration 3 and 1500 otherwise.
            m_SupportEdim2 = m_SupportEdim;

            // Equals compares the exact text, so "v" or "Vertical" selects the X axis.
            if (m_PipeKind.Equals("V"))
                m_SupportOri = Vector3d.ZAxis; //Vertical support stand plane
            else
                m_SupportOri = Vector3d.XAxis; //Horizontal support stand plane, the main case

            // With m_SupportEdim at 1500 this is 1000.
            m_Trapeze2zOffset = 2.0 / 3.0 * m_SupportEdim;
            m_BuildDir = -Vector3d.XAxis;
        }

        /// <summary>
        /// Exposes m_EnteredPoint read-only.
        /// </summary>
        public Point3d EnteredPoint
        {
            get
            {
                return m_EnteredPoint;
            }
        }

        /// <summary>
        /// The circle is not added to any database; the caller owns it and must dispose it, as each
        /// layout does after drawing.
        /// </summary>
        public Entity NewCircle(Point3d pt, Vector3d Normal, double Radius, int Color)
        {
            Entity tmpEnt = new Circle(pt, Normal, Radius);
            tmpEnt.ColorIndex = Color;
            return tmpEnt;
        }

        /// <summary>
        /// Same ownership as NewCircle: a bare Line that the caller draws and disposes.
        /// </summary>
        public Entity NewLine(Point3d p1, Point3d p2, int Color)
        {
            Entity tmpEnt = new Line(p1, p2);
            tmpEnt.ColorIndex = Color;
            return tmpEnt;
        }

        /// <summary>
        /// Vertical pipes have layouts 4 and 5 and fall back to 4V; other kinds have 1 to 5 and
        /// fall back to 1H. The layout's result is returned, which is false after a logged
        /// exception.
        /// </summary>
        protected override bool WorldDraw(WorldDraw draw)
        {
            if (m_PipeKind == "V")
            {
                switch (m_ConfigNo)
                {
                    case 4:
                        return WorldDraw_4V(draw);
                    case 5:
                        return WorldDraw_5V(draw);
                    default:
                        return WorldDraw_4V(draw);
                }
            }
            else
            {
                switch (m_ConfigNo)
                {
                    case 1:
                        return WorldDraw_1H(draw);
                    case 2:
                        return WorldDraw_2H(draw);
                    case 3:
                        return WorldDraw_3H(draw);
                    case 4:
                        return WorldDraw_4H(draw);
                    case 5:
                        return WorldDraw_5H(draw);
                    default:
                        return WorldDraw_1H(draw);
                }
            }
        }
        /// <summary>
        /// Draws the pipe with a rod rising from its top to a square lug that hangs at
        /// m_SupportEdim.
        /// </summary>
        protected bool WorldDraw_1H(WorldDraw draw)
        {
            try
            {
                // At 1500 and a side of 100, the lug spans z 1400 to 1500 and y -50 to 50.
                Point3d p1 = new Point3d(0, 0 - m_RectLength / 2, m_SupportEdim);
                Point3d p2 = new Point3d(0, 0 + m_RectLength / 2, m_SupportEdim);
                Point3d p3 = new Point3d(0, 0 - m_RectLength / 2, m_SupportEdim - m_RectLength);
                Point3d p4 = new Point3d(0, 0 + m_RectLength / 2, m_SupportEdim - m_RectLength);
                using (DBObjectCollection objColl = new DBObjectCollection())
                {
                    objColl.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                    objColl.Add(NewLine(p1, p2, m_LugColor));
                    objColl.Add(NewLine(p2, p4, m_LugColor));
                    objColl.Add(NewLine(p4, p3, m_LugColor));
                    objColl.Add(NewLine(p3, p1, m_LugColor));

                    // The rod runs from the pipe top (z = 150) to the lug bottom (z = 1400).
                    objColl.Add(NewLine(new Point3d(0, 0, m_DrawPipeDia / 2), new Point3d(0, 0, m_SupportEdim - m_RectLength), m_RodColor));
                    // The product applies m_RotMat first, about the local origin, and then the
                    // move to the pipe centre; swapping the factors would rotate around the world
                    // origin instead.
                    Matrix3d matTrans = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                    // Each entity is transformed, drawn and disposed in turn, so none outlives
                    // this redraw.
                    foreach (Entity ent in objColl)
                    {
                        ent.TransformBy(matTrans);
                        draw.Geometry.Draw(ent);
                        ent.Dispose();
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The jig keeps running; the failed redraw only reports false.
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// Draws a fixed clamp: an open U that leaves the circle at 45 degrees on each side and
        /// reaches down to -m_SupportEdim.
        /// </summary>
        protected bool WorldDraw_2H(WorldDraw draw)
        {
            try
            {
                // The point on the circle at 45 degrees below the right side: y = 106.07, z =
                // -106.07 for a radius of 150.
                Point3d pu = new Point3d(0, m_DrawPipeDia / 2 * Math.Cos(Math.PI / 4), -m_DrawPipeDia / 2 * Math.Sin(Math.PI / 4));
                // For configuration 2 (m_SupportEdim 350), z = -(350 - 106.07) / 3, about -81.3.
                Point3d p1 = new Point3d(0, m_DrawPipeDia / 2, -(m_SupportEdim + pu.Z) / 3);
                // The U bottom sits at -m_SupportEdim, -350 here.
                Point3d p2 = new Point3d(0, p1.Y, -m_SupportEdim);
                // The left side mirrors the right about y = 0.
                Point3d p4 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p3 = new Point3d(0, -p1.Y, p1.Z);
                Point3d pd = new Point3d(0, -pu.Y, pu.Z);
                using (DBObjectCollection objColl = new DBObjectCollection())
                {
                    objColl.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                    objColl.Add(NewLine(pu, p1, m_ClampColor));
                    objColl.Add(NewLine(p1, p2, m_ClampColor));
                    objColl.Add(NewLine(p2, p4, m_ClampColor));
                    objColl.Add(NewLine(p4, p3, m_ClampColor));
                    objColl.Add(NewLine(p3, pd, m_ClampColor));
                    Matrix3d matTrans = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                    foreach (Entity ent in objColl)
                    {
                        ent.TransformBy(matTrans);
                        draw.Geometry.Draw(ent);
                        ent.Dispose();
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// Draws a clamp on top of a spring: the clamp ends at -m_ClampBase_Height, then a narrow
        /// neck and a wider box run down to -m_SupportEdim.
        /// </summary>
        protected bool WorldDraw_3H(WorldDraw draw)
        {
            try
            {
                Point3d pu = new Point3d(0, m_DrawPipeDia / 2 * Math.Cos(Math.PI / 4), -m_DrawPipeDia / 2 * Math.Sin(Math.PI / 4));

                // With a factor of 1, z = -150 - 100 = -250; p2 below is at -350.
                Point3d p1 = new Point3d(0, m_DrawPipeDia / 2, -m_DrawPipeDia / 2 - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p2 = new Point3d(0, p1.Y, -m_ClampBase_Height);

                Point3d p4 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p3 = new Point3d(0, -p1.Y, p1.Z);

                Point3d pd = new Point3d(0, -pu.Y, pu.Z);


                // With a radius of 150 these are 112.5 and 187.5; the points below halve them
                // again to y = ±56.25 and ±93.75.
                double w1_2 = m_DrawPipeDia / 2 * 0.75;
                double w2_2 = m_DrawPipeDia / 2 * 1.25;

                // The neck is two vertical lines, 50 mm long, from the clamp bottom down to the
                // box top (z -350 to -400).
                Point3d p1_1 = new Point3d(0, w1_2 / 2, p2.Z);
                Point3d p2_1 = new Point3d(0, p1_1.Y, p1_1.Z - 50 * m_scaleFactor_MM2AcadUnits);
                Point3d p3_1 = new Point3d(0, -w1_2 / 2, p2_1.Z);
                Point3d p4_1 = new Point3d(0, p3_1.Y, p1_1.Z);


                // The box spans from the neck bottom to -m_SupportEdim, -650 for configuration 3.
                Point3d p1_2 = new Point3d(0, w2_2 / 2, p2_1.Z);
                Point3d p2_2 = new Point3d(0, p1_2.Y, -m_SupportEdim);
                Point3d p3_2 = new Point3d(0, -w2_2 / 2, p2_2.Z);
                Point3d p4_2 = new Point3d(0, p3_2.Y, p1_2.Z);


                // Disposed explicitly after the loop instead of by a using block.
                DBObjectCollection objColl = new DBObjectCollection();
                objColl.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                objColl.Add(NewLine(pu, p1, m_ClampColor));
                objColl.Add(NewLine(p1, p2, m_ClampColor));
                objColl.Add(NewLine(p2, p4, m_ClampColor));
                objColl.Add(NewLine(p4, p3, m_ClampColor));
                objColl.Add(NewLine(p3, pd, m_ClampColor));

                objColl.Add(NewLine(p1_1, p2_1, m_SpringColor));
                objColl.Add(NewLine(p3_1, p4_1, m_SpringColor));
                objColl.Add(NewLine(p4_2, p1_2, m_SpringColor));
                objColl.Add(NewLine(p1_2, p2_2, m_SpringColor));
                objColl.Add(NewLine(p2_2, p3_2, m_SpringColor));
                objColl.Add(NewLine(p3_2, p4_2, m_SpringColor));

                Matrix3d matTrans = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity ent in objColl)
                {
                    ent.TransformBy(matTrans);
                    draw.Geometry.Draw(ent);
                    ent.Dispose();
                }
                objColl.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// Draws a clamp resting on a trapeze bar, with two rods rising from the bar ends to
        /// m_SupportEdim and m_SupportEdim2.
        /// </summary>
        protected bool WorldDraw_4H(WorldDraw draw)
        {
            try
            {
                //draw part of the lower part of the pipe clamp
                Point3d pu = new Point3d(0, m_DrawPipeDia / 2 * Math.Cos(Math.PI / 4), -m_DrawPipeDia / 2 * Math.Sin(Math.PI / 4));

                // With a factor of 1 the clamp side runs from z -250 down to -450.
                Point3d p1 = new Point3d(0, m_DrawPipeDia / 2, -m_DrawPipeDia / 2 - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p2 = new Point3d(0, p1.Y, p1.Z - 200 * m_scaleFactor_MM2AcadUnits);

                Point3d p4 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p3 = new Point3d(0, -p1.Y, p1.Z);

                Point3d pd = new Point3d(0, -pu.Y, pu.Z);
                // The bar is 100 mm deep under the clamp bottom: y ±500, z -450 to -550 for a
                // width of 1000.
                Point3d p1_2 = new Point3d(0, m_width / 2, p2.Z);
                Point3d p2_2 = new Point3d(0, p1_2.Y, p1_2.Z - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p3_2 = new Point3d(0, -p2_2.Y, p2_2.Z);
                Point3d p4_2 = new Point3d(0, p3_2.Y, p1_2.Z);


                // The first rod starts at the bar's top corner p1_2 and the second at its bottom
                // corner p3_2, each going up to its own height.
                Point3d p1_1 = new Point3d(0, p1_2.Y, m_SupportEdim);
                Point3d p2_1 = new Point3d(0, p3_2.Y, m_SupportEdim2);


                DBObjectCollection objColl = new DBObjectCollection();
                objColl.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                objColl.Add(NewLine(pu, p1, m_ClampColor));
                objColl.Add(NewLine(p1, p2, m_ClampColor));
                objColl.Add(NewLine(p2, p4, m_ClampColor));
                objColl.Add(NewLine(p4, p3, m_ClampColor));
                objColl.Add(NewLine(p3, pd, m_ClampColor));

                objColl.Add(NewLine(p1_2, p2_2, m_TrapezeColor));
                objColl.Add(NewLine(p2_2, p3_2, m_TrapezeColor));
                objColl.Add(NewLine(p3_2, p4_2, m_TrapezeColor));
                objColl.Add(NewLine(p4_2, p1_2, m_TrapezeColor));

                objColl.Add(NewLine(p1_2, p1_1, m_RodColor));
                objColl.Add(NewLine(p3_2, p2_1, m_RodColor));

                Matrix3d matTrans = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity ent in objColl)
                {
                    ent.TransformBy(matTrans);
                    draw.Geometry.Draw(ent);
                    ent.Dispose();
                }
                objColl.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }
        /// <summary>
        /// Draws a vertical-pipe clamp as a closed six-sided outline in the local plane, with rods
        /// rising from its two outer corners to m_SupportEdim and m_SupportEdim2.
        /// </summary>
        protected bool WorldDraw_4V(WorldDraw draw)
        {
            try
            {
                // Gives +1 or -1 from the sign of m_width; a zero width gives 0/0, which is NaN.
                double direction = Math.Abs(m_width) / m_width;

                Point3d p1_2;
                p1_2 = new Point3d(0, this.m_width / 2.0, 0);

                Point3d p1;
                // With a diameter of 300 the outer corners drop to z = -56.25 at y = ±500.
                p1 = new Point3d(0, p1_2.Y, -0.75 * this.m_DrawPipeDia / 2.0 / 2);

                Point3d p2;
                // The inner corners sit at z = -112.5 and y = ±150; multiplying by direction keeps
                // p2 on the same side as p1_2 when m_width is negative.
                p2 = new Point3d(0, direction * this.m_DrawPipeDia / 2.0, -0.75 * this.m_DrawPipeDia / 2.0);

                Point3d p4;
                p4 = new Point3d(0, -p2.Y, p2.Z);

                Point3d p3;
                p3 = new Point3d(0, -p1.Y, p1.Z);

                Point3d pd;
                // The outline closes back to p1_2 through pd, the mirror of p1_2.
                pd = new Point3d(0, -p1_2.Y, p1_2.Z);

                Point3d p1_1;
                p1_1 = new Point3d(0, p1_2.Y, this.m_SupportEdim);

                Point3d p2_1;
                p2_1 = new Point3d(0, pd.Y, this.m_SupportEdim2);

                //Draw connections between points
                DBObjectCollection objColl = new DBObjectCollection();
                objColl.Add(NewLine(p1_2, p1, m_ClampColor));
                objColl.Add(NewLine(p1, p2, m_ClampColor));
                objColl.Add(NewLine(p2, p4, m_ClampColor));
                objColl.Add(NewLine(p4, p3, m_ClampColor));
                objColl.Add(NewLine(p3, pd, m_ClampColor));
                objColl.Add(NewLine(pd, p1_2, m_ClampColor));

                objColl.Add(NewLine(p1_2, p1_1, m_RodColor));
                objColl.Add(NewLine(pd, p2_1, m_RodColor));
                Matrix3d matTrans = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity ent in objColl)
                {
                    ent.TransformBy(matTrans);
                    draw.Geometry.Draw(ent);
                    ent.Dispose();
                }
                objColl.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// Draws the 4H clamp and lower bar, plus an upper trapeze at m_Trapeze2zOffset joined to
        /// the lower bar by two rods, and a single centre rod above.
        /// </summary>
        protected bool WorldDraw_5H(WorldDraw draw)
        {
            try
            {
                Point3d pu = new Point3d(0, m_DrawPipeDia / 2 * Math.Cos(Math.PI / 4), -m_DrawPipeDia / 2 * Math.Sin(Math.PI / 4));

                Point3d p1 = new Point3d(0, m_DrawPipeDia / 2, -m_DrawPipeDia / 2 - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p2 = new Point3d(0, p1.Y, p1.Z - 200 * m_scaleFactor_MM2AcadUnits);

                Point3d p4 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p3 = new Point3d(0, -p1.Y, p1.Z);

                Point3d pd = new Point3d(0, -pu.Y, pu.Z);
                Point3d p1_2 = new Point3d(0, m_width / 2, p2.Z);
                Point3d p2_2 = new Point3d(0, p1_2.Y, p1_2.Z - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p3_2 = new Point3d(0, -p2_2.Y, p2_2.Z);
                Point3d p4_2 = new Point3d(0, p3_2.Y, p1_2.Z);


                // The upper bar spans z 900 to 1000 at y ±500 when m_Trapeze2zOffset is 1000.
                Point3d p1_1 = new Point3d(0, p1_2.Y, m_Trapeze2zOffset);
                Point3d p2_1 = new Point3d(0, p1_1.Y, p1_1.Z - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p3_1 = new Point3d(0, -p2_1.Y, p2_1.Z);
                Point3d p4_1 = new Point3d(0, p3_1.Y, p1_1.Z);

                // The centre rod runs from the upper bar top (1000) to m_SupportEdim (1500).
                Point3d p1_3 = new Point3d(0, 0, p1_1.Z);
                Point3d p2_3 = new Point3d(0, 0, m_SupportEdim);
                DBObjectCollection objColl = new DBObjectCollection();
                objColl.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                objColl.Add(NewLine(pu, p1, m_ClampColor));
                objColl.Add(NewLine(p1, p2, m_ClampColor));
                objColl.Add(NewLine(p2, p4, m_ClampColor));
                objColl.Add(NewLine(p4, p3, m_ClampColor));
                objColl.Add(NewLine(p3, pd, m_ClampColor));

                objColl.Add(NewLine(p1_2, p2_2, m_TrapezeColor));
                objColl.Add(NewLine(p2_2, p3_2, m_TrapezeColor));
                objColl.Add(NewLine(p3_2, p4_2, m_TrapezeColor));
                objColl.Add(NewLine(p4_2, p1_2, m_TrapezeColor));
                objColl.Add(NewLine(p1_1, p2_1, m_TrapezeColor));
                objColl.Add(NewLine(p2_1, p3_1, m_TrapezeColor));
                objColl.Add(NewLine(p3_1, p4_1, m_TrapezeColor));
                objColl.Add(NewLine(p4_1, p1_1, m_TrapezeColor));

                // Side rods link the lower bar top corners (z -450) to the upper bar bottom
                // corners (z 900).
                objColl.Add(NewLine(p1_2, p2_1, m_RodColor));
                objColl.Add(NewLine(p4_2, p3_1, m_RodColor));
                objColl.Add(NewLine(p1_3, p2_3, m_RodColor));

                Matrix3d matTrans = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity ent in objColl)
                {
                    ent.TransformBy(matTrans);
                    draw.Geometry.Draw(ent);
                    ent.Dispose();
                }
                objColl.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }

        }

        /// <summary>
        /// Draws the 4V clamp outline with the 5H upper trapeze and centre rod; side rods run from
        /// the outline's outer corners at z 0 up to the upper bar bottom.
        /// </summary>
        protected bool WorldDraw_5V(WorldDraw draw)
        {
            try
            {
                Point3d p1_2 = new Point3d(0, m_width / 2, 0);
                Point3d p1 = new Point3d(0, p1_2.Y, -0.75 * m_DrawPipeDia / 2 / 2);


                // Unlike 4V, p2.Y here does not follow the sign of m_width.
                Point3d p2 = new Point3d(0, m_DrawPipeDia / 2, -0.75 * m_DrawPipeDia / 2);

                Point3d p4 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p3 = new Point3d(0, -p1.Y, p1.Z);
                Point3d pd = new Point3d(0, -p1_2.Y, p1_2.Z);

                Point3d p1_1 = new Point3d(0, p1_2.Y, m_Trapeze2zOffset);
                Point3d p2_1 = new Point3d(0, p1_1.Y, p1_1.Z - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p3_1 = new Point3d(0, -p2_1.Y, p2_1.Z);
                Point3d p4_1 = new Point3d(0, p3_1.Y, p1_1.Z);

                Point3d p1_3 = new Point3d(0, 0, p1_1.Z);
                Point3d p2_3 = new Point3d(0, 0, m_SupportEdim);


                DBObjectCollection objColl = new DBObjectCollection();
                objColl.Add(NewLine(p1_2, p1, m_ClampColor));
                objColl.Add(NewLine(p1, p2, m_ClampColor));
                objColl.Add(NewLine(p2, p4, m_ClampColor));
                objColl.Add(NewLine(p4, p3, m_ClampColor));
                objColl.Add(NewLine(p3, pd, m_ClampColor));
                objColl.Add(NewLine(pd, p1_2, m_ClampColor));

                // The centre rod goes from z 1000 to 1500, and the side rods from y ±500 at z 0 up
                // to z 900.
                objColl.Add(NewLine(p1_3, p2_3, m_RodColor));
                objColl.Add(NewLine(p1_2, p2_1, m_RodColor));
                objColl.Add(NewLine(pd, p3_1, m_RodColor));

                objColl.Add(NewLine(p1_1, p2_1, m_TrapezeColor));
                objColl.Add(NewLine(p2_1, p3_1, m_TrapezeColor));
                objColl.Add(NewLine(p3_1, p4_1, m_TrapezeColor));
                objColl.Add(NewLine(p4_1, p1_1, m_TrapezeColor));

                Matrix3d matTrans = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity ent in objColl)
                {
                    ent.TransformBy(matTrans);
                    draw.Geometry.Draw(ent);
                    ent.Dispose();
                }
                objColl.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }

        }

        /// <summary>
        /// Clears the three references to the document, editor and database access when the jig is
        /// collected.
        /// </summary>
        ~Template()
        {
            m_Dba = null;
            m_ed = null;
            m_Doc = null;
        }

        /// <summary>
        /// Exposes the stand height worked out in the constructor.
        /// </summary>
        public double SupportEdim { get => m_SupportEdim; }
    }// class  end  
}

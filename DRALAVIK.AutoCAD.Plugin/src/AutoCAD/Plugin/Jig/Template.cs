/*
 * Builds the jig preview of a pipe support in AutoCAD. The constructor turns millimetre default
 * sizes into drawing units, picks configuration 1 to 5 when none is given, and derives the support
 * heights from that configuration. On each redraw, WorldDraw picks one drawing routine by pipe
 * kind and configuration. Each routine computes points in the YZ plane around the pipe centre and
 * builds temporary circles and lines through NewCircle and NewLine. It moves them by the shared
 * rotation matrix and pipe centre point, then draws and disposes them, logging any error and
 * returning false.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System;

namespace DRALAVIK.AutoCAD.Plugin.Jig
{
    /// <summary>
    /// Holds the sizes, colours and transform shared by all support shapes. The fields are
    /// protected, so a derived class can read or change them. The drawing routines read them on
    /// every call, so a change shows on the next redraw.
    /// </summary>
    public abstract class Template : DrawJig
    {
        /// <summary>
        /// 原點定位參考(藍點)
        /// </summary>
        protected Point3d m_PipeCenterPoint;

        /// <summary>
        /// 管線徑
        /// </summary>
        protected double m_DrawPipeDia;

        /// <summary>
        /// 主構件支吊架高度(吊架高度到管中心距離)
        /// </summary>
        protected double m_SupportEdim;

        /// <summary>
        /// Top height of the second rod in 4H and 4V. The constructor sets it equal to
        /// m_SupportEdim, so both rods end level unless one of them is changed.
        /// </summary>
        protected double m_SupportEdim2;

        /// <summary>
        /// Height of the upper beam in configuration 5, two thirds of m_SupportEdim. For example,
        /// 1500 gives 1000, so that beam spans Z 900 to 1000 and the centre rod runs from 1000 to
        /// 1500.
        /// </summary>
        protected double m_Trapeze2zOffset;

        /// <summary>
        /// 支架寬(長度)
        /// </summary>
        protected double m_RectLength;

        /// <summary>
        /// model寬度
        /// </summary>
        protected double m_width;

        /// <summary>
        /// 支撐提升高度
        /// </summary>
        protected double m_ClampBaseFoot_Height;

        /// <summary>
        /// 支撐高度
        /// </summary>
        protected double m_ClampBase_Height;

        /// <summary>
        /// 彈簧高度
        /// </summary>
        protected double m_SpringSupport_Height;

        /// <summary>
        /// 座標系Z方向
        /// </summary>
        protected Vector3d m_SupportOri;

        /// <summary>
        /// 座標系X方向
        /// </summary>
        protected Vector3d m_BuildDir;

        //圖行座標旋轉矩陣(適用所有圖行)
        protected Matrix3d m_RotMat = Matrix3d.Identity;

        //全域單位換算
        protected double m_scaleFactor_MM2AcadUnits;
        /// <summary>
        /// Both factors come from UnitConverter for the active database in the constructor. Every
        /// millimetre constant in the drawing code is multiplied by m_scaleFactor_MM2AcadUnits, so
        /// with a factor of 1 the worked numbers in these comments are millimetres.
        /// </summary>
        protected double m_scaleFactor_AcadUnits2MM;

        /// <summary>
        /// Set in the constructor and read by WorldDraw to choose the routine. Values outside the
        /// handled cases fall back to 1H, or to 4V for a vertical pipe.
        /// </summary>
        protected int m_ConfigNo;
        /// <summary>
        /// Compared exactly and case-sensitively against "H" and "V", so any other text is drawn as
        /// a horizontal pipe by WorldDraw.
        /// </summary>
        protected string m_PipeKind;

        protected Document m_Doc;
        /// <summary>
        /// 點選座標管理員
        /// </summary>
        protected Editor m_ed;

        /// <summary>
        /// 資料庫
        /// </summary>
        protected DatabaseAccess m_Dba;

        protected string m_JigMessage = Properties.Resources.PleaseEnterPoint;

        /// <summary>
        /// 使用者指定位置
        /// </summary>
        protected Point3d m_EnteredPoint;

        //顏色
        protected int m_ClampColor = 4; //管箍
        /// <summary>
        /// These colour values are AutoCAD colour indices (1 red, 2 yellow, 3 green, 4 cyan, 5
        /// blue). They are applied through Entity.ColorIndex in NewCircle and NewLine.
        /// </summary>
        protected int m_RodColor = 3; //吊桿
        protected int m_TrapezeColor = 2; //橫樑
        protected int m_SpringColor = 1; //彈簧元件
        protected int m_LugColor = 5; //支承板

        /// <summary>
        /// 繪製 typical
        /// </summary>
        /// <param name="ConfigNo">組態代號 1~5(自動抓管線方向)</param>
        /// <param name="PipeKind">管線方向 H(水平)、V(垂直)</param>
        /// <param name="ActiveDoc">autocad文件</param>
        /// <param name="ActiveEditor">autocad編輯器</param>
        /// <param name="dba">autocad物件庫(資料庫服務)</param>
        public Template(int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor, DatabaseAccess dba)
        {
            m_ConfigNo = ConfigNo;
            m_PipeKind = PipeKind;

            m_Doc = ActiveDoc;
            m_ed = ActiveEditor;
            // Must be assigned before the unit factors below read m_Dba.Database.
            m_Dba = dba;

            //單位轉換
            m_scaleFactor_MM2AcadUnits = UnitConverter.MM2AcadUnits(m_Dba.Database);
            // All default sizes below are millimetre values scaled into drawing units, so the
            // preview keeps the same real size whatever units the drawing uses.
            m_scaleFactor_AcadUnits2MM = UnitConverter.AcadUnits2MM(m_Dba.Database);
            m_DrawPipeDia = 300 * m_scaleFactor_MM2AcadUnits;
            m_RectLength = 100 * m_scaleFactor_MM2AcadUnits;
            m_width = 1000 * m_scaleFactor_MM2AcadUnits;
            m_SpringSupport_Height = 300 * m_scaleFactor_MM2AcadUnits;
            m_PipeCenterPoint = Point3d.Origin;
            // Saddle sizes follow the diameter. With a factor of 1, diameter 300 gives a foot of
            // 2/3 × 300 = 200 and a clamp base height of 150 + 200 = 350.
            m_ClampBaseFoot_Height = 2 / 3.0 * m_DrawPipeDia;
            m_ClampBase_Height = (m_DrawPipeDia / 2) + m_ClampBaseFoot_Height;

            //如果沒有代號，則自行判斷組態
            if (m_ConfigNo < 1)
            {
                // A number below 1 means no configuration was given: "H" gives 1, and any other
                // kind, including "V", gives 4. Equals is called on m_PipeKind, so a null kind
                // throws here.
                if (m_PipeKind.Equals("H")) m_ConfigNo = 1;
                else m_ConfigNo = 4;
            }

            // The main height depends on the final configuration. Configuration 2 uses the clamp
            // base height (350), 3 adds the spring (350 + 300 = 650), and every other number uses
            // 1500, each scaled by the unit factor.
            if (m_ConfigNo == 2) m_SupportEdim = m_ClampBase_Height;
            else if (m_ConfigNo == 3) m_SupportEdim = m_ClampBase_Height + m_SpringSupport_Height;
            else m_SupportEdim = 1500 * m_scaleFactor_MM2AcadUnits;
            // Starts equal to the main height, so both rods in 4H and 4V reach the same top.
            m_SupportEdim2 = m_SupportEdim;

            // "V" uses Z as the support axis; any other kind uses X.
            if (m_PipeKind.Equals("V")) m_SupportOri = Vector3d.ZAxis;
            else m_SupportOri = Vector3d.XAxis;
            // Derived from the final m_SupportEdim, so this must stay after the configuration
            // branch above; 1500 gives 1000.
            m_Trapeze2zOffset = 2 / 3.0 * m_SupportEdim; //2支架圖形

            // The build direction is the negative X axis for every kind and configuration.
            m_BuildDir = -1 * Vector3d.XAxis;
        }

        /// <summary>
        /// 使用者輸入原點座標(BasePoint(3d))
        /// </summary>
        public Point3d EnteredPoint { get { return m_EnteredPoint; } }

        /// <summary>
        /// 創造圓
        /// </summary>
        /// <param name="pt">中心點</param>
        /// <param name="Normal">法向量</param>
        /// <param name="Radius">半徑</param>
        /// <param name="Color">圓顏色</param>
        /// <returns>圓線段物件</returns>
        public Entity NewCircle(Point3d pt, Vector3d Normal, double Radius, int Color)
        {
            // The new entity belongs to no database, so the caller owns it and has to dispose it,
            // as every drawing loop does after drawing.
            Entity item = new Circle(pt, Normal, Radius);
            item.ColorIndex = Color;
            return item;
        }

        /// <summary>
        /// 創立線段
        /// </summary>
        /// <param name="p1">起點</param>
        /// <param name="p2">終點</param>
        /// <param name="Color">線段顏色</param>
        /// <returns>線段物件</returns>
        public Entity NewLine(Point3d p1, Point3d p2, int Color)
        {
            // Like NewCircle, this returns an entity outside any database that the caller must
            // dispose.
            Entity item = new Line(p1, p2);
            item.ColorIndex = Color;
            return item;
        }

        /// <summary>
        /// Runs on every jig redraw. It dispatches on pipe kind first, then on configuration, and
        /// passes the routine's result back, so a failed draw reports false.
        /// </summary>
        protected override bool WorldDraw(WorldDraw draw)
        {
            // Vertical pipes only have shapes 4 and 5, and any other number falls back to 4V. The
            // == comparison on strings means a null kind is simply not "V".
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

            // Any kind other than "V" lands here. Numbers 1 to 5 map to their routines and
            // anything else to 1H.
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

        /// <summary>
        /// 1支架圖形
        /// </summary>
        /// <param name="draw"></param>
        /// <returns></returns>
        protected bool WorldDraw_1H(WorldDraw draw)
        {
            // Draws the pipe circle with a square lug above it joined by a rod. All geometry lies
            // in the plane X = 0, with the circle normal along X.
            try
            {
                // The lug square has side m_RectLength, centred on Y = 0 with its top at
                // m_SupportEdim. With 1500 and 100 it spans Y -50 to 50 and Z 1400 to 1500.
                Point3d p1 = new Point3d(0, 0 - m_RectLength / 2, m_SupportEdim);
                Point3d p2 = new Point3d(0, 0 + m_RectLength / 2, m_SupportEdim);
                Point3d p3 = new Point3d(0, 0 - m_RectLength / 2, m_SupportEdim - m_RectLength);
                Point3d p4 = new Point3d(0, 0 + m_RectLength / 2, m_SupportEdim - m_RectLength);

                using (DBObjectCollection dbocol = new DBObjectCollection())
                {
                    dbocol.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                    dbocol.Add(NewLine(p1, p2, m_LugColor));
                    dbocol.Add(NewLine(p2, p4, m_LugColor));
                    dbocol.Add(NewLine(p4, p3, m_LugColor));
                    dbocol.Add(NewLine(p3, p1, m_LugColor));
                    // The rod runs from the top of the pipe (Z = radius, 150) to the underside of
                    // the lug (1400).
                    dbocol.Add(NewLine(new Point3d(0, 0, m_DrawPipeDia / 2), new Point3d(0, 0, m_SupportEdim - m_RectLength), m_RodColor));

                    // The rotation is applied first, then the move to the pipe centre. With the
                    // defaults (identity matrix and origin) the shape is drawn as built around the
                    // world origin.
                    Matrix3d mat = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                    // Each entity is temporary: it is transformed, handed to the jig geometry,
                    // then disposed. The using block disposes the collection itself.
                    foreach (Entity o in dbocol)
                    {
                        o.TransformBy(mat);
                        draw.Geometry.Draw(o);
                        o.Dispose();
                    }
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged and turned into a false return instead of leaving
                // WorldDraw.
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// 2支架圖形
        /// </summary>
        /// <param name="draw"></param>
        /// <returns></returns>
        protected bool WorldDraw_2H(WorldDraw draw)
        {
            // Draws the pipe with a U-shaped clamp below it that reaches down to -m_SupportEdim.
            try
            {
                // p1 is the point 45 degrees below horizontal on the pipe circle. Radius 150 gives
                // 150 × 0.7071 = 106.07, so p1 = (106.07, -106.07), and p6 mirrors it at Y =
                // -106.07.
                Point3d p1 = new Point3d(0, (m_DrawPipeDia / 2 * Math.Cos(45 * Math.PI / 180.0)), (-m_DrawPipeDia / 2 * Math.Sin(45 * Math.PI / 180.0)));
                // The Z value is -(m_SupportEdim + p1.Z)/3. With configuration 2 (350) this is
                // -(350 - 106.07)/3 = -81.31.
                Point3d p2 = new Point3d(0, m_DrawPipeDia / 2, -(m_SupportEdim + p1.Z) / 3); //3(45度切線交點到吊桿3個單位)
                // p3 and p4 close the bottom at -m_SupportEdim. p4, p5 and p6 mirror p3, p2 and p1
                // across Y = 0, giving a symmetric outline.
                Point3d p3 = new Point3d(0, p2.Y, -m_SupportEdim);
                Point3d p4 = new Point3d(0, -p3.Y, p3.Z);
                Point3d p5 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p6 = new Point3d(0, -p1.Y, p1.Z);

                using (DBObjectCollection dbocol = new DBObjectCollection())
                {
                    dbocol.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                    dbocol.Add(NewLine(p1, p2, m_ClampColor));
                    dbocol.Add(NewLine(p2, p3, m_ClampColor));
                    dbocol.Add(NewLine(p3, p4, m_ClampColor));
                    dbocol.Add(NewLine(p4, p5, m_ClampColor));
                    dbocol.Add(NewLine(p5, p6, m_ClampColor));

                    Matrix3d mat = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                    foreach (Entity o in dbocol)
                    {
                        o.TransformBy(mat);
                        draw.Geometry.Draw(o);
                        o.Dispose();
                    }
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// 3支架圖形
        /// </summary>
        /// <param name="draw"></param>
        /// <returns></returns>
        protected bool WorldDraw_3H(WorldDraw draw)
        {
            // Draws the clamp with a spring under its base and a rectangular frame under the
            // spring.
            try
            {
                Point3d p1 = new Point3d(0, (m_DrawPipeDia / 2 * Math.Cos(45 * Math.PI / 180.0)), (-m_DrawPipeDia / 2 * Math.Sin(45 * Math.PI / 180.0)));
                // The clamp sides drop 100 below the pipe bottom to -250, and the base sits at
                // -m_ClampBase_Height, which is -350.
                Point3d p2 = new Point3d(0, m_DrawPipeDia / 2, -m_DrawPipeDia / 2 - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p3 = new Point3d(0, p2.Y, -m_ClampBase_Height);
                Point3d p4 = new Point3d(0, -p3.Y, p3.Z);
                Point3d p5 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p6 = new Point3d(0, -p1.Y, p1.Z);

                //主架構
                double p7_x = m_DrawPipeDia / 2 * 0.75, p7_x2 = m_DrawPipeDia / 2 * 1.25;

                // The spring is two vertical lines, 50 long, spaced 0.75 × radius apart. Radius
                // 150 puts them at Y ±56.25, running from Z -350 down to -400.
                Point3d p7 = new Point3d(0, (p7_x / 2), p3.Z);
                Point3d p8 = new Point3d(0, p7.Y, p7.Z - 50 * m_scaleFactor_MM2AcadUnits);
                Point3d p9 = new Point3d(0, -p7.Y, p8.Z);
                Point3d p10 = new Point3d(0, p9.Y, p3.Z);

                // The frame is 1.25 × radius wide (Y ±93.75). It runs from the spring bottom
                // (-400) to -m_SupportEdim, which is -650 for configuration 3.
                Point3d p11 = new Point3d(0, p7_x2 / 2, p8.Z);
                Point3d p12 = new Point3d(0, p11.Y, -m_SupportEdim);
                Point3d p13 = new Point3d(0, -p11.Y, p12.Z);
                Point3d p14 = new Point3d(0, p13.Y, p11.Z);

                DBObjectCollection dbocol = new DBObjectCollection();
                dbocol.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                dbocol.Add(NewLine(p1, p2, m_ClampColor));
                dbocol.Add(NewLine(p2, p3, m_ClampColor));
                dbocol.Add(NewLine(p3, p4, m_ClampColor));
                dbocol.Add(NewLine(p4, p5, m_ClampColor));
                dbocol.Add(NewLine(p5, p6, m_ClampColor));

                //主架構
                //彈簧
                dbocol.Add(NewLine(p7, p8, m_SpringColor));
                dbocol.Add(NewLine(p9, p10, m_SpringColor));

                //橫架
                dbocol.Add(NewLine(p14, p11, m_SpringColor));
                dbocol.Add(NewLine(p11, p12, m_SpringColor));
                dbocol.Add(NewLine(p12, p13, m_SpringColor));
                dbocol.Add(NewLine(p13, p14, m_SpringColor));

                Matrix3d mat = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity o in dbocol)
                {
                    o.TransformBy(mat);
                    draw.Geometry.Draw(o);
                    o.Dispose();
                }
                // The collection is not in a using block here, so it is disposed explicitly once
                // all its entities are drawn.
                dbocol.Dispose();
                return true;
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// 4支架圖形
        /// </summary>
        /// <param name="draw"></param>
        /// <returns></returns>
        protected bool WorldDraw_4H(WorldDraw draw)
        {
            // Draws the clamp standing on a beam, with two rods rising from the beam ends to the
            // support heights.
            try
            {
                Point3d p1 = new Point3d(0, (m_DrawPipeDia / 2 * Math.Cos(45 * Math.PI / 180.0)), (-m_DrawPipeDia / 2 * Math.Sin(45 * Math.PI / 180.0)));
                Point3d p2 = new Point3d(0, m_DrawPipeDia / 2, -m_DrawPipeDia / 2 - 100 * m_scaleFactor_MM2AcadUnits);
                // The clamp sides go 100 and 300 below the pipe bottom: with radius 150 these are
                // -250 and -450.
                Point3d p3 = new Point3d(0, p2.Y, -m_DrawPipeDia / 2 - 300 * m_scaleFactor_MM2AcadUnits);
                Point3d p4 = new Point3d(0, -p3.Y, p3.Z);
                Point3d p5 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p6 = new Point3d(0, -p1.Y, p1.Z);

                //矩形
                Point3d p7 = new Point3d(0, m_width / 2, p3.Z);
                // The beam is m_width wide and 100 deep under the clamp base: Y ±500 and Z -450 to
                // -550.
                Point3d p8 = new Point3d(0, p7.Y, p7.Z - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p9 = new Point3d(0, -p8.Y, p8.Z);
                Point3d p10 = new Point3d(0, p9.Y, p7.Z);
                //矩形(加粗)
                Point3d p11 = new Point3d(0, m_width / 2, m_SupportEdim);
                // p11 and p14 are the rod tops above the beam ends at m_SupportEdim and
                // m_SupportEdim2, both 1500 for configuration 4.
                Point3d p14 = new Point3d(0, p9.Y, m_SupportEdim2);

                DBObjectCollection dbocol = new DBObjectCollection();
                dbocol.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor));
                dbocol.Add(NewLine(p1, p2, m_ClampColor));
                dbocol.Add(NewLine(p2, p3, m_ClampColor));
                dbocol.Add(NewLine(p3, p4, m_ClampColor));
                dbocol.Add(NewLine(p4, p5, m_ClampColor));
                dbocol.Add(NewLine(p5, p6, m_ClampColor));
                dbocol.Add(NewLine(p7, p8, m_TrapezeColor));
                dbocol.Add(NewLine(p8, p9, m_TrapezeColor));
                dbocol.Add(NewLine(p9, p10, m_TrapezeColor));
                dbocol.Add(NewLine(p10, p7, m_TrapezeColor));
                // The right rod starts at the beam's top corner p7 and the left one at its bottom
                // corner p9, so the left rod also spans the beam depth.
                dbocol.Add(NewLine(p7, p11, m_RodColor));
                dbocol.Add(NewLine(p9, p14, m_RodColor));

                Matrix3d mat = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity o in dbocol)
                {
                    o.TransformBy(mat);
                    draw.Geometry.Draw(o);
                    o.Dispose();
                }
                dbocol.Dispose();
                return true;
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// Draws configuration 4 for a vertical pipe: a six-sided bracket with no pipe circle, and
        /// two rods rising from its top corners.
        /// </summary>
        protected bool WorldDraw_4V(WorldDraw draw)
        {
            try
            {
                // xx is the sign of m_width, +1 or -1, so p3 stays on the same side as p1 when the
                // width is negative.
                double xx = Math.Abs(m_width) / m_width;

                //矩形
                Point3d p1 = new Point3d(0, m_width / 2, 0);
                // With width 1000 and radius 150 the outline runs (500,0), (500,-56.25),
                // (150,-112.5). It is then mirrored to (-150,-112.5), (-500,-56.25), (-500,0) and
                // closed back to p1.
                Point3d p2 = new Point3d(0, p1.Y, -0.375 * m_DrawPipeDia / 2);
                Point3d p3 = new Point3d(0, xx * m_DrawPipeDia / 2, -0.75 * m_DrawPipeDia / 2);
                Point3d p4 = new Point3d(0, -p3.Y, p3.Z);
                Point3d p5 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p6 = new Point3d(0, -p1.Y, p1.Z);
                //矩形(加粗)
                Point3d p7 = new Point3d(0, p1.Y, m_SupportEdim);
                // The rods rise from the top corners p1 and p6 at Z = 0 up to m_SupportEdim and
                // m_SupportEdim2.
                Point3d p10 = new Point3d(0, p6.Y, m_SupportEdim2);

                DBObjectCollection dbocol = new DBObjectCollection();
                dbocol.Add(NewLine(p1, p2, m_ClampColor));
                dbocol.Add(NewLine(p2, p3, m_ClampColor));
                dbocol.Add(NewLine(p3, p4, m_ClampColor));
                dbocol.Add(NewLine(p4, p5, m_ClampColor));
                dbocol.Add(NewLine(p5, p6, m_ClampColor));
                dbocol.Add(NewLine(p6, p1, m_ClampColor));
                dbocol.Add(NewLine(p1, p7, m_RodColor));
                dbocol.Add(NewLine(p6, p10, m_RodColor));

                Matrix3d mat = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity o in dbocol)
                {
                    o.TransformBy(mat);
                    draw.Geometry.Draw(o);
                    o.Dispose();
                }
                dbocol.Dispose();
                return true;
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// 5支架圖形
        /// </summary>
        /// <param name="draw"></param>
        /// <returns></returns>
        protected bool WorldDraw_5H(WorldDraw draw)
        {
            // Draws configuration 5 for a horizontal pipe: the clamp and lower beam of 4H, a
            // second beam above them, rods joining the two beams, and one centre rod to the top.
            try
            {
                Point3d p1 = new Point3d(0, (m_DrawPipeDia / 2 * Math.Cos(45 * Math.PI / 180.0)), (-m_DrawPipeDia / 2 * Math.Sin(45 * Math.PI / 180.0)));
                Point3d p2 = new Point3d(0, m_DrawPipeDia / 2, -m_DrawPipeDia / 2 - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p3 = new Point3d(0, p2.Y, -m_DrawPipeDia / 2 - 300 * m_scaleFactor_MM2AcadUnits);
                Point3d p4 = new Point3d(0, -p3.Y, p3.Z);
                Point3d p5 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p6 = new Point3d(0, -p1.Y, p1.Z);

                //矩形
                Point3d p7 = new Point3d(0, m_width / 2, p3.Z);
                Point3d p8 = new Point3d(0, p7.Y, p7.Z - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p9 = new Point3d(0, -p8.Y, p8.Z);
                Point3d p10 = new Point3d(0, p9.Y, p7.Z);

                //矩形(加粗)
                Point3d p11 = new Point3d(0, m_width / 2, m_Trapeze2zOffset);
                // The upper beam hangs 100 below m_Trapeze2zOffset: with 1000 it spans Z 1000 to
                // 900 and Y ±500.
                Point3d p12 = new Point3d(0, p11.Y, p11.Z - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p13 = new Point3d(0, -p12.Y, p12.Z);
                Point3d p14 = new Point3d(0, p13.Y, p11.Z);

                // The centre rod runs at Y = 0 from the upper beam top to m_SupportEdim, from 1000
                // to 1500 with the defaults.
                Point3d p15 = new Point3d(0, 0, p11.Z);
                Point3d p16 = new Point3d(0, 0, m_SupportEdim);

                DBObjectCollection dbocol = new DBObjectCollection();
                dbocol.Add(NewCircle(new Point3d(0, 0, 0), Vector3d.XAxis, m_DrawPipeDia / 2, m_ClampColor)); //緊固件
                dbocol.Add(NewLine(p1, p2, m_ClampColor));
                dbocol.Add(NewLine(p2, p3, m_ClampColor));
                dbocol.Add(NewLine(p3, p4, m_ClampColor));
                dbocol.Add(NewLine(p4, p5, m_ClampColor));
                dbocol.Add(NewLine(p5, p6, m_ClampColor));

                dbocol.Add(NewLine(p7, p8, m_TrapezeColor));
                dbocol.Add(NewLine(p8, p9, m_TrapezeColor));
                dbocol.Add(NewLine(p9, p10, m_TrapezeColor));
                dbocol.Add(NewLine(p10, p7, m_TrapezeColor));

                dbocol.Add(NewLine(p11, p12, m_TrapezeColor));
                dbocol.Add(NewLine(p12, p13, m_TrapezeColor));
                dbocol.Add(NewLine(p13, p14, m_TrapezeColor));
                dbocol.Add(NewLine(p14, p11, m_TrapezeColor));

                // These rods join the lower beam's top corners p7 and p10 (Z -450) to the upper
                // beam's bottom corners p12 and p13 (Z 900).
                dbocol.Add(NewLine(p7, p12, m_RodColor)); //吊架
                dbocol.Add(NewLine(p10, p13, m_RodColor)); //吊架

                dbocol.Add(NewLine(p15, p16, m_RodColor));

                Matrix3d mat = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity o in dbocol)
                {
                    o.TransformBy(mat);
                    draw.Geometry.Draw(o);
                    o.Dispose();
                }
                dbocol.Dispose();
                return true;
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// Draws configuration 5 for a vertical pipe: the six-sided bracket of 4V, an upper beam,
        /// rods from the bracket to the beam, and a centre rod to the top.
        /// </summary>
        protected bool WorldDraw_5V(WorldDraw draw)
        {
            try
            {
                //矩形
                Point3d p1 = new Point3d(0, m_width / 2, 0);
                Point3d p2 = new Point3d(0, p1.Y, -0.375 * m_DrawPipeDia / 2);
                // The Y value here is the plain radius (150), not multiplied by the sign of
                // m_width.
                Point3d p3 = new Point3d(0, 1 * m_DrawPipeDia / 2, -0.75 * m_DrawPipeDia / 2);
                Point3d p4 = new Point3d(0, -p3.Y, p3.Z);
                Point3d p5 = new Point3d(0, -p2.Y, p2.Z);
                Point3d p6 = new Point3d(0, -p1.Y, p1.Z);
                //矩形(加粗)
                Point3d p7 = new Point3d(0, p1.Y, m_Trapeze2zOffset);
                // The upper beam matches 5H: Z 1000 down to 900 when m_SupportEdim is 1500.
                Point3d p8 = new Point3d(0, p7.Y, p7.Z - 100 * m_scaleFactor_MM2AcadUnits);
                Point3d p9 = new Point3d(0, -p8.Y, p8.Z);
                Point3d p10 = new Point3d(0, p9.Y, p7.Z);

                Point3d p11 = new Point3d(0, 0, p7.Z);
                Point3d p12 = new Point3d(0, 0, m_SupportEdim);

                DBObjectCollection dbocol = new DBObjectCollection();
                dbocol.Add(NewLine(p1, p2, m_ClampColor));
                dbocol.Add(NewLine(p2, p3, m_ClampColor));
                dbocol.Add(NewLine(p3, p4, m_ClampColor));
                dbocol.Add(NewLine(p4, p5, m_ClampColor));
                dbocol.Add(NewLine(p5, p6, m_ClampColor));
                dbocol.Add(NewLine(p6, p1, m_ClampColor));

                dbocol.Add(NewLine(p11, p12, m_RodColor));

                // The side rods run from the bracket's top corners at Z = 0 up to the beam's
                // bottom corners at Z 900.
                dbocol.Add(NewLine(p1, p8, m_RodColor));
                dbocol.Add(NewLine(p6, p9, m_RodColor));

                dbocol.Add(NewLine(p7, p8, m_TrapezeColor));
                dbocol.Add(NewLine(p8, p9, m_TrapezeColor));
                dbocol.Add(NewLine(p9, p10, m_TrapezeColor));
                dbocol.Add(NewLine(p10, p7, m_TrapezeColor));

                Matrix3d mat = Matrix3d.Displacement(m_PipeCenterPoint.GetAsVector()) * m_RotMat;

                foreach (Entity o in dbocol)
                {
                    o.TransformBy(mat);
                    draw.Geometry.Draw(o);
                    o.Dispose();
                }
                dbocol.Dispose();
                return true;
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
                return false;
            }
        }

        /// <summary>
        /// 主構件支吊架高度
        /// </summary>
        public double SupportEdim { get { return m_SupportEdim; } }

        /// <summary>
        /// Only drops the references to the document, editor and database access; nothing is
        /// disposed here. It runs on the finalizer thread whenever the garbage collector collects
        /// the jig.
        /// </summary>
        ~Template()
        {
            m_Dba = null;
            m_ed = null;
            m_Doc = null;
        }
    }
}

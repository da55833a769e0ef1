/*
 * Builds the preview for placing a pipe support in AutoCAD. The constructor fixes every size from
 * millimetre constants scaled into drawing units, and picks heights from the configuration number
 * and pipe kind. On each redraw, WorldDraw uses those two values to choose one of seven routines.
 * Each routine builds lines and a circle in the local YZ plane, around a pipe whose axis runs
 * along X. It then moves them by the shared rotation and pipe-centre fields, draws them and
 * disposes them. The entities are never added to the database.
 */
using System;
using Dravarix.Dralavik.Constructor;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using DRALAVIK.AutoCAD3D.Plugin;
using DRALAVIK.AutoCAD3D.Plugin.Properties;

namespace DRALAVIK.AutoCAD3D.Plugin.Jig
{
	#region Base plot jig

	/// <summary>
	/// Abstract base jig that holds the shared sizes, colours and document handles. WorldDraw reads
	/// m_RotMat and m_PipeCenterPoint fresh on every call, so changing them between redraws moves
	/// and turns the preview without rebuilding anything else.
	/// </summary>
	public abstract class Template : DrawJig
	{
		/// <summary>
		/// Local origin of every sketch: the pipe axis. It starts at Point3d.Origin and is applied
		/// last as a translation in each routine's moveMat.
		/// </summary>
		protected Point3d m_PipeCenterPoint;
		protected double m_DrawPipeDia;
		protected double m_SupportEdim;
		protected double m_SupportEdim2;
		protected double m_Trapeze2zOffset;
		protected double m_RectLength;
		protected double m_width;
		protected double m_ClampBaseFoot_Height;
		protected double m_ClampBase_Height;
		protected double m_SpringSupport_Height;
		/// <summary>
		/// Applied to the local geometry before the translation to m_PipeCenterPoint. Identity
		/// leaves the sketch in the YZ plane at X = 0.
		/// </summary>
		protected Matrix3d m_RotMat = Matrix3d.Identity;
		protected Vector3d m_SupportOri;
		protected Vector3d m_BuildDir;
		protected double m_scaleFactor_MM2AcadUnits;
		protected double m_scaleFactor_AcadUnits2MM;


		protected int m_ConfigNo;
		protected string m_PipeKind;
		protected string m_JigMessage = Resources.PleaseEnterPoint;

		protected Document m_Doc;
		protected Editor m_ed;
		protected Database m_Db;
		protected Transaction m_tr;

		protected Point3d m_EnteredPoint;

		// Colours

		protected int m_ClampColor = 4;
		protected int m_RodColor = 3;
		protected int m_TrapezeColor = 2;
		protected int m_SpringColor = 1;
		protected int m_LugColor = 5;

		/// <summary>
		/// PipeKind must not be null, because the constructor calls Equals on it. Every length
		/// below is a millimetre constant times m_scaleFactor_MM2AcadUnits. In a drawing where that
		/// factor is 1, the pipe diameter is 300 and the width is 1000.
		/// </summary>
		public Template( int ConfigNo, string PipeKind, Document ActiveDoc, Editor ActiveEditor, Database ActiveDb, Transaction ActiveTrans )
		{
			m_ConfigNo = ConfigNo;
			m_PipeKind = PipeKind;
			m_Doc = ActiveDoc;
			m_ed = ActiveEditor;
			m_Db = ActiveDb;
			m_tr = ActiveTrans;

			// The two factors are read from the database once and cached. Every later size in this
			// class is computed from them.
			m_scaleFactor_MM2AcadUnits = UnitConverter.MM2AcadUnits( m_Db );
			m_scaleFactor_AcadUnits2MM = UnitConverter.AcadUnits2MM( m_Db );
		
			// Calculate dimensions

			m_DrawPipeDia = 300.0 * m_scaleFactor_MM2AcadUnits;
			m_RectLength = 100.0 * m_scaleFactor_MM2AcadUnits;
			m_width = 1000.0 * m_scaleFactor_MM2AcadUnits;
			m_SpringSupport_Height = 300.0 * m_scaleFactor_MM2AcadUnits;
			m_PipeCenterPoint = Point3d.Origin;

			// The foot is two thirds of the pipe diameter. With a factor of 1: diameter 300, foot
			// 200, and clamp base 150 + 200 = 350, measured from the pipe axis.
			m_ClampBaseFoot_Height = ( 0.66666666666666663 * m_DrawPipeDia );
			m_ClampBase_Height = ( m_DrawPipeDia / 2.0 ) + m_ClampBaseFoot_Height;

			// Configuration 2 ends the support at the clamp base (350 in the mm example).
			// Configuration 3 adds the 300 spring height (650). Every other number, including 1, 4
			// and 5, uses a fixed 1500.
			if( ConfigNo == 2 )
			{
				m_SupportEdim = m_ClampBase_Height;
			}
			else if( ConfigNo == 3 )
			{
				m_SupportEdim = ( m_ClampBase_Height + m_SpringSupport_Height );
			}
			else
			{
				m_SupportEdim = ( 1500.0 * m_scaleFactor_MM2AcadUnits );
			}

			// Starts equal to m_SupportEdim. The two rods in WorldDraw_4H and WorldDraw_4V only
			// end at different heights if one of these fields is changed later.
			m_SupportEdim2 = m_SupportEdim;

			// This is an exact, case-sensitive match. Only "V" selects the Z axis; any other
			// string, including "v", falls to the X axis.
			if( m_PipeKind.Equals( "V" ) )
			{
				m_SupportOri = Vector3d.ZAxis;
			}
			else
			{
				m_SupportOri = Vector3d.XAxis;
			}

			// The second trapeze sits at two thirds of the support height. For example, it is at
			// 1000 when m_SupportEdim is 1500.
			m_Trapeze2zOffset = ( 0.66666666666666663 * m_SupportEdim );
			m_BuildDir = - Vector3d.XAxis;
        }

		#region Getters / setters

		/// <summary>
		/// Read-only here. Nothing in this class assigns m_EnteredPoint, so it returns the default
		/// point unless a derived class sets it.
		/// </summary>
		public Point3d EnteredPoint
		{
			get
			{
				return m_EnteredPoint;
			}
		}

		#endregion

		#region WorldDraw Routines

		/// <summary>
		/// Returns a new circle that is not in any database. The caller owns it and must dispose
		/// it, as each WorldDraw routine does after drawing.
		/// </summary>
		public Entity NewCircle( Point3d pt, Vector3d Normal, double Radius, int Color )
		{
			Circle circle = new Circle( pt, Normal, Radius );
			circle.ColorIndex = Color;
			return circle;
		}

		public Entity NewLine( Point3d p1, Point3d p2, int Color )
		{
			Line line = new Line( p1, p2 );
			line.ColorIndex = Color;
			return line;
		}

		/// <summary>
		/// Dispatches on pipe kind, then on configuration number. "V" supports only configurations
		/// 4 and 5, while any other kind supports 1 to 5. Unlike the constructor, this comparison
		/// uses ==.
		/// </summary>
		protected override bool WorldDraw( WorldDraw draw )
		{
			if( m_PipeKind == "V" )
			{
				switch( m_ConfigNo )
				{
					case 4:
						return WorldDraw_4V( draw );

					case 5:
						return WorldDraw_5V( draw );
				}
			}
			else
			{
				switch( m_ConfigNo )
				{
					case 1:
						return WorldDraw_1H( draw );

					case 2:
						return WorldDraw_2H( draw );

					case 3:
						return WorldDraw_3H( draw );

					case 4:
						return WorldDraw_4H( draw );

					case 5:
						return WorldDraw_5H( draw );
				}
			}

			// Reached for unsupported combinations, such as "V" with configuration 1, or any kind
			// with configuration 0 or 6.
			throw new ArgumentException( "draw" );
		}

		/// <summary>
		/// A rod from the top of the pipe up to a small square plate whose top edge is at
		/// m_SupportEdim. The pipe ring is drawn at the origin.
		/// </summary>
		protected bool WorldDraw_1H( WorldDraw draw )
		{
			try
			{
				// The square is m_RectLength wide and deep. With a factor of 1 and the 1500
				// default, Y runs from −50 to 50 and Z from 1400 to 1500.
				Point3d P4 = new Point3d( 0, 0.0 - ( m_RectLength / 2.0 ), m_SupportEdim );
				Point3d P5 = new Point3d( 0, 0.0 + ( m_RectLength / 2.0 ), m_SupportEdim );
				Point3d P6 = new Point3d( 0, 0.0 - ( m_RectLength / 2.0 ), ( m_SupportEdim - m_RectLength ) );
				Point3d P7 = new Point3d( 0, 0.0 + ( m_RectLength / 2.0 ), ( m_SupportEdim - m_RectLength ) );

				using( DBObjectCollection objs = new DBObjectCollection() )
				{
					objs.Add( NewCircle( new Point3d( 0, 0, 0 ), Vector3d.XAxis, ( m_DrawPipeDia / 2.0 ), m_ClampColor ) );//ClampBaseRing
					objs.Add( NewLine( P4, P5, m_LugColor ) );//BracketBase_Plate
					objs.Add( NewLine( P5, P7, m_LugColor ) );//Bracket_Plate_Upper
					objs.Add( NewLine( P7, P6, m_LugColor ) );//Bracket_Plate_RrLw
					objs.Add( NewLine( P6, P4, m_LugColor ) );//Bracket_Plate_Lower
					// The rod starts on the pipe surface (Z = 150 in the mm example) and stops at
					// the plate's lower edge (1400). The lines never overlap.
					objs.Add( NewLine( new Point3d( 0, 0, m_DrawPipeDia / 2.0 ), new Point3d( 0, 0, ( m_SupportEdim - m_RectLength ) ), m_RodColor ) );//Boogie

					// The product applies m_RotMat first and then the displacement, so the sketch
					// turns about the pipe axis before it is moved to the pipe centre. Swapping
					// the factors would rotate the already-moved shape about the world origin.
					Matrix3d moveMat = Matrix3d.Displacement( m_PipeCenterPoint.GetAsVector() ) * m_RotMat;

					foreach( Entity e in objs )
					{
						e.TransformBy( moveMat );
						draw.Geometry.Draw( e );
						// The preview entities only live for this one draw call. Disposing each
						// one after drawing stops them from piling up across the many redraws a
						// jig makes.
						e.Dispose();
					}
				}

				return true;
			}
			catch( System.Exception ex )
			{
				GlobalFunctions.LogAndPrint( ex );
				return false;
			}
		}

		/// <summary>
		/// A clamp ring with an open five-segment bracket below it. The bracket leaves the ring at
		/// 45° on each side and closes at depth m_SupportEdim.
		/// </summary>
		protected bool WorldDraw_2H( WorldDraw draw )
		{
			try
			{
				// Cos and sin of π/4 place P1 on the ring at 45° below the horizontal. With radius
				// 150, P1 is about (0, 106.07, −106.07).
				Point3d P1 = new Point3d( 0, ( ( m_DrawPipeDia / 2.0 ) * Math.Cos( 0.78539816339744828 ) ), ( - ( m_DrawPipeDia / 2.0 ) * Math.Sin( 0.78539816339744828 ) ) );
				// The shoulder depth comes from the support height and P1. With m_SupportEdim 350
				// (configuration 2), the depth is −(350 − 106.07) / 3 ≈ −81.31, so P2 sits just
				// above P1's height at the full radius.
				Point3d P2 = new Point3d( 0, ( m_DrawPipeDia / 2.0 ), ( ( - ( m_SupportEdim + P1.Z ) ) / 3.0 ) );
				Point3d P3 = new Point3d( 0, P2.Y, ( - m_SupportEdim ) );
				Point3d P4 = new Point3d( 0, ( - P3.Y ), P3.Z );
				Point3d P5 = new Point3d( 0, ( - P2.Y ), P2.Z );
				Point3d P6 = new Point3d( 0, ( - P1.Y ), P1.Z );

				using( DBObjectCollection objs = new DBObjectCollection() )
				{
					objs.Add( NewCircle( new Point3d( 0, 0, 0 ), Vector3d.XAxis, ( m_DrawPipeDia / 2.0 ), m_ClampColor ) );//Clamp
					objs.Add( NewLine( P1, P2, m_ClampColor ) );//ML-2
					objs.Add( NewLine( P2, P3, m_ClampColor ) );//ML-2
					objs.Add( NewLine( P3, P4, m_ClampColor ) );//ML-2
					objs.Add( NewLine( P4, P5, m_ClampColor ) );//ML-2
					objs.Add( NewLine( P5, P6, m_ClampColor ) );//ML-2

					Matrix3d moveMat = Matrix3d.Displacement( m_PipeCenterPoint.GetAsVector() ) * m_RotMat;

					foreach( Entity e in objs )
					{
						e.TransformBy( moveMat );
						draw.Geometry.Draw( e );
						e.Dispose();
					}
				}

				return true;
			}
			catch( System.Exception ex )
			{
				GlobalFunctions.LogAndPrint( ex );
				return false;
			}
		}

		/// <summary>
		/// A clamp like WorldDraw_2H, whose base ends at the clamp base height, with a spring
		/// housing hanging below it that reaches down to −m_SupportEdim.
		/// </summary>
		protected bool WorldDraw_3H( WorldDraw draw )
		{
			try
			{
				Point3d P1 = new Point3d( 0, ( ( m_DrawPipeDia / 2.0 ) * Math.Cos( 0.78539816339744828 ) ), ( - ( m_DrawPipeDia / 2.0 ) * Math.Sin( 0.78539816339744828 ) ) );
				Point3d P2 = new Point3d( 0, ( m_DrawPipeDia / 2.0 ), ( -( m_DrawPipeDia / 2.0 ) - ( 100.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P3 = new Point3d( 0, P2.Y, ( - m_ClampBase_Height ) );
				Point3d P4 = new Point3d( 0, ( - P3.Y ), P3.Z );
				Point3d P5 = new Point3d( 0, ( - P2.Y ), P2.Z );
				Point3d P6 = new Point3d( 0, ( - P1.Y ), P1.Z );

				// Both spring widths are proportional to the pipe radius. With radius 150,
				// halfspringwidth is 112.5 and springoffset is 187.5, so the inner posts sit at Y
				// = ±56.25 and the outer box at Y = ±93.75.
				double halfspringwidth = ( ( m_DrawPipeDia / 2.0 ) * 0.75 );
				double springoffset = ( ( m_DrawPipeDia / 2.0 ) * 1.25 );

				// The inner posts drop 50 mm from the clamp base. In the mm example this is from
				// −350 to −400, and the outer box then runs from −400 down to −650 in
				// configuration 3.
				Point3d P8 = new Point3d( 0, ( halfspringwidth / 2.0 ), P3.Z );
				Point3d P9 = new Point3d( 0, P8.Y, ( P8.Z - ( 50.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P10 = new Point3d( 0, ( - halfspringwidth ) / 2.0, P9.Z );
				Point3d P11 = new Point3d( 0, P10.Y, P8.Z );

				Point3d P12 = new Point3d( 0, springoffset / 2.0, P9.Z );
				Point3d P13 = new Point3d( 0, P12.Y, ( - m_SupportEdim ) );
				Point3d P14 = new Point3d( 0, ( - springoffset ) / 2.0, P13.Z );
				Point3d P15 = new Point3d( 0, P14.Y, P12.Z );

				using( DBObjectCollection objs = new DBObjectCollection() )
				{
					objs.Add( NewCircle( new Point3d( 0, 0, 0 ), Vector3d.XAxis, ( m_DrawPipeDia / 2.0 ), m_ClampColor ) );//ClampNeu
					objs.Add( NewLine( P1, P2, m_ClampColor ) );// ML-3
					objs.Add( NewLine( P2, P3, m_ClampColor ) );// ML-3
					objs.Add( NewLine( P3, P4, m_ClampColor ) );// ML-3
					objs.Add( NewLine( P4, P5, m_ClampColor ) );// ML-3
					objs.Add( NewLine( P5, P6, m_ClampColor ) );// ML-3

					objs.Add( NewLine( P8, P9, m_SpringColor ) );// ML-3
					objs.Add( NewLine( P10, P11, m_SpringColor ) );// ML-3
					objs.Add( NewLine( P15, P12, m_SpringColor ) );// ML-3
					objs.Add( NewLine( P12, P13, m_SpringColor ) );// ML-3
					objs.Add( NewLine( P13, P14, m_SpringColor ) );// ML-3
					objs.Add( NewLine( P14, P15, m_SpringColor ) );// ML-3

					Matrix3d moveMat = Matrix3d.Displacement( m_PipeCenterPoint.GetAsVector() ) * m_RotMat;

					foreach( Entity e in objs )
					{
						e.TransformBy( moveMat );
						draw.Geometry.Draw( e );
						e.Dispose();
					}
				}

				return true;
			}
			catch( System.Exception ex )
			{
				GlobalFunctions.LogAndPrint( ex );
				return false;
			}
		}

		/// <summary>
		/// A clamp whose base is 300 mm below the pipe surface, resting on a trapeze bar m_width
		/// wide. Two rods rise from the bar's top corners.
		/// </summary>
		protected bool WorldDraw_4H( WorldDraw draw )
		{
			try
			{
				Point3d P1 = new Point3d( 0, ( ( m_DrawPipeDia / 2.0 ) * Math.Cos( 0.78539816339744828 ) ), ( - ( m_DrawPipeDia / 2.0 ) * Math.Sin( 0.78539816339744828 ) ) );
				Point3d P2 = new Point3d( 0, ( m_DrawPipeDia / 2.0 ), ( -( m_DrawPipeDia / 2.0 ) - ( 100.0 * m_scaleFactor_MM2AcadUnits ) ) );
				// P3 is fixed at 300 mm below the surface, independent of the configuration. In
				// the mm example this is Z = −450.
				Point3d P3 = new Point3d( 0, P2.Y, ( -( m_DrawPipeDia / 2.0 ) - ( 300.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P4 = new Point3d( 0, ( - P3.Y ), P3.Z );
				Point3d P5 = new Point3d( 0, ( - P2.Y ), P2.Z );
				Point3d P6 = new Point3d( 0, ( - P1.Y ), P1.Z );

				// The trapeze is 100 mm deep and spans ±m_width/2. In the mm example it runs from
				// Y −500 to 500 and Z −450 to −550.
				Point3d P7 = new Point3d( 0, ( m_width / 2.0 ), P3.Z );
				Point3d P8 = new Point3d( 0, P7.Y, ( P7.Z - ( 100.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P9 = new Point3d( 0, ( - P8.Y ), P8.Z );
				Point3d P10 = new Point3d( 0, P9.Y, P7.Z );
				// The two rods use the separate heights m_SupportEdim and m_SupportEdim2. For
				// configuration 4 both start at 1500.
				Point3d P11 = new Point3d( 0, P7.Y, m_SupportEdim );
				Point3d P12 = new Point3d( 0, P9.Y, m_SupportEdim2 );

				using( DBObjectCollection objs = new DBObjectCollection() )
				{
					objs.Add( NewCircle( new Point3d( 0, 0, 0 ), Vector3d.XAxis, ( m_DrawPipeDia / 2.0 ), m_ClampColor ) );//ClampNeu
					objs.Add( NewLine( P1, P2, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P2, P3, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P3, P4, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P4, P5, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P5, P6, m_ClampColor ) );//ML-4

					objs.Add( NewLine( P7, P8, m_TrapezeColor ) );//ML-4
					objs.Add( NewLine( P8, P9, m_TrapezeColor ) );//ML-4
					objs.Add( NewLine( P9, P10, m_TrapezeColor ) );//ML-4
					objs.Add( NewLine( P10, P7, m_TrapezeColor ) );//ML-4

					objs.Add( NewLine( P7, P11, m_RodColor ) );//ML-4
					objs.Add( NewLine( P9, P12, m_RodColor ) );//ML-4

					Matrix3d moveMat = Matrix3d.Displacement( m_PipeCenterPoint.GetAsVector() ) * m_RotMat;

					foreach( Entity e in objs )
					{
						e.TransformBy( moveMat );
						draw.Geometry.Draw( e );
						e.Dispose();
					}
				}

				return true;
			}
			catch( System.Exception ex )
			{
				GlobalFunctions.LogAndPrint( ex );
				return false;
			}
		}

		/// <summary>
		/// A vertical-pipe version with no ring. A closed six-point clamp outline lies in the local
		/// plane, and rods run from its two outer points up to the support heights.
		/// </summary>
		protected bool WorldDraw_4V( WorldDraw draw )
		{
			try
			{
				// K1 is the sign of m_width: +1 for the default 1000. It keeps P7 on the same side
				// as P5 if the width is negative. A width of zero would make this 0/0.
				double K1 = ( Math.Abs( m_width ) / m_width );

				Point3d P5 = new Point3d( 0, ( m_width / 2.0 ), ( 0.0 ) );
				Point3d P6 = new Point3d( 0, P5.Y, ( -0.375 * ( m_DrawPipeDia / 2.0 ) ) );
				// The outline's lower points are scaled from the radius. With radius 150, P6 is at
				// Z −56.25 and P7 at Y 150, Z −112.5.
				Point3d P7 = new Point3d( 0, ( K1 * ( m_DrawPipeDia / 2.0 ) ), ( -0.75 * ( m_DrawPipeDia / 2.0 ) ) );
				Point3d P8 = new Point3d( 0, ( - P7.Y ), P7.Z );
				Point3d P9 = new Point3d( 0, ( - P6.Y ), P6.Z );
				Point3d P10 = new Point3d( 0, ( - P5.Y ), P5.Z );
				Point3d P11 = new Point3d( 0, P5.Y, ( m_SupportEdim ) );
				Point3d P12 = new Point3d( 0, P10.Y, ( m_SupportEdim2 ) );

				using( DBObjectCollection objs = new DBObjectCollection() )
				{
					objs.Add( NewLine( P5, P6, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P6, P7, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P7, P8, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P8, P9, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P9, P10, m_ClampColor ) );//ML-4
					objs.Add( NewLine( P10, P5, m_ClampColor ) );//ML-4

					objs.Add( NewLine( P5, P11, m_RodColor ) );//ML-4
					objs.Add( NewLine( P10, P12, m_RodColor ) );//ML-4

					Matrix3d moveMat = Matrix3d.Displacement( m_PipeCenterPoint.GetAsVector() ) * m_RotMat;

					foreach( Entity e in objs )
					{
						e.TransformBy( moveMat );
						draw.Geometry.Draw( e );
						e.Dispose();
					}
				}

				return true;
			}
			catch( System.Exception ex )
			{
				GlobalFunctions.LogAndPrint( ex );
				return false;
			}
		}

		/// <summary>
		/// Like WorldDraw_4H, but with a second trapeze above the pipe, tied to the lower bar by
		/// two rods, and one central rod rising to m_SupportEdim.
		/// </summary>
		protected bool WorldDraw_5H( WorldDraw draw )
		{
			try
			{
				Point3d P1 = new Point3d( 0, ( ( m_DrawPipeDia / 2.0 ) * Math.Cos( 0.78539816339744828 ) ), ( - ( m_DrawPipeDia / 2.0 ) * Math.Sin( 0.78539816339744828 ) ) );
				Point3d P2 = new Point3d( 0, ( m_DrawPipeDia / 2.0 ), ( -( m_DrawPipeDia / 2.0 ) - ( 100.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P3 = new Point3d( 0, P2.Y, ( -( m_DrawPipeDia / 2.0 ) - ( 300.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P4 = new Point3d( 0, ( - P3.Y ), P3.Z );
				Point3d P5 = new Point3d( 0, ( - P2.Y ), P2.Z );
				Point3d P6 = new Point3d( 0, ( - P1.Y ), P1.Z );

				Point3d P8 = new Point3d( 0, ( m_width / 2.0 ), P3.Z );
				Point3d P9 = new Point3d( 0, P8.Y, ( P8.Z - ( 100.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P10 = new Point3d( 0, ( - P9.Y ), P9.Z );
				Point3d P11 = new Point3d( 0, P10.Y, P8.Z );

				// The upper trapeze's top edge is at m_Trapeze2zOffset, and the bar is 100 mm
				// deep. With the 1500 default it spans Z 1000 to 900.
				Point3d P13 = new Point3d( 0, ( m_width / 2.0 ), m_Trapeze2zOffset );
				Point3d P14 = new Point3d( 0, P13.Y, ( P13.Z - ( 100.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P15 = new Point3d( 0, ( - P14.Y ), P14.Z );
				Point3d P16 = new Point3d( 0, P15.Y, P13.Z );

				// The central rod starts at the upper trapeze's top edge (Z 1000 in the example)
				// and ends at m_SupportEdim (1500).
				Point3d P18 = new Point3d( 0, 0.0, P13.Z );
				Point3d P19 = new Point3d( 0, 0.0, m_SupportEdim );

				using( DBObjectCollection objs = new DBObjectCollection() )
				{
					objs.Add( NewCircle( new Point3d( 0, 0, 0 ), Vector3d.XAxis, ( m_DrawPipeDia / 2.0 ), m_ClampColor ) );//ClampNeu
					objs.Add( NewLine( P1, P2, m_ClampColor ) );//ML5
					objs.Add( NewLine( P2, P3, m_ClampColor ) );//ML5
					objs.Add( NewLine( P3, P4, m_ClampColor ) );//ML5
					objs.Add( NewLine( P4, P5, m_ClampColor ) );//ML5
					objs.Add( NewLine( P5, P6, m_ClampColor ) );//ML5

					objs.Add( NewLine( P8, P9, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P9, P10, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P10, P11, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P11, P8, m_TrapezeColor ) );//ML5

					objs.Add( NewLine( P13, P14, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P14, P15, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P15, P16, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P16, P13, m_TrapezeColor ) );//ML5

					// These rods join the lower bar's top corners to the upper bar's bottom
					// corners. The two bars share the same ±m_width/2 span, so the rods are
					// vertical in the local frame.
					objs.Add( NewLine( P8, P14, m_RodColor ) );//ML5
					objs.Add( NewLine( P11, P15, m_RodColor ) );//ML5
					objs.Add( NewLine( P18, P19, m_RodColor ) );//ML5

					Matrix3d moveMat = Matrix3d.Displacement( m_PipeCenterPoint.GetAsVector() ) * m_RotMat;

					foreach( Entity e in objs )
					{
						e.TransformBy( moveMat );
						draw.Geometry.Draw( e );
						e.Dispose();
					}
				}

				return true;
			}
			catch( System.Exception ex )
			{
				GlobalFunctions.LogAndPrint( ex );
				return false;
			}
		}

		/// <summary>
		/// Vertical-pipe counterpart of WorldDraw_5H. It draws the closed clamp outline from
		/// WorldDraw_4V, one trapeze at m_Trapeze2zOffset and a central rod, but no ring.
		/// </summary>
		protected bool WorldDraw_5V( WorldDraw draw )
		{
			try
			{
				Point3d P1 = new Point3d( 0, ( m_width / 2.0 ), ( 0.0 ) );
				Point3d P2 = new Point3d( 0, P1.Y, ( -0.375 * ( m_DrawPipeDia / 2.0 ) ) );
				Point3d P3 = new Point3d( 0, ( m_DrawPipeDia / 2.0 ), ( -0.75 * ( m_DrawPipeDia / 2.0 ) ) );
				Point3d P4 = new Point3d( 0, ( - P3.Y ), P3.Z );
				Point3d P5 = new Point3d( 0, ( - P2.Y ), P2.Z );
				Point3d P6 = new Point3d( 0, ( - P1.Y ), P1.Z );

				// The trapeze takes its Y span from P1, which is m_width/2. This keeps the rods
				// from the outline corners P1 and P6 vertical up to the trapeze's lower edge.
				Point3d P7 = new Point3d( 0, P1.Y, m_Trapeze2zOffset );
				Point3d P8 = new Point3d( 0, P7.Y, ( P7.Z - ( 100.0 * m_scaleFactor_MM2AcadUnits ) ) );
				Point3d P9 = new Point3d( 0, ( - P8.Y ), P8.Z );
				Point3d P10 = new Point3d( 0, P9.Y, P7.Z );

				Point3d P11 = new Point3d( 0, 0.0, P7.Z );
				Point3d P12 = new Point3d( 0, 0.0, m_SupportEdim );

				using( DBObjectCollection objs = new DBObjectCollection() )
				{
					objs.Add( NewLine( P1, P2, m_ClampColor ) );//ML5
					objs.Add( NewLine( P2, P3, m_ClampColor ) );//ML5
					objs.Add( NewLine( P3, P4, m_ClampColor ) );//ML5
					objs.Add( NewLine( P4, P5, m_ClampColor ) );//ML5
					objs.Add( NewLine( P5, P6, m_ClampColor ) );//ML5
					objs.Add( NewLine( P6, P1, m_ClampColor ) );//ML5

					// The central rod runs from the trapeze top (Z 1000 with the 1500 default) to
					// m_SupportEdim.
					objs.Add( NewLine( P11, P12, m_RodColor ) );//ML5
					objs.Add( NewLine( P1, P8, m_RodColor ) );//ML5
					objs.Add( NewLine( P6, P9, m_RodColor ) );//ML5

					objs.Add( NewLine( P7, P8, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P8, P9, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P9, P10, m_TrapezeColor ) );//ML5
					objs.Add( NewLine( P10, P7, m_TrapezeColor ) );//ML5

					Matrix3d moveMat = Matrix3d.Displacement( m_PipeCenterPoint.GetAsVector() ) * m_RotMat;

					foreach( Entity e in objs )
					{
						e.TransformBy( moveMat );
						draw.Geometry.Draw( e );
						e.Dispose();
					}
				}

				return true;
			}
			catch( System.Exception ex )
			{
				GlobalFunctions.LogAndPrint( ex );
				return false;
			}
		}

		#endregion

		#region Destructor

		/// <summary>
		/// Clears the four document, editor, database and transaction references. It does not
		/// dispose or commit the transaction passed to the constructor.
		/// </summary>
		~Template()
		{
			m_tr = null;
			m_Db = null;
			m_ed = null;
			m_Doc = null;
		}

		#endregion

		#region Other

		/// <summary>
		/// This is the height chosen in the constructor from the configuration number. It is 350,
		/// 650 or 1500 in a drawing whose factor is 1.
		/// </summary>
		public double SupportEdim
		{
			get
			{
				return m_SupportEdim;
			}
		}

		#endregion
	}

	#endregion
}

/*
 * Produces 2D drawing entities from a 3D solid by hidden-line removal along one of six
 * axis-aligned directions. The constructor first makes sure the HLR services module is loaded. A
 * static flag means this succeeds at most once per process. MakeFlat then rotates a copy of the
 * solid so the chosen view looks along -Z, runs the HLR engine on that copy and appends clones of
 * the visible result curves to the caller's list. ViewDirection is set by each MakeFlat call and
 * read by the two private vector properties, so they reflect the most recent call. After Dispose,
 * MakeFlat throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.HLR;
using Autodesk.AutoCAD.Runtime;

using DRALAVIK.AutoCAD.Painter.Interface2D;

using static DRALAVIK.AutoCAD.Painter.Utilities;

namespace DRALAVIK.AutoCAD.Painter
{
    public class Flat2D : IDisposable
    {
        #region *** enum ***
        /// <summary>
        /// Six axis-aligned views; each maps to a view vector and an up vector in the two
        /// properties below.
        /// </summary>
        public enum Projection { Front, Back, Left, Right, Up, Down }
        #endregion
        #region *** private ***
        #region *** properties ***
        /// <summary>
        /// Integer form of ErrorStatus.OK, compared against the int status that the engine's run
        /// returns.
        /// </summary>
        private int ErrorStatus_OK => (int)Autodesk.AutoCAD.Runtime.ErrorStatus.OK;
        public Projection ViewDirection { get; private set; }
        /// <summary>
        /// Direction looked along for the current ViewDirection, e.g. Front gives -Y and Down gives
        /// +Z; an enum value outside the six throws ArgumentException.
        /// </summary>
        private Vector3d ViewDirectionVector
        {
            get
            {
                var result = ViewDirection switch
                {
                    Projection.Front => Vector3d.YAxis.Negate(),
                    Projection.Back => Vector3d.YAxis,
                    Projection.Left => Vector3d.XAxis,
                    Projection.Right => Vector3d.XAxis.Negate(),
                    Projection.Down => Vector3d.ZAxis,
                    Projection.Up => Vector3d.ZAxis.Negate(),
                    _ => throw new System.ArgumentException( "invalid property ViewDirectionVector" ),
                };
                return result;
            }
        }
        /// <summary>
        /// Screen-up vector paired with each view: +Z for the four side views, +Y for Down and -Y
        /// for Up, because Z cannot serve as up when looking along Z.
        /// </summary>
        private Vector3d UpDirectionVector
        {
            get
            {
                var result = ViewDirection switch
                {
                    Projection.Front => Vector3d.ZAxis,
                    Projection.Back => Vector3d.ZAxis,
                    Projection.Left => Vector3d.ZAxis,
                    Projection.Right => Vector3d.ZAxis,
                    Projection.Down => Vector3d.YAxis,
                    Projection.Up => Vector3d.YAxis.Negate(),
                    _ => throw new System.ArgumentException( "invalid property UpDirectionVector" ),
                };
                return result;
            }
        }
        #endregion
        #region *** fields ***
        bool isDisposed = false;
        /// <summary>
        /// Shared by all instances, so the module is loaded successfully at most once per process;
        /// a failed attempt leaves it false and the next constructor tries again.
        /// </summary>
        static bool isInitialized = false;
        #endregion
        #endregion
        #region *** constructor ***
        public Flat2D()
        {
            Initialize();
            ViewDirection = Projection.Front;
        }
        /// <summary>
        /// Throws when LoadHlrDbx reports failure, so no Flat2D can be constructed without the HLR
        /// services.
        /// </summary>
        private static void Initialize()
        {
            if (!isInitialized)
            {
                bool ok = LoadHlrDbx();
                if (!ok) throw new System.Exception( "faild to load hlr.dbx file" );
                isInitialized = true;
            }
        }
        [ Conditional( "DEBUG" ) ]
        private static void DbgShowListOfLoadedApps()
        {
            foreach (System.Collections.DictionaryEntry entry in SystemObjects.ServiceDictionary)
            {
                try
                {
                }
                catch (System.Exception ex)
                {
                    _ = ex;
                }
            }
        }
        [ Conditional( "DEBUG" ) ]
        private static void DbgShowPaths()
        {
            var p1 = Process.GetCurrentProcess().MainModule.FileName;
            var p2 = System.Reflection.Assembly.GetExecutingAssembly().Location;
            var p3 = System.AppDomain.CurrentDomain.BaseDirectory;
            var p4 = System.IO.Directory.GetCurrentDirectory();
            var p5 = System.Environment.CurrentDirectory;
        }
        /// <summary>
        /// Returns true at once if the HLR API service is already registered. Otherwise it builds a
        /// module name from the host's major version number and tries to load it. ok becomes true
        /// only when both LoadModule calls return without throwing; any exception is swallowed and
        /// yields false.
        /// </summary>
        private static bool LoadHlrDbx()
        {
            bool ok;
            // check if ASDK_HLR_API_SERVICES exists
            ok = SystemObjects.ServiceDictionary.At( "ASDK_HLR_API_SERVICES" ) != null;
            if (!ok)
            {
                var year = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major;
                var dbx_name = $"AsdkHlrApi{year}.dbx";
                try
                {
                    SystemObjects.DynamicLinker.LoadModule( dbx_name, false, true );
                    try
                    {
                        SystemObjects.DynamicLinker.LoadModule( dbx_name, false, false );
                        ok = true;
                    }
                    catch (System.Exception)
                    {
                    }
                }
                catch (System.Exception)
                {
                }
            }
            return ok;
        }
        #endregion
        #region *** implementation of IDisposable ***
        /// <summary>
        /// Only marks the instance as disposed; the HLR objects used by MakeFlat are released by
        /// their own using statements.
        /// </summary>
        public void Dispose()
        {
            if(!isDisposed)
            {
                isDisposed = true;
            }
        }
        #endregion
        #region *** destructor ***
        #endregion
        #region *** public properties ***
        #endregion
        #region *** public methods ***
        /// <summary>
        /// Erzeugt 2d Zeichnungselemente im .. Blickwinkel
        /// </summary>
        public void MakeFlat( Entity SolidToMakeFlat, Projection viewDirection, in List<Entity> Entities2D )
        {
            if (isDisposed) throw new System.InvalidOperationException( "called method on disposed object" );
            // Stored before the matrix is built because ViewDirectionVector and UpDirectionVector
            // read this property.
            ViewDirection = viewDirection;
            // construct transformation matrix
            var viewDir = ViewDirectionVector.Negate(); // direction vector to camera
            var upDir = UpDirectionVector;
            // Third axis of the view frame; for Front, viewDir = -(-Y) = +Y and upDir = +Z, so
            // twistDir = Y x Z = +X.
            var twistDir = viewDir.CrossProduct(upDir);
            // Maps twistDir to X, upDir to Y and viewDir to Z about the origin; for Front this
            // sends world +Z to +Y and world +Y to +Z, so the copy is presented to the engine's
            // fixed view along -Z.
            Matrix3d mat = Matrix3d.AlignCoordinateSystem(
                Point3d.Origin,
                twistDir,
                upDir,
                viewDir,
                Point3d.Origin,
                Vector3d.XAxis,
                Vector3d.YAxis,
                Vector3d.ZAxis );
            // Bild drehen
            using var SolidTransformed = SolidToMakeFlat.GetTransformedCopy( mat );
            // The transformed copy, the collector and the engine are disposed when the method
            // ends; the caller's solid is never modified.
            using var acMgHlrCollector = new AcMgHlrCollector { DeleteState = false };
            // Looks from the origin along -Z, matching the frame produced by mat, with the control
            // value from MyHlrControl.
            using var engine = new AcMgHlrEngine( Point3d.Origin, Vector3d.ZAxis.Negate(), MyHlrControl.CtrlToUse );
            acMgHlrCollector.AddEntity( SolidTransformed );
            // Any status other than OK aborts with an exception before anything is added to
            // Entities2D.
            int status = engine.Run( acMgHlrCollector );
            if (status != ErrorStatus_OK) throw new System.Exception( $"HLR returned {status}" );

            int len = acMgHlrCollector.OutputDataLength;
            for (int i = 0; i < len; i++)
            {
                using var acMgHlrData = acMgHlrCollector.OutputData( i );
                Entity outputEntity = acMgHlrData.ResultEntity;
                // Only Visible entries reach Entities2D. Hidden entries get color index 2 or 3
                // depending on HlrVisibility, other entries get 5, and continue skips the Add for
                // both.
                switch (acMgHlrData.EntityVisibility)
                {
                    case Visibility.Visible:
                        outputEntity.SetObjLayerColorLineType( Layers.PartLines );
                        break;
                    case Visibility.Hidden:
                        outputEntity.ColorIndex = acMgHlrData.HlrVisibility == Visibility.Visible ? 2 : 3;
                        continue;
                    default:
                        outputEntity.ColorIndex = 5;
                        continue;
                }
                // Clone() is necessary, otherwise a non existing object is referenced
                Entities2D.Add( (Entity)outputEntity.Clone() );
            }
        } // Make_flat
        #endregion
    }
}
// https://help.autodesk.com/view/OARX/2022/ENU/?guid=GUID-A49687C2-0CE5-4A73-90B8-1126DF92E7ED

// Stand-in for the Smart 3D API (CommonMiddle.dll, Ingr.SP3D.Common.Middle.Services): symbol geometry helper,
// localizer, error log and the site/plant manager.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Ingr.SP3D.Common.Middle.Services
{
    /// <summary>
    /// Creates solids in a local frame: its X axis is the first vector given to SetOrientation, its Y the second,
    /// its origin ActivePosition.
    /// </summary>
    public class SymbolGeometryHelper
    {
        private Vector xAxis = new Vector(1, 0, 0);
        private Vector yAxis = new Vector(0, 1, 0);

        public Position ActivePosition { get; set; } = new Position();

        public void SetOrientation(Vector xAxis, Vector yAxis)
        {
            this.xAxis = new Vector(xAxis) { Length = 1 };
            this.yAxis = new Vector(yAxis) { Length = 1 };
        }

        public Matrix4X4 GetActiveMatrix()
        {
            var z = xAxis.Cross(yAxis);
            var m = new Matrix4X4();
            double[] rows = { xAxis.X, xAxis.Y, xAxis.Z, 0, yAxis.X, yAxis.Y, yAxis.Z, 0, z.X, z.Y, z.Z, 0 };
            for (int i = 0; i < rows.Length; i++)
                m.SetIndexValue(i, rows[i]);
            m.Origin = ActivePosition;
            return m;
        }

        /// <summary>A cylinder along the local X axis from ActivePosition.</summary>
        public Geometry3d CreateCylinder(SP3DConnection connection, double radius, double height)
            => Placed(new Projection3d(connection, new Circle3d(new Position(), new Vector(1, 0, 0), radius), new Vector(1, 0, 0), height, true));

        /// <summary>A spherical cap of base radius and height along the local X axis.</summary>
        public Geometry3d CreateSphericalDish(SP3DConnection connection, double radius, double height)
        {
            double sphere = (radius * radius + height * height) / (2 * height);
            var profile = new Arc3d(new Position(height - sphere, 0, 0), new Vector(0, 0, 1), new Position(height, 0, 0), new Position(0, radius, 0));
            return Placed(new Revolution3d(connection, profile, new Vector(1, 0, 0), new Position(), 2 * Math.PI, true));
        }

        /// <summary>A half ellipsoid of base radius and height along the local X axis.</summary>
        public Geometry3d CreateEllipticalDish(SP3DConnection connection, double radiusX, double radiusY, double height)
        {
            var points = new Collection<Position>();
            for (int i = 0; i <= 8; i++)
            {
                double a = i * Math.PI / 16;
                points.Add(new Position(height * Math.Sin(a), radiusX * Math.Cos(a), 0));
            }
            return Placed(new Revolution3d(connection, new LineString3d(connection, points), new Vector(1, 0, 0), new Position(), 2 * Math.PI, true));
        }

        public ICurve CreateLineString(SP3DConnection connection, List<Position> points, bool closed)
        {
            var list = new Collection<Position>(points.ToList());
            if (closed && list.Count > 0 && list[0].DistanceToPoint(list[list.Count - 1]) > Math3d.DistanceTolerance)
                list.Add(list[0]);
            return new LineString3d(connection, list);
        }

        private Geometry3d Placed(Geometry3d geometry)
        {
            geometry.Transform(GetActiveMatrix());
            return geometry;
        }
    }

    public static class CmnLocalizer
    {
        public static string GetString(int id, string defaultText) => defaultText;

        /// <summary>The text of the id in the named resource of the named assembly; the default when there is none.</summary>
        public static string GetString(int id, string defaultText, string resourceName, string assemblyName)
            => new ResourceManager(resourceName, Assembly.Load(assemblyName)).GetString(id.ToString()) ?? defaultText;
    }

    public class ErrorLogger
    {
        public List<string> Lines { get; } = new List<string>();
        public void Log(string message) => Lines.Add(message);
    }

    public class Plant
    {
        public SP3DConnection PlantModel { get; set; } = new SP3DConnection();
        public SP3DConnection PlantCatalog { get; set; } = new SP3DConnection();
    }

    public class Site
    {
        public Plant ActivePlant { get; set; } = new Plant();
    }

    public class SiteManager
    {
        public Collection<Site> Sites { get; } = new Collection<Site>();
        public Site ActiveSite { get; set; }
    }

    public static class MiddleServiceProvider
    {
        public static ErrorLogger ErrorLogger { get; } = new ErrorLogger();
        public static SiteManager SiteMgr { get; } = new SiteManager();
    }
}

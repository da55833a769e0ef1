// Stand-in for the Smart 3D API (HSImportAssemblies.dll, Ingr.SP3D.Support.Client): the "Start 3rd Party App"
// program interface of the supports task and the parameters the host hands to it. The host's parameterized
// properties are the get_* methods.
using System.Collections.Generic;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Support.Middle;

namespace Ingr.SP3D.Support.Client
{
    public abstract class HangerProg
    {
        public abstract long NumberParts { get; }
        public abstract string Version { get; }
        public abstract string SystemName { get; }
        public abstract double Length { get; }
        public abstract long EditConfiguration();
        public abstract long getPart(long index, ref string name, ref string path, ref string dbName, ref Position position, ref Vector xDir, ref Vector yDir);
        public abstract long ComputePositions(ref HgrParameters parameters);
        public abstract long SpecialBehaviour(ref HgrParameters parameters);
    }

    /// <summary>What the host knows about the support being placed (metres, N, K) and what the program hands back.</summary>
    public class HgrParameters
    {
        public class Route
        {
            public double OuterDiameter { get; set; }
            public double Insulation { get; set; }
            public double Temperature { get; set; }
            /// <summary>The route's X, Y and Z axes.</summary>
            public Vector[] Directions { get; set; } = { new Vector(1, 0, 0), new Vector(0, 1, 0), new Vector(0, 0, 1) };
        }

        public class Struct
        {
            public Position Position { get; set; } = new Position();
            public Vector[] Directions { get; set; } = { new Vector(1, 0, 0), new Vector(0, 1, 0), new Vector(0, 0, 1) };
            public string Connect { get; set; } = "";
            public string SectionName { get; set; } = "";
            public string SectionType { get; set; } = "";
            /// <summary>Points of the member's start section, by index.</summary>
            public Dictionary<int, Position> Start { get; } = new Dictionary<int, Position>();
        }

        public class Wall
        {
            public Position NearPosition { get; set; } = new Position();
            public Vector Normal { get; set; } = new Vector(0, 0, 1);
        }

        public List<Route> Routes { get; } = new List<Route>();
        public List<Struct> Structs { get; } = new List<Struct>();
        public List<Wall> Walls { get; } = new List<Wall>();
        /// <summary>The support's attributes: those the host knows and those the program sets.</summary>
        public Dictionary<string, object> SupportAttributes { get; } = new Dictionary<string, object>();

        public int NumberRoutes => Routes.Count;
        public int NumberStructs => Structs.Count;
        public int NumberWalls => Walls.Count;
        public Position SupportPosition { get; set; } = new Position();
        public double SupportMaxLoad { get; set; }
        public Matrix4X4 PartTransformationMatrix { get; set; } = new Matrix4X4();
        public SupportComponent PartOccurence { get; set; }

        public bool GetSupportAttribute(string name, ref object value)
        {
            if (!SupportAttributes.TryGetValue(name, out object held)) return false;
            value = held is PropertyValue ? held : new PropertyValueString("IJHgrSupport", name, held?.ToString());
            return true;
        }

        public bool SetSupAttribute(string name, ref object value)
        {
            SupportAttributes[name] = value;
            return true;
        }

        public double get_RteOuterDiaInMeter(int route) => Routes[route].OuterDiameter;
        public double get_RouteInsulation(int route) => Routes[route].Insulation;
        public double get_RouteTemperature(int route) => Routes[route].Temperature;
        public Vector get_RouteDir(int route, int axis) => new Vector(Routes[route].Directions[axis]);
        public Position get_StructPosition(int index) => new Position(Structs[index].Position);
        public Vector get_StructDirection(int index, int axis) => new Vector(Structs[index].Directions[axis]);
        public string get_StructConnect(int index) => Structs[index].Connect;
        public string get_StructSectionName(int index) => Structs[index].SectionName;
        public string get_StructSectionType(int index) => Structs[index].SectionType;
        public Position get_StructStart(int index, int point) => new Position(Structs[index].Start[point]);
        public Position get_WallNearPosition(int index) => new Position(Walls[index].NearPosition);
        public Vector get_WallNormal(int index) => new Vector(Walls[index].Normal);
    }
}

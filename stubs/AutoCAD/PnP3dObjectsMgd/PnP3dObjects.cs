// Stand-in for Plant 3D's API (Autodesk.ProcessPower.PnP3dObjects): only the members this product calls.
// Parts keep their ports in world coordinates; the connection manager keeps the connections in a list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    public enum PortType { Static = 1, Dynamic = 2, All = 3 }

    public class Port
    {
        public string Name { get; set; } = string.Empty;
        public bool IsDynamic { get; set; }
        public bool IsSymbolic { get; set; }
        public Point3d Position { get; set; }
        public Vector3d Direction { get; set; }
    }

    public class PortCollection : List<Port>
    {
        public PortCollection() { }
        public PortCollection(IEnumerable<Port> ports) : base(ports) { }
    }

    /// <summary>Common base of the Plant 3D parts: a list of ports that move with the part.</summary>
    public abstract class Part : Entity
    {
        private List<Port> ports = new List<Port>();
        public bool AddPort(Port port)
        {
            if (ports.Any(p => p.Name == port.Name)) return false;
            ports.Add(port);
            return true;
        }
        public PortCollection GetPorts(PortType type) => new PortCollection(ports.Where(p =>
            type == PortType.All || (type == PortType.Dynamic) == p.IsDynamic));
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            foreach (var p in ports)
            {
                p.Position = p.Position.TransformBy(transform);
                p.Direction = p.Direction.TransformBy(transform);
            }
        }
        protected override void CopyState()
        {
            base.CopyState();
            ports = ports.Select(p => new Port { Name = p.Name, IsDynamic = p.IsDynamic, IsSymbolic = p.IsSymbolic, Position = p.Position, Direction = p.Direction }).ToList();
        }
    }

    /// <summary>A straight pipe from StartPoint to EndPoint.</summary>
    public class Pipe : Part
    {
        public Pipe() { Shape.Add(Point3d.Origin); Shape.Add(Point3d.Origin); }
        public Point3d StartPoint { get => Shape[0]; set => Shape[0] = value; }
        public Point3d EndPoint { get => Shape[1]; set => Shape[1] = value; }
        public double OuterDiameter { get; set; }
    }

    /// <summary>A support drawn by a block (SymbolId) placed by the support's transformation.</summary>
    public class Support : Part
    {
        private Matrix3d placement = Matrix3d.Identity;
        public ObjectId SymbolId { get; set; }
        public override Extents3d? Bounds
        {
            get
            {
                if (SymbolId.IsNull || !(SymbolId.GetObject(OpenMode.ForRead) is BlockTableRecord btr)) return null;
                var e = new Extents3d();
                bool any = false;
                foreach (ObjectId id in btr)
                    if (id.GetObject(OpenMode.ForRead) is Entity ent && ent.Bounds is Extents3d b)
                    {
                        b.TransformBy(placement);
                        e.AddPoint(b.MinPoint); e.AddPoint(b.MaxPoint);
                        any = true;
                    }
                return any ? e : (Extents3d?)null;
            }
        }
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            placement = transform * placement;
        }
    }

    public class Pair
    {
        public Port Port { get; set; }
        public ObjectId ObjectId { get; set; }
    }

    public class Connection
    {
        internal Connection(Pair a, Pair b) { ObjectId1 = a.ObjectId; Port1 = a.Port; ObjectId2 = b.ObjectId; Port2 = b.Port; }
        public ObjectId ObjectId1 { get; }
        public ObjectId ObjectId2 { get; }
        public Port Port1 { get; }
        public Port Port2 { get; }
    }

    public class ConnectionCollection : IEnumerable
    {
        private readonly List<Connection> items;
        internal ConnectionCollection(IEnumerable<Connection> items) { this.items = items.ToList(); }
        public int Count => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ConnectionManager : IDisposable
    {
        /// <summary>
        /// The list is static, so every ConnectionManager instance, and every drawing in the
        /// process, sees the same connections, kept only in memory; in Plant 3D connections are
        /// stored with the drawing's parts in its database.
        /// </summary>
        private static readonly List<Connection> connections = new List<Connection>();
        public void Connect(Pair pair1, Pair pair2)
        {
            lock (connections) connections.Add(new Connection(pair1, pair2));
        }
        public void Disconnect(Pair pair1, Pair pair2)
        {
            lock (connections) connections.RemoveAll(c => c.ObjectId1 == pair1.ObjectId && c.Port1 == pair1.Port && c.ObjectId2 == pair2.ObjectId && c.Port2 == pair2.Port);
        }
        public ConnectionCollection GetConnections(ObjectId id)
        {
            lock (connections) return new ConnectionCollection(connections.Where(c => c.ObjectId1 == id || c.ObjectId2 == id));
        }
        public ConnectionCollection GetConnections(DBObject obj) => GetConnections(obj.ObjectId);
        public void Dispose() { }
    }
}

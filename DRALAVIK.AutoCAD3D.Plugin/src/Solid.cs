/*
 * Wraps an AutoCAD 3D solid with a type and name label, and offers chainable boolean operations
 * that log each call to the console, change this solid in place and then dispose the operand.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows;
using System.Windows.Media.Media3D;

namespace DRALAVIK.AutoCAD3D.Plugin
{
    internal class Solid : Autodesk.AutoCAD.DatabaseServices.Solid3d
    {
        public string Type { get; private set; }
        public string Name { get; private set; }
        public string ConstructionName { get; set; }

        public Solid(string type, string name)
        {
            Type = type;
            Name = name;
        }

        public override string ToString()
        {
            // With Type "Box" and Name "Wall" this gives "Solid/Box(Wall)", the form used in the
            // console log lines.
            return "Solid/" + Type + "(" + Name + ")";
        }

        /// <summary>
        /// Returns this so calls can chain, e.g. a.Unite(b).Substract(c); the argument is disposed,
        /// so the caller must not use it afterward.
        /// </summary>
        public Solid Unite(Solid solid)
        {
            System.Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "(" + solid.ToString() + ")");
            this.BooleanOperation(BooleanOperationType.BoolUnite, solid);
            solid.Dispose();
            return this;
        }

        public Solid Substract(Solid solid)
        {
            // The method name comes from reflection, so the log reads like
            // "Solid/Box(A).Substract(Solid/Cyl(B))".
            System.Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "(" + solid.ToString() + ")");
            this.BooleanOperation(BooleanOperationType.BoolSubtract, solid);
            solid.Dispose();
            return this;
        }
    }
}

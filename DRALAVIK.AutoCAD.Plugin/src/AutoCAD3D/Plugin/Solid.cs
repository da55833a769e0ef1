/*
 * Wraps an AutoCAD 3D solid with a type and name label, and offers chainable union and subtraction
 * that merge another solid into this one and dispose of that solid.
 */
using System;
using Acad = Autodesk.AutoCAD.DatabaseServices;

namespace DRALAVIK.AutoCAD3D.Plugin
{
    internal class Solid : Acad.Solid3d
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
            // Gives text like Solid/Box(A), which the boolean methods print to the console at each
            // step.
            return "Solid/" + Type + "(" + Name + ")";
        }

        public Solid Unite(Solid solid)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "(" + solid.ToString() + ")");
            BooleanOperation(Acad.BooleanOperationType.BoolUnite, solid);
            // The argument is consumed here, so callers must not use it again after the merge.
            solid.Dispose();
            return this;
        }

        public Solid Substract(Solid solid)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "(" + solid.ToString() + ")");
            BooleanOperation(Acad.BooleanOperationType.BoolSubtract, solid);
            solid.Dispose();
            return this;
        }
    }
}

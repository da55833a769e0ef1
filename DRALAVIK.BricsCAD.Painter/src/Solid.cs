/*
 * A Solid3d that carries type, name and construction-name labels used in logging and CAD
 * attributes. Unite and Substract apply a boolean operation to this solid in place, dispose the
 * argument and return this solid, which lets them chain in Aggregate folds where only the first
 * solid survives.
 */
using System;
using System.Reflection;
using Teigha.DatabaseServices;

namespace DRALAVIK.BricsCAD.Painter
{
    internal class Solid : Solid3d
    {
        public string Type { get; internal set; }
        public string Name { get; internal set; }
        public string? ConstructionName { get; set; }

        public Solid(string type, string name)
        {
            Type = type;
            Name = name;
            // Gives the new, still shapeless solid the database's default properties. This is why
            // a freshly constructed Solid can serve as an empty placeholder or fold seed.
            SetDatabaseDefaults();
        }

        public override string ToString() => "Solid/" + Type + "(" + Name + ")";

        public Solid Unite(Solid solid)
        {
            Console.WriteLine($"{this}.{MethodBase.GetCurrentMethod()?.Name}({solid})");
            BooleanOperation(BooleanOperationType.BoolUnite, solid);
            solid.Dispose();
            return this;
        }

        public Solid Substract(Solid solid)
        {
            Console.WriteLine($"{this}.{MethodBase.GetCurrentMethod()?.Name}({solid})");
            BooleanOperation(BooleanOperationType.BoolSubtract, solid);
            solid.Dispose();
            return this;
        }
    }
}

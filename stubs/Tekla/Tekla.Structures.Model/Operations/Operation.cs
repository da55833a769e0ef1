// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Model): only the members this repo calls.
using System;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
        /// <summary>The host shows the text in its status line; the stand-in writes it to the console.</summary>
        public static void DisplayPrompt(string message) => Console.WriteLine(message);

        public static bool MoveObject(ModelObject modelObject, Vector translation)
        {
            if (modelObject == null || !modelObject.IsInModel) return false;
            foreach (var p in modelObject.Points)
            {
                p.X += translation.X; p.Y += translation.Y; p.Z += translation.Z;
            }
            return true;
        }

        public static bool MoveObject(ModelObject modelObject, CoordinateSystem startCoordinateSystem, CoordinateSystem endCoordinateSystem)
        {
            if (modelObject == null || !modelObject.IsInModel) return false;
            foreach (var p in modelObject.Points)
                CoordinateSystem.Map(p, startCoordinateSystem, endCoordinateSystem);
            return true;
        }

        public static ModelObject CopyObject(ModelObject modelObject, CoordinateSystem startCoordinateSystem, CoordinateSystem endCoordinateSystem)
        {
            if (modelObject == null || !modelObject.IsInModel) return null;
            var copy = modelObject.Clone();
            if (!copy.Insert()) return null;
            MoveObject(copy, startCoordinateSystem, endCoordinateSystem);
            return copy;
        }
    }
}

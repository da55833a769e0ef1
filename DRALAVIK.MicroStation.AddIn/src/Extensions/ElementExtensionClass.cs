using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Media3D;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Dravarix.Habitus.Geometry;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    /// <summary>
    /// Class that holds extension methods
    /// </summary>
    public static class ElementExtensionClass
    {
        #region ExtensionMethods

        /// <summary>
        /// Transform the element by an orientation
        /// </summary>
        /// <param name="element">Element the transformation is applied to</param>
        /// <param name="orientation">Transformation to apply</param>
        internal static void TransformBy(this Element element, Orientation orientation)
        {
            // ToTransform3d carries only the orientation's axes, so the element is reoriented
            // about the design origin and gets no translation.
            var t = new TransformInfo(orientation.ToTransform3d());

            element.ApplyTransform(t);
        }

        /// <summary>
        /// Move a collection of elements by the given x,y and z values in UORs
        /// </summary>
        /// <param name="elements">Collection of elements to move</param>
        /// <param name="x">x-Offset</param>
        /// <param name="y">y-Offset</param>
        /// <param name="z">z-Offset</param>
        internal static void Move(this IEnumerable<Element> elements, double x, double y, double z)
        {
            // Every element gets the same offset, one at a time; an empty sequence changes
            // nothing.
            foreach (var element in elements)
            {
                Move(element, x, y, z);
            }
        }

        /// <summary>
        /// Move an element by a Point3D
        /// </summary>
        /// <param name="element">Element to move</param>
        /// <param name="pt">Point3D holding x,y,z vector to move element by</param>
        internal static void Move(this Element element, Point3D pt)
        {
            // The point's components are a displacement, not a destination: (10,0,0) shifts the
            // element 10 UORs along x wherever it sits.
            Move(element, pt.X, pt.Y, pt.Z);
        }

        /// <summary>
        /// Move an element by a DVector3d
        /// </summary>
        /// <param name="entity">Element to move</param>
        /// <param name="v">DVector3d holding x,y,z vector to move element by</param>
        internal static void Move(this Element entity, DVector3d v)
        {
            Move(entity, v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Move an element by a DPoint3d
        /// </summary>
        /// <param name="entity">Element to move</param>
        /// <param name="pt">DPoint3d holding x,y,z vector to move element by</param>
        internal static void Move(this Element entity, DPoint3d pt)
        {
            // As with Point3D, the DPoint3d is added as an offset, not used as the new position.
            Move(entity, pt.X, pt.Y, pt.Z);
        }

        /// <summary>
        /// Move an element by the given x,y and z values in UORs
        /// </summary>
        /// <param name="element">Element to move</param>
        /// <param name="x">X-Offset</param>
        /// <param name="y">Y-Offset</param>
        /// <param name="z">Z-Offset</param>
        internal static void Move(this Element element, double x, double y, double z)
        {
            // Offsets are in UORs; millimetre values have to be converted before calling.
            var t = new TransformInfo(DTransform3d.FromTranslation(x, y, z));
            element.ApplyTransform(t);
        }

        /// <summary>
        /// Rotate the element by the given angle about the x-Axis through the origin
        /// </summary>
        /// <param name="element">Element to be rotated</param>
        /// <param name="angle">rotation angle in radians</param>
        internal static void RotateAboutX(this Element element, double angle)
        {
            // The axis runs through the global origin, not the element's origin, so an element
            // away from the origin also swings around it. A quarter turn (π/2) takes (0,1,0) to
            // (0,0,1).
            var t = new TransformInfo(DTransform3d.FromRotationAroundLine(DPoint3d.Zero, DVector3d.UnitX, Angle.FromRadians(angle)));
            element.ApplyTransform(t);
        }

        /// <summary>
        /// Rotate the element by the given angle about the y-Axis through the origin
        /// </summary>
        /// <param name="element">Element to be rotated</param>
        /// <param name="angle">rotation angle in radians</param>
        internal static void RotateAboutY(this Element element, double angle)
        {
            // Same rule as RotateAboutX: π/2 about y takes (0,0,1) to (1,0,0), turning about the
            // global origin.
            var t = new TransformInfo(DTransform3d.FromRotationAroundLine(DPoint3d.Zero, DVector3d.UnitY, Angle.FromRadians(angle)));
            element.ApplyTransform(t);
        }

        /// <summary>
        /// Rotate the element by the given angle about the z-Axis through the origin
        /// </summary>
        /// <param name="element">Element to be rotated</param>
        /// <param name="angle">rotation angle in radians</param>
        internal static void RotateAboutZ(this Element element, double angle)
        {
            // π/2 about z takes (1,0,0) to (0,1,0); an element at (100,0,0) ends up near
            // (0,100,0).
            var t = new TransformInfo(DTransform3d.FromRotationAroundLine(DPoint3d.Zero, DVector3d.UnitZ, Angle.FromRadians(angle)));
            element.ApplyTransform(t);
        }

        /// <summary>
        /// Boolean Union between two solids
        /// </summary>
        /// <param name="Solid1">Element 1 of the Union operation</param>
        /// <param name="Solid2">Element 2 of the Union operation</param>
        /// <returns>Resut of the Union operation</returns>
        internal static Element Unite(this Element Solid1, Element Solid2)
        {
            // Null rules: with one input null the other comes back as is; with both null the
            // result is null.
            if (Solid1 != null && Solid2 != null)
            {
                //Convert to SolidKernelEntity
                if (Convert1.ElementToBody(out SolidKernelEntity BodyResult1, Solid1, true, true, true) != BentleyStatus.Success)
                {
                    // A body conversion failure on either input returns Solid1 unchanged, so
                    // Solid2 is simply left out of the result.
                    return Solid1;
                }

                if (Convert1.ElementToBody(out SolidKernelEntity BodyResult2, Solid2, true, true, true) != BentleyStatus.Success)
                {
                    return Solid1;
                }

                //Boolean Union
                var SolidKernelArray = new SolidKernelEntity[1];
                // The boolean call takes an array of tool bodies; the count of 1 passed below has
                // to match its length.
                SolidKernelArray[0] = BodyResult2;
                // BodyResult1 is passed by ref and holds the united body afterwards; it is
                // converted back whatever status BooleanUnion returns.
                _ = Modify.BooleanUnion(ref BodyResult1, ref SolidKernelArray, 1);

                //Convert result to Element
                var dgnModelRef = Session.Instance.GetActiveDgnModelRef();

                // The result is a new element converted against the active model ref, not Solid1
                // or Solid2 themselves.
                _ = Convert1.BodyToElement(out Element resultant, BodyResult1, null, dgnModelRef);
                return resultant;
            }
            else if (Solid1 != null && Solid2 == null)
            {
                return Solid1;
            }
            else if (Solid1 == null && Solid2 != null)
            {
                return Solid2;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Boolean Subtract between two solids
        /// </summary>
        /// <param name="Solid1">Element 1 of the Subtract operation</param>
        /// <param name="Solid2">Element 2 of the Subtract operation</param>
        /// <returns>Result of the Subtract operation</returns>
        internal static Element Subtract(this Element Solid1, Element Solid2)
        {
            // Any exception shows a message and yields null, so callers only ever see an element
            // or null.
            try
            {
                // Unlike Unite, a null Solid1 gives null even when Solid2 exists, because there is
                // nothing to subtract from.
                if (Solid1 == null)
                {
                    if (Solid2 == null)
                    {
                        GlobalFunctions.LogAndPrint(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " : Solid1 and Solid2 are null -> null is returned !!!");
                    }
                    else
                    {
                        GlobalFunctions.LogAndPrint(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " : Solid1 is null -> null is returned !!!");
                    }

                    return null;
                }
                else if (Solid2 == null)
                {
                    GlobalFunctions.LogAndPrint(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " : Solid2 is null -> Solid1 is returned !!!");
                    // A missing tool leaves Solid1 as the result; only the log shows that nothing
                    // was cut.
                    return Solid1;
                }
                else
                {
                    //Convert to SolidKernelEntity
                    if (Convert1.ElementToBody(out SolidKernelEntity BodyResult1, Solid1, true, true, true) != BentleyStatus.Success)
                    {
                        GlobalFunctions.LogAndPrint(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " : Solid1 could not be converted to body -> null is returned !!!");
                        // If Solid1 cannot be converted the result is null, whereas Unite returns
                        // Solid1 in this case.
                        return null;
                    }

                    if (Convert1.ElementToBody(out SolidKernelEntity BodyResult2, Solid2, true, true, true) != BentleyStatus.Success)
                    {
                        GlobalFunctions.LogAndPrint(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " : Solid2 could not be converted to body -> Solid1 is returned !!!");
                        // If the tool cannot be converted, Solid1 is returned uncut; apart from
                        // the log this looks like a successful subtraction.
                        return Solid1;
                    }

                    //Boolean Subtract
                    var SolidKernelArray = new SolidKernelEntity[1];
                    SolidKernelArray[0] = BodyResult2;
                    // On success BodyResult1 holds Solid1 minus Solid2; the tool body in the array
                    // is not part of the result.
                    if (Modify.BooleanSubtract(ref BodyResult1, ref SolidKernelArray, 1) != BentleyStatus.Success)
                    {
                        try
                        {
                            GlobalFunctions.LogAndPrint(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " : BooleanSubtract returned FALSE -> return null !!!");
                            return null;
                        }
                        catch (Exception)
                        {
                            GlobalFunctions.LogAndPrint(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " : BooleanSubtract returned FALSE & Unite failed -> null is returned !!!");
                            return null;
                        }
                    }

                    //Convert result to Element
                    var dgnModelRef = Session.Instance.GetActiveDgnModelRef();

                    // A failed conversion back to an element gives null, not Solid1, so the caller
                    // loses the original shape.
                    if (Convert1.BodyToElement(out Element resultant, BodyResult1, null, dgnModelRef) == BentleyStatus.Success)
                    {
                        return resultant;
                    }
                    else
                    {
                        GlobalFunctions.LogAndPrint(MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name + " : BodyToElement returned FALSE -> null is returned !!!");
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Set the level of an element to the level named by the given parameter
        /// </summary>
        /// <param name="element">Element the level should be changed</param>
        /// <param name="LevelName">Target level name</param>
        internal static void SetLevel(this Element element, string LevelName)
        {
            // Every exception is swallowed, so a caller cannot tell whether the level changed.
            try
            {
                var level = Session.Instance.GetActiveDgnModelRef().GetLevelCache().GetLevelByName(LevelName);
                // The name must match exactly (ordinal, case-sensitive); an unknown or differently
                // cased level leaves the element on its current level.
                if (level != null && level.IsValid && level.Name == LevelName)
                {
                    // The using declaration disposes the setter when the method scope ends; the
                    // inner braces only form a block.
                    using var propsSetter = new ElementPropertiesSetter();
                    {
                        propsSetter.SetLevel(level.LevelId);
                        propsSetter.Apply(element);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Set the given color to the element
        /// </summary>
        /// <param name="element">Element the color should be changed</param>
        /// <param name="color">Target color</param>
        internal static void SetColor(this Element element, uint color)
        {
            // Unlike SetLevel, exceptions here reach the caller.
            var p = new ElementPropertiesSetter();
            p.SetColor(color);
            p.Apply(element);
        }

        #endregion
    }
}

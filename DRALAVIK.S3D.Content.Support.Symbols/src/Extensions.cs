namespace DRALAVIK.S3D.Content.Support.Symbols
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using Ingr.SP3D.ReferenceData.Middle;


    /// <summary>
    /// A static class containing extension methods for the DralavikHangerComponentSymbolDefinition class.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Helper method to get all fields of a given type including fields declared in parent classes.
        /// </summary>
        /// <param name="t">The type to get the fields of.</param>
        /// <returns>An IEnumerable of FieldInfo objects representing the fields of the given type.</returns>
        private static IEnumerable<FieldInfo> GetAllFields(Type t)
        {
            if (t == null)
            {
                return Enumerable.Empty<FieldInfo>();
            }

            // DeclaredOnly on each level plus the walk up BaseType also reaches private fields of
            // base classes. A single GetFields call would leave those out.
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic |
                                 BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            // Recursion ends when BaseType is null, after System.Object.
            return t.GetFields(flags).Concat(GetAllFields(t.BaseType));
        }

        /// <summary>
        /// Gets the value of the specified field from the DralavikHangerComponentSymbolDefinition instance.
        /// </summary>
        /// <typeparam name="T">The type of the field value.</typeparam>
        /// <param name="LiComponent">The DralavikHangerComponentSymbolDefinition instance.</param>
        /// <param name="FieldName">The name of the field to get the value of.</param>
        /// <returns>The value of the specified field.</returns>
        public static T GetField<T>(this DralavikHangerComponentSymbolDefinition LiComponent, string FieldName)
        {
            FieldInfo field = null;

            var allFields = GetAllFields(LiComponent.GetType());
            // Derived-class fields come first, so a field that hides a base field with the same
            // name wins.
            field = allFields.FirstOrDefault(fieldinfo => fieldinfo.Name == FieldName);

            if (field == null)
                return default(T);

            var value = field.GetValue(LiComponent);

            // On a null value, GetStringInputValue(2) is called, its exceptions are ignored, and
            // the field is read again. A value set by that call is then returned.
            if (value == null)
            {
                try
                {
                    LiComponent.GetStringInputValue(2);

                }
                catch (Exception) { }

                value = field?.GetValue(LiComponent);
            }

            // This throws InvalidCastException on a type mismatch. A null value with a
            // non-nullable value type T also throws.
            return (T)value;
        }
    }
}

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    using System;
    using System.Collections.Generic;

    using Dravarix.Dralavik.Constructor.SingleParts;

    using Ingr.SP3D.Common.Middle.Services;

    /// <summary>
    /// A static class containing extension methods for the System.Collections.Generic.IEnumerable<Dravarix.Dralavik.Constructor.SingleParts.IParameter> interface.
    /// </summary>
    public static class EnumerableIParameterExt
    {
        /// <summary>
        /// Returns an IEnumerable<IParameter> where the IParameter with a given type is replaced by the specified value.
        /// </summary>
        /// <param name="enumerable">The source IEnumerable<IParameter>.</param>
        /// <param name="type">The type of IParameter to replace.</param>
        /// <param name="value">The value to replace the IParameter with.</param>
        /// <returns>An IEnumerable<IParameter> with the replaced value.</returns>
        public static IEnumerable<IParameter> Replace(this IEnumerable<IParameter> enumerable, ParameterType type, IParameter value)
        {
            // This is deferred: the source is read only when the result is enumerated. Every
            // parameter of the given type is replaced, not just the first one, and the order is
            // kept.
            foreach (var tolboxPart in enumerable)
            {
                yield return tolboxPart.Type == type ? value : tolboxPart;
            }
        }

        /// <summary>
        /// Returns an IEnumerable<IParameter> where the value of an IParameter with a given type is replaced by the specified value.
        /// </summary>
        /// <param name="enumerable">The source IEnumerable<IParameter>.</param>
        /// <param name="type">The type of IParameter to replace the value of.</param>
        /// <param name="Paramvalue">The value to replace the IParameter's value with.</param>
        /// <returns>An IEnumerable<IParameter> with the replaced value.</returns>
        public static IEnumerable<IParameter> Replace(this IEnumerable<IParameter> enumerable, ParameterType type, double Paramvalue)
        {
            foreach (var tolboxPart in enumerable)
            {
                // Each matching parameter becomes CloneWith with the new value, with X0 and Xmax
                // passed as null. Other parameters pass through as they are.
                yield return tolboxPart.Type == type ? tolboxPart.CloneWith(Paramvalue, X0: null, Xmax: null) : tolboxPart;
            }
        }
    }

}

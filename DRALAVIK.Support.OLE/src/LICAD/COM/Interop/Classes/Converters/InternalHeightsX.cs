using System.Collections.Generic;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    internal class InternalHeightsX : Interfaces.IOleSupportHeightCollection
    {
        private List<double> _heights = new List<double>();

        public InternalHeightsX(List<double> heights)
        {
            // Keeps the caller's list rather than a copy; a null list is allowed and reads as
            // empty.
            _heights = heights;
        }

        /// <summary>
        /// Amount of Internal Heights.
        /// </summary>
        public int ItemCount => _heights?.Count ?? 0;

        /// <summary>
        /// Provides internal hight as index property.
        /// </summary>
        /// <param name="Index">Index of requested list item.</param>
        /// <returns>Requested internal height</returns>
        public double Item(int Index) => ItemCount > Index ? _heights[Index] : 0.0;
    }
}

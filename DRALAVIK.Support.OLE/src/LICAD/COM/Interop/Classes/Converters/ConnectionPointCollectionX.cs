using System;
using System.Collections.Generic;
using System.Linq;

using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    /// <summary>
    /// Provides IOleSupport internal structure for Building Connection Points.
    /// </summary>
    internal class ConnectionPointCollectionX : Interfaces.IOleConnectionPointCollection
    {
        /// <summary>
        /// Provides Enumeration of IOlePoint.
        /// </summary>
        private readonly List<Interfaces.IOleConnectionPoint> _Items = new List<Interfaces.IOleConnectionPoint>();

        /// <summary>
        /// Wraps each point once at construction; a null list throws.
        /// </summary>
        internal ConnectionPointCollectionX(List<IConnectionPoint> points)
        {
            foreach (var item in points) _Items.Add(new ConnectionPointX(item));
        }

        // DRALAVIK.LICAD.COM.Interop.Interfaces.IOleConnectionPointCollection
        /// <summary>
        ///Total number of the connection points.
        /// </summary>
        public int ItemCount => _Items.Count();

        /// <summary>
        ///Connection point at the given index.
        /// </summary>
        public Interfaces.IOleConnectionPoint Item(int Index)
        {
            // Out-of-range indices throw instead of returning a default.
            return _Items[Index];
        }

        /// <summary>
        /// @deprecated Use the AddPoint method instead! 
        /// Add a new connection point.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Z"></param>
        public void Add(double X, double Y, double Z)
        {
            // The collection is read-only; every mutating member throws.
            throw new NotImplementedException("IOleConnectionPointCollection.Add not required for converting data");
        }
        /// <summary>
        /// Add a new connection point.
        /// </summary>
        /// <param name="NewPoint"> Input point</param>
        public void AddPoint(Interfaces.IOleConnectionPoint NewPoint)
        {
            throw new NotImplementedException("IOleConnectionPointCollection.AddPoint not required for converting data");
        }

        /// <summary>
        /// Delete a connection point specified by its index.
        /// </summary>
        /// <param name="Index">Index which to be deleted.</param>
        public void Delete(int Index)
        {
            throw new NotImplementedException("IOleConnectionPointCollection.Delete not required for converting data");
        }
        /// <summary>
        /// Delete all connection points.
        /// </summary>
        public void Clear()
        {
            throw new NotImplementedException("IOleConnectionPointCollection.Clear not required for converting data");
        }
    }
}

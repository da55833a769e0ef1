/*
 * Wraps the server's connection point collection: the count and indexed items are COM property
 * reads, and add, delete and clear are COM method calls named after the interface members. Item
 * wrappers are cached by index, and both calls that remove items empty that cache. The private
 * AddPoint turns a support-side point into a new server point, using the building variant when the
 * source is a building point, fills it, and hands it to the public AddPoint.
 */
using DRALAVIK.LICAD.COM.Interop.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    internal class OleConnectionPointCollection : COMwrapper, IOleConnectionPointCollection
    {
        #region private
        readonly Dictionary<int, IOleConnectionPoint> _Items = new Dictionary<int, IOleConnectionPoint>();
        #endregion

        #region constructors
        internal OleConnectionPointCollection(string OleServer)
            : base(OleServer, "ConnectionPointCollection")
        {
            // nothing to do
        }
        internal OleConnectionPointCollection(object COMobject)
            : base(COMobject)
        {
            // nothing to do
        }
        #endregion

        internal string OleServer
        {
            get { return _OleServer; }
        }

        public int ItemCount
        {
            // Reads the COM property ItemCount; a failed read counts as 0, and the value must be a
            // boxed int.
            get { return (int?)GetPropertyValue() ?? 0; }
        }

        public IOleConnectionPoint Item(int Index)
        {
            // Wrappers are cached per index until Delete or Clear is called, which empty
            // this cache.
            if (!_Items.Keys.Contains(Index)) _Items.Add(Index, new OleConnectionPoint(GetPropertyValue(Index)));

            return _Items[Index];
        }

        public void Add(double X, double Y, double Z)
        {
            CallMethod(nameof(IOleConnectionPointCollection.Add), new object[] { X, Y, Z });
        }

        private void AddPoint(DRALAVIK.Support.Interface.IConnectionPoint CP)
        {
            OleConnectionPoint newConPoint;
            var BCP = CP as DRALAVIK.Support.Interface.IBuildingConnectionPoint;
            if (BCP != null)
            {
                // Building values are set in the initializer, before the generic Assign calls copy
                // position and orientation.
                newConPoint = new OleBuildingConnectionPoint(OleServer) { StructureDetails = BCP.StructureDetails, Beam = BCP.Beam, ConnectionPartType = BCP.ConnectionPartType };
            }
            else
            {
                newConPoint = new OleConnectionPoint(OleServer);
            }
            DRALAVIK.Support.OLE.Utils.Assign(newConPoint, CP);
            DRALAVIK.Support.OLE.Utils.Assign(newConPoint.Orientation as OleCoorSys, CP.Orientation);

            ((IOleConnectionPointCollection) this).AddPoint(newConPoint);
        }
        public void AddPoint(IOleConnectionPoint NewPoint)
        {
            // CallMethod unwraps the wrapper to its COM object; failures are swallowed.
            CallMethod(nameof(IOleConnectionPointCollection.AddPoint), new object[] { NewPoint });
        }

        public void Delete(int Index)
        {
            CallMethod(nameof(IOleConnectionPointCollection.Delete), new object[] { Index });
            // Clears every cached index, not only Index, so later Item calls fetch again from the
            // server.
            _Items.Clear();
        }

        public void Clear()
        {
            CallMethod(nameof(IOleConnectionPointCollection.Clear));
            _Items.Clear();
        }
    }
}

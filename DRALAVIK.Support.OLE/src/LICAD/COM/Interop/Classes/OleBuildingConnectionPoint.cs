/*
 * Connection point wrapper for the server class BuildingConnectionPoint, adding building data read
 * and written under each property's own name.
 */
using DRALAVIK.LICAD.COM.Interop.Interfaces;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    internal class OleBuildingConnectionPoint : OleConnectionPoint, IOleBuildingConnectionPoint
    {
        #region constructors
        internal OleBuildingConnectionPoint(string OleServer)
            : base(OleServer, "BuildingConnectionPoint")
        {
            // nothing to do
        }
        internal OleBuildingConnectionPoint(object COMobject)
            : base(COMobject)
        {
            // nothing to do
        }
        #endregion

        public string StructureDetails
        {
            get { return (string)GetPropertyValue() ?? ""; }
            set { SetPropertyValue(value); }
        }

        public string Beam
        {
            get { return (string)GetPropertyValue() ?? ""; }
            set { SetPropertyValue(value); }
        }

        public int ConnectionPartType
        {
            // The unboxing cast needs a boxed int; a null read, from failure or absence, yields
            // 73.
            get { return (int?)GetPropertyValue() ?? 73; }
            set { SetPropertyValue(value); }
        }
    }

}

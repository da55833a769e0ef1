/*
 * Adds three extra values, two strings and an integer part type, to a connection point that the
 * base class builds from a point plus either a coordinate system or an x direction. Only the
 * five-argument constructor fills them. With the other two constructors they stay null and 0 until
 * set through their properties.
 */
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using System;

namespace DRALAVIK.Support.Classes
{
    public class BuildingConnectionPoint : ConnectionPoint, IBuildingConnectionPoint
    {
        public BuildingConnectionPoint(
            IPoint p,
            ICoorSys ori,
            String StructureDetails,
            String Beam,
            int ConnectionPartType
            )
            : base(p, ori) // Call the Base (ConnectionPoint) Constructor
        {
            this.StructureDetails = StructureDetails;
            this.Beam = Beam;
            this.ConnectionPartType = ConnectionPartType;

        }


        public BuildingConnectionPoint(
            IPoint p,
            ICoorSys ori
            )
            : base(p, ori) // Call the Base (ConnectionPoint) Constructor
        {
        }


        public BuildingConnectionPoint(
            IPoint p,
            IVector xDir
            )
            : base(p, xDir) // Call the Base (ConnectionPoint) Constructor
        {
        }



        public String StructureDetails { get; set; }

        public String Beam { get; set; }

        public int ConnectionPartType { get; set; }

           
        /// <summary>
        /// Only the base text is wrapped; the three extra values do not appear in it.
        /// </summary>
        public override string ToString() => "Building{" + base.ToString() + "}";
        
    }
}

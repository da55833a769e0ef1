// Stand-in for the Smart 3D API (ReferenceDataMiddle.dll): the catalog part, and the symbol port made from it.
using Ingr.SP3D.ReferenceData.Middle;

namespace Ingr.SP3D.ReferenceData.Middle
{
    public class Part : Ingr.SP3D.Common.Middle.BusinessObject
    {
        public string PartNumber { get; set; }
        public string PartDescription { get; set; }
    }
}

namespace Ingr.SP3D.Common.Middle
{
    public class Port : BusinessObject
    {
        public Port(SP3DConnection connection, Part part, string name, Position origin, Vector xDirection, Vector zDirection)
        {
            Part = part;
            Name = name;
            Origin = origin;
            XDirection = xDirection;
            ZDirection = zDirection;
        }

        public Part Part { get; }
        public string Name { get; }
        public Position Origin { get; }
        public Vector XDirection { get; }
        public Vector ZDirection { get; }
    }
}

// Stand-in for the Smart 3D API (SmartPlantStructureMiddle.dll, Ingr.SP3D.Structure.Middle): the symbols import
// the namespace and use none of its types; one type makes it exist.
using Ingr.SP3D.Common.Middle;

namespace Ingr.SP3D.Structure.Middle
{
    public class MemberPart : BusinessObject { }
}

/*
 * Type3L uses BaseTypeClass unchanged and adds no members.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type3L : BaseTypeClass
    {}
}

/*
 * Type4900 is an empty BaseTypeClass subclass that adds no behaviour.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;
using Ingr.SP3D.Support.Middle.Geometry;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type4900 : BaseTypeClass
    {}
}

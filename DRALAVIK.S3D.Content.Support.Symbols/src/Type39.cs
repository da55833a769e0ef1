/*
 * Type39 is a sealed, empty BaseTypeClass subclass, so no further type can refine it and all of
 * its behaviour comes from the base class.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Dravarix.Dralavik.Constructor.PartFamilies;
using Dravarix.Dralavik.Constructor.Configuration;
using Dravarix.Dralavik.Constructor.Configuration.ConnectionTypes;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;
using Ingr.SP3D.Support.Middle.Geometry;
using System.Linq.Expressions;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public sealed class Type39 : BaseTypeClass
    { }
}

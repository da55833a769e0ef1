/*
 * Type65 declares no members, so its caption, port placement and origin position all come
 * unchanged from its BaseTypeClass parent.
 */
using Ingr.SP3D.Common.Middle.Services;
using System.Linq.Expressions;
using Dravarix.Dralavik.Constructor.SingleParts;
using Dravarix.Dralavik.Constructor.PartFamilies;
using Dravarix.Dralavik.Constructor.Configuration;
using Dravarix.Dralavik.Constructor.Configuration.ConnectionTypes;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;
using Ingr.SP3D.Support.Middle.Geometry;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type65 : BaseTypeClass
    {}
}

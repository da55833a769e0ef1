/*
 * Type76_16 has the caption "Type 76..[15]6" and computes its weight from the default L and L_MIN
 * properties.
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
using System;
using System.Linq.Expressions;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type76_16 : DralavikHangerComponentSymbolDefinitionWeight
    {
        public override string DravarixDralavikTypeCaption => "Type 76..[15]6";
    }
}

/*
 * Type52_19 binds the caption "Type 52..19" to the shared hanger component symbol definition and
 * inherits all of its other behaviour unchanged.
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
	public class Type52_19 : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 52..19";
    }
}

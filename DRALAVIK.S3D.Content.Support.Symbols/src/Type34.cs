/*
 * Type34 binds the caption "Type 34" to the shared hanger component symbol definition and keeps
 * that definition's weight, ports and origin handling.
 */
using System;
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
	public class Type34 : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 34";
    }
}

/*
 * Declares two classes on the shared hanger component symbol definition that differ only in
 * caption: Type70B uses "Type 70..[23]." and Type70W uses "Type 70..1.".
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Ingr.SP3D.Support.Middle;
using Ingr.SP3D.Support.Middle.Geometry;
using Dravarix.Dralavik.Constructor.PartFamilies;
using Dravarix.Dralavik.Constructor.Configuration;
using Dravarix.Dralavik.Constructor.Configuration.ConnectionTypes;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type70B : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 70..[23].";
    }

    public class Type70W : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption => "Type 70..1.";
    }
}

/*
 * Type58_1 has the caption "Type 58...[12]" and computes its weight from E and E_MIN in place of L
 * and L_MIN.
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
using Ingr.SP3D.Common.Middle.Services;
using Dravarix.Dralavik.Constructor.Configuration.Insulation;
using Dravarix.Dralavik.Constructor.Configuration.Conditions;
using System;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type58_1 : DralavikHangerComponentSymbolDefinitionWeight
    {
        public override string DravarixDralavikTypeCaption => "Type 58...[12]";

        /// <summary>
        /// With these names the weight is DW + WW·(E − E_MIN). For example, DW=3, WW=4, E=2 and
        /// E_MIN=0.5 give 9, or WW·E when DW is below 0.0001.
        /// </summary>
        protected override string NameOfLengthMin { get; } = "E_MIN";
        protected override string NameOfLength { get; } = "E";
    }
}

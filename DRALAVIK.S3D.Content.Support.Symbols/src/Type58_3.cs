/*
 * Type58_3 has the caption "Type 58...[3456]" and computes its weight from E and E_MIN in place of
 * L and L_MIN.
 */
using Ingr.SP3D.Support.Middle;
using System;
using System.Linq.Expressions;
using Ingr.SP3D.Common.Middle;
using Dravarix.Dralavik.Constructor.PartFamilies;
using Dravarix.Dralavik.Constructor.SingleParts;
using Dravarix.Dralavik.Constructor.Configuration;
using Dravarix.Dralavik.Constructor.Configuration.ConnectionTypes;
using Ingr.SP3D.Common.Middle.Services;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Structure.Middle;
using Dravarix.Dralavik.Constructor.Configuration.Insulation;
using Dravarix.Dralavik.Constructor.Configuration.Conditions;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type58_3 : DralavikHangerComponentSymbolDefinitionWeight
    {
        public override string DravarixDralavikTypeCaption => "Type 58...[3456]";

        /// <summary>
        /// The weight becomes DW + WW·(E − E_MIN). For example, DW=2, WW=1, E=3 and E_MIN=1 give 4;
        /// when DW is below 0.0001 it is WW·E instead.
        /// </summary>
        protected override string NameOfLengthMin { get; } = "E_MIN";
        protected override string NameOfLength { get; } = "E";
    }
}

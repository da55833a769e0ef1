/*
 * Type33 has the caption "Type 33", takes its weight from the L and L_MIN properties through the
 * weight base class, and chooses its origin from the orientation alone.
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
using Ingr.SP3D.Common.Middle.Services;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type33 : DralavikHangerComponentSymbolDefinitionWeight
    {
        public override string DravarixDralavikTypeCaption => "Type 33";

        /// <summary>
        /// PartNo is ignored. Ori 0 gives Top and any other value gives Bottom, the same rule as
        /// Type30 and Type35.
        /// </summary>
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            if (Ori == 0)
                return OriginPositions.Top;
            else
                return OriginPositions.Bottom;
        }

    }
}

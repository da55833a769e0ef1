/*
 * Type44 overrides the BaseTypeClass caption with "Type 44" and fixes its origin position, leaving
 * ports and other behaviour to the base class.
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
	public class Type44 : BaseTypeClass
    {
        public override string DravarixDralavikTypeCaption => "Type 44";

        /// <summary>
        /// Neither argument affects the result, so the origin is Bottom for every occurrence.
        /// </summary>
        public override OriginPositions OriginPosition(string PartNo, int Ori)
        {
            return OriginPositions.Bottom;
        }
    }
}

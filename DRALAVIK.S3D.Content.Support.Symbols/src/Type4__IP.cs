/*
 * Type4__IP has the same caption as Type3__IP, "Type [34].....-IP". The two differ only in the
 * value each reports through IDravarixDralavikTypeFilter, which is "4.*" here.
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
	public class Type4__IP : DralavikHangerComponentSymbolDefinition, IDravarixDralavikTypeFilter
    {
        public override string DravarixDralavikTypeCaption
        {
            get
            {
                return "Type [34].....-IP";
            }
        }

        /// <summary>
        /// This filter string is the only member that distinguishes the class from Type3__IP.
        /// </summary>
        public string DravarixDralavikTypeFilter => "4.*";
    }
}

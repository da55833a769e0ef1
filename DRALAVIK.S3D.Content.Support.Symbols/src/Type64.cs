/*
 * Type64 overrides the BaseTypeClass caption with "Type 64" and adds a private helper that returns
 * the object's ToString text.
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
using System.Diagnostics;
using System.Linq.Expressions;


namespace DRALAVIK.S3D.Content.Support.Symbols
{
	public class Type64 : BaseTypeClass
    {
        public override string DravarixDralavikTypeCaption => "Type 64";

        /// <summary>
        /// These attributes keep the debugger from stopping inside the helper or stepping into it.
        /// </summary>
        [DebuggerHidden, DebuggerStepThrough]
        private string GetDebuggerDisplay()
        {
            return this.ToString();
        }
    }
}

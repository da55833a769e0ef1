/*
 * Builds a display caption for concrete hanger symbol classes from their runtime class name,
 * splitting it after the fourth character into a type part and a size part.
 */
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Common.Middle.Services;

using Ingr.SP3D.ReferenceData.Middle;


namespace DRALAVIK.S3D.Content.Support.Symbols
{
    public abstract class BaseTypeClass : DralavikHangerComponentSymbolDefinition
    {
        public override string DravarixDralavikTypeCaption
        {
            get
            {
                var classShortName = GetType().Name;

                // Class names shorter than four characters make Substring throw; for example, a
                // class named TypeA12 yields "Type A12".
                var typeName = classShortName.Substring(0, 4);
                var typeSize = classShortName.Substring(4);

                return $"{typeName} {typeSize}";
            }
        }
        protected BaseTypeClass() : base()
        {

        }
    }
}

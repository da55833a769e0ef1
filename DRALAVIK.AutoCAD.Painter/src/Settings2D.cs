using System;

namespace DRALAVIK.AutoCAD.Painter
{
    // Property names in Settings2D.settings file must start with capital letters
    // since they are converted and used as property names ... ToString() returns
    // property name with first letter in lower case
    public class Settings2D
    {
        private static ISettings2D instance;
        /// <summary>
        /// Init must be called before first use; otherwise this throws. Passing null to Init resets
        /// it to uninitialised.
        /// </summary>
        internal static ISettings2D Instance
        {
            get
            {
                if(instance == null) throw new NotSupportedException( "DRALAVIK.AutoCAD.Painter.Settings2D not initialised!" );
                return instance;
            }
        }
        public static void Init( ISettings2D settings )
        {
            instance = settings;
        }
    }
}

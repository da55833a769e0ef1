using System;

namespace DRALAVIK.AutoCAD.Painter
{
    // Property names in Settings3D.settings file must start with capital letters
    // since they are converted and used as property names ... ToString() returns
    // property name with first letter in lower case
    public class Settings3D
    {
        private static ISettings3D instance;
        /// <summary>
        /// Init must be called before first use; otherwise this throws. Passing null to Init resets
        /// it to uninitialised.
        /// </summary>
        internal static ISettings3D Instance
        {
            get
            {
                if(instance == null) throw new NotSupportedException( "DRALAVIK.AutoCAD.Painter.Settings not initialised!" );
                return instance;
            }
        }
        public static void Init( ISettings3D settings )
        {
            instance = settings;
        }
    }
}

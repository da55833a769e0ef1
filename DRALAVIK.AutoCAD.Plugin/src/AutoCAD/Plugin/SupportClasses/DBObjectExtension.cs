using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;

namespace DRALAVIK.AutoCAD.Plugin.SupportClasses
{
    public static class DBObjectExtension
    {
        /// <summary>
        /// True only when the object's RXClass derives from the class registered for
        /// DRALAVIK_Support; plain Support objects give false.
        /// </summary>
        public static bool IsDralavikSupport(this DBObject o)
        {
            // Check what instance RXClass by instance of Support class
            Type _DralavikSupport_TypeInfo = typeof(DRALAVIK_Support);
            RXClass _DralavikSupport_RXClassInfo = RXClass.GetClass(_DralavikSupport_TypeInfo);
            Type supportBaseType = typeof(Autodesk.ProcessPower.PnP3dObjects.Support);
            RXClass _AcPp3dSupport_RXClassInfo = RXObject.GetClass(supportBaseType);
            RXClass _TestedSupport_RXClassInfo = o.GetRXClass();
            if (_TestedSupport_RXClassInfo.IsDerivedFrom(_DralavikSupport_RXClassInfo))
            {
                return (true);
            }
            return (false);
        }
    }
}

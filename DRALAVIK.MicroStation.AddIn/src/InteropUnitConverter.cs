using Bentley.Interop.MicroStationDGN;
 
namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// Converts between millimeters and UORs of the active model.
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// Gives the Conversion factor to convert from Millimeter to UORs.<para/> If the Units can not be determined an exception is thrown.
        /// </summary>
        public static double Millimeter2Uors
        {
            // Queries native code on every read, so each conversion reflects the model active at
            // that moment.
            get
            {
                var model = BentleyInteropClasses.ComApp.ActiveModelReference;

                var from = new MdlUnits.UnitInfo();
                var to = new MdlUnits.UnitInfo();
 
                // Starts as NaN so a factor that was never written is not mistaken for a real
                // value; both failure paths throw before it is returned.
                var uorsPerMillimeter = double.NaN;

                var resultMaster = MdlModelRef.GetMasterUnit(model.MdlModelRefP(), ref from);
                var resultStandard = MdlUnits.GetStandard(ref to, MdlUnits.UNIT_METRIC_Millimeters);

                // Both unit lookups must succeed before the conversion factor is requested,
                // because the native call reads both structs.
                if (resultMaster == MdlUnits.SUCCESS && resultStandard == MdlUnits.SUCCESS)
                {
                    if (MdlUnits.GetConversionFactor(ref uorsPerMillimeter, ref from, ref to) != MdlUnits.SUCCESS)
                    {
                        throw new System.Exception("can not determine unit conversion factor!");
                    }
                }
                else
                {
                    throw new System.Exception("can not determine units!");
                }
                
                return uorsPerMillimeter;
            }
        }

        /// <summary>
        /// Example: with a factor of 10 UORs per millimetre, 2.5 mm gives 25 UORs.
        /// </summary>
        public static double Mm2Uors(double mm)
        {
            return mm * Millimeter2Uors;
        }
        
        /// <summary>
        /// Divides by the same factor, so it is the inverse of Mm2Uors; it throws when the units
        /// cannot be determined.
        /// </summary>
        public static double Uors2mm(double Uor)
        {
            return Uor / Millimeter2Uors;
        }
        
        /// <summary>
        /// Gives the Conversion factor as a uniform vector to convert from Millimeter to UORs.
        /// </summary>
        public static Vector3d Millimeter2UorsVector
        {
            get
            {
                // Read once so all three components share a single native lookup.
                var conversionFactor = Millimeter2Uors;

                return new Vector3d(conversionFactor, conversionFactor, conversionFactor);
            }
        }

        /// <summary>
        /// Gives the Conversion factor as a uniform matrix to convert from Millimeter to UORs.
        /// </summary>
        public static Matrix3d Millimeter2UorsMatrix
        {
            get
            {
                var conversionFactor = Millimeter2Uors;

                return BentleyInteropClasses.ComApp.Matrix3dFromScale(conversionFactor);
            }
        }
    } 
}

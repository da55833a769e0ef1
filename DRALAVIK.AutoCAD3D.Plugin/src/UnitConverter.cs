/*
 * Gives factors for converting between drawing units and millimetres for a given Database. A
 * static flag picks the source: when UseMeasurement is true, only the Measurement setting counts
 * (English means inches, anything else millimetres); otherwise the INSUNITS value is looked up in
 * a table. Each millimetre-to-units factor is the reciprocal of the matching units-to-millimetre
 * factor, so multiplying the two gives 1.
 */
using Autodesk.AutoCAD.DatabaseServices;

public class UnitConverter
{
    /// <summary>
    /// This is a shared static value read on every call, so changing it affects all later
    /// conversions in the process.
    /// </summary>
    public static bool UseMeasurement = true;

    static double MM2Measurement(Database _db)
    {
        double ConversionToMM = Measurement2MM(_db);
        // For example, English measurement gives 25.4, so this returns 1/25.4 ≈ 0.03937 drawing
        // units per millimetre.
        ConversionToMM = 1 / ConversionToMM;
        return ConversionToMM;
    }
    static double Measurement2MM(Database _db)
    {
        if(_db.Measurement == MeasurementValue.English)
        {
            return 25.4;
        }
        return 1;
    }
    public static double AcadUnits2MM(Database _db)
    {
        if(UseMeasurement)
        {
            return Measurement2MM(_db);
        }
        return InsUnits2MM(_db);
    }
    public static double MM2AcadUnits(Database _db)
    {
        if (UseMeasurement)
        {
            return MM2Measurement(_db);
        }
        return MM2InsUnits(_db);
    }
    static double MM2InsUnits(Database _db)
    {
        double ConversionToMM = InsUnits2MM(_db);
        // The division cannot be by zero, because every branch of InsUnits2MM returns a positive
        // number.
        ConversionToMM = 1 / ConversionToMM;
        return ConversionToMM;
    }
    static double InsUnits2MM(Database _db)
    {
        switch (_db.Insunits)
        {
            // Undefined units, like any value not listed below, are treated as millimetres with a
            // factor of 1.
            case UnitsValue.Undefined:
                return 1;
            case UnitsValue.Inches: //In
                return 25.4;
            case UnitsValue.Feet: //ft
                // 12 inches × 25.4 mm = 304.8 mm per foot.
                return 12 * 25.4;
            case UnitsValue.Miles: //mi
                return 1609000;
            case UnitsValue.Millimeters: //mm
                return 1;
            case UnitsValue.Centimeters: //cm
                return 10;
            case UnitsValue.Meters: //m
                return 1000;
            case UnitsValue.Kilometers: //km
                return 1000000;
            case UnitsValue.MicroInches: //μ_In
                return 0.0000254;
            case UnitsValue.Mils: //Mil
                return 0.0254;
            case UnitsValue.Yards: //Yd
                return 914.4; 
            case UnitsValue.Angstroms: //Å
                return 0.0000001;
            case UnitsValue.Nanometers: //nm
                return 0.000001;
            case UnitsValue.Microns: //μm
                return 0.001;
            case UnitsValue.Decimeters: //dm
                return 100;
            case UnitsValue.Dekameters: //dam
                return 10000;
            case UnitsValue.Hectometers: //hm
                return 100000;
            case UnitsValue.Gigameters: //Gm
                return 1000000000000;
            case UnitsValue.Astronomical: //au
                return 149597870691000;
            case UnitsValue.LightYears: //ly
                return 9.461e18;
            case UnitsValue.Parsecs: //Pc
                return 3.086e19;
            case UnitsValue.USSurveyFeet: //Foot
                return 304.8;
            case UnitsValue.USSurveyInch: //Inch
                return 25.4;
            case UnitsValue.USSurveyYard: //Yard
                return 914.4;
            case UnitsValue.USSurveyMile: //Mile
                return 1609000;
            default:
                return 1;
        }
    }
}

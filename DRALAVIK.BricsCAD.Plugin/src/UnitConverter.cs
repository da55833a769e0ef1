/// <summary>
/// Gives the scale factor between drawing units and millimetres. The factor comes either from the
/// MEASUREMENT setting, where English counts as inches and anything else as millimetres, or from
/// the INSUNITS table. The public pair picks the source from UseMeasurement, and each
/// millimetre-to-unit factor is the reciprocal of the matching unit-to-millimetre factor.
/// </summary>
public class UnitConverter
{
    /// <summary>
    /// Shared by every caller in the process; changing it switches the factor source for all later
    /// conversions.
    /// </summary>
    public static bool UseMeasurement = true;


    private static double MM2Measurement(Teigha.DatabaseServices.Database _db)
    {
        // Cannot divide by zero, since both sources return only positive factors.
        double d = Measurement2MM(_db);
        d = (1 / d);
        return (d);
    }


    private static double Measurement2MM(Teigha.DatabaseServices.Database _db)
    {
        if (_db.Measurement == Teigha.DatabaseServices.MeasurementValue.English)
        {
            return (25.4);
        }
        else
        {
            return (1);
        }
    }

    /// <summary>
    /// Multiply a length in drawing units by this to get millimetres: with INSUNITS set to Feet, 2
    /// units give 2 × 304.8 = 609.6 mm.
    /// </summary>
    public static double AcadUnits2MM(Teigha.DatabaseServices.Database _db)
    {
        if (UseMeasurement)
            return (Measurement2MM(_db));
        else
            return (InsUnits2MM(_db));
    }

    /// <summary>
    /// Multiply millimetres by this to get drawing units: with MEASUREMENT English, 100 mm ×
    /// (1/25.4) ≈ 3.94 units.
    /// </summary>
    public static double MM2AcadUnits(Teigha.DatabaseServices.Database _db)
    {
        if (UseMeasurement)
            return (MM2Measurement(_db));
        else
            return (MM2InsUnits(_db));
    }



    private static double MM2InsUnits(Teigha.DatabaseServices.Database _db)
    {
        double d = InsUnits2MM(_db);
        d = (1 / d);
        return (d);
    }

    private static double InsUnits2MM(Teigha.DatabaseServices.Database _db)
    {
        switch (_db.Insunits)
        {
            // Unitless drawings count one unit as one millimetre.
            case Teigha.DatabaseServices.UnitsValue.Undefined:    //  Unitless
                return (1.0);
            case Teigha.DatabaseServices.UnitsValue.Inches:    //  Inches
                return (25.4);
            case Teigha.DatabaseServices.UnitsValue.Feet:    //  Feet
                return (12 * 25.4);
            case Teigha.DatabaseServices.UnitsValue.Miles:    //  Miles
                return (1.609e6);
            case Teigha.DatabaseServices.UnitsValue.Millimeters:    //  Millimeters
                return (1);
            case Teigha.DatabaseServices.UnitsValue.Centimeters:    //  Centimeters
                return (10);
            case Teigha.DatabaseServices.UnitsValue.Meters:    //  Meters
                return (1000);
            case Teigha.DatabaseServices.UnitsValue.Kilometers:    //  Kilometers
                return (1000 * 1000);
            case Teigha.DatabaseServices.UnitsValue.Microinches:    //  Microinches
                return (2.54e-5);
            case Teigha.DatabaseServices.UnitsValue.Mils:    //  Mils
                return (0.0254);
            case Teigha.DatabaseServices.UnitsValue.Yards:    //  Yards
                return (36 * 25.4);
            case Teigha.DatabaseServices.UnitsValue.Angstroms:    //  Angstroms
                return ((1.0 / 10000000));
            case Teigha.DatabaseServices.UnitsValue.Nanometers:    //  Nanometers
                return ((1.0 / (1000000.0)));
            case Teigha.DatabaseServices.UnitsValue.Microns:    //  Microns
                return ((1.0 / (1000.0)));
            case Teigha.DatabaseServices.UnitsValue.Decimeters:    //  Decimeters    
                return ((1.0 * 100));
            case Teigha.DatabaseServices.UnitsValue.Dekameters:    //  Dekameters
                return ((1.0 * 1000 * 10));
            case Teigha.DatabaseServices.UnitsValue.Hectometers:    //  Hectometers
                return ((1.0 * 1000 * 100));
            case Teigha.DatabaseServices.UnitsValue.Gigameters:    //  Gigameters
                // The factors run from about 1e-7 up to about 3e19, well inside double range, so
                // every reciprocal stays finite and nonzero.
                return ((1.0 * 1000 * 1000 * 1000 * 1000));
            case Teigha.DatabaseServices.UnitsValue.Astronomical:    //  Astronomical
                                                                     //Units
                return ((1.49597870691e14));
            case Teigha.DatabaseServices.UnitsValue.LightYears:    //  Light Years
                return ((1.0 * 9.461e15 * 1000));
            case Teigha.DatabaseServices.UnitsValue.Parsecs:    //  Parsecs
                return ((3.086e19));
            case Teigha.DatabaseServices.UnitsValue.USSurveyFeet:
                return ((304.8));
            case Teigha.DatabaseServices.UnitsValue.USSurveyInch:
                return ((25.4));
            case Teigha.DatabaseServices.UnitsValue.USSurveyYard:
                return ((36 * 25.4));
            case Teigha.DatabaseServices.UnitsValue.USSurveyMile:
                return ((1.609e6));
            // Any unit value without a case above also falls back to one millimetre per unit.
            default:
                return (1.0);
        }
    }
}

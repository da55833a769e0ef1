using System.Windows.Media.Media3D;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;

public static class UnitConverter
{
    /// <summary>
    /// get the conversion factor from Millimeters to UORs, which depends on the current DGN model
    /// </summary>
    public static double Millimeter2Uors
    {
        get
        {
            // Read on every access, so the factor always follows whichever model is active at that
            // moment.
            var units = Session.Instance.GetActiveDgnModel().GetModelInfo();
            var masterUnit = units.GetMasterUnit();
            var uorPerMaster = units.UorPerMaster;
            // The unit is one thousandth of a metre, so this definition stands for a millimetre.
            var m = new UnitDefinition(UnitBase.Meter, UnitSystem.Metric, 1000, 1, "mm");
            double factor;
            // GetConversionFactorFrom gives how many master units one millimetre is, e.g. 0.001
            // when the master unit is the metre.
            masterUnit.GetConversionFactorFrom(out factor, m);
            // Master units per millimetre times UORs per master gives UORs per millimetre; with
            // 10000 UORs per metre this is 10.
            var factorUorOverMeter = uorPerMaster * factor;
            return factorUorOverMeter;
        }
    }

    /// <summary>
    /// convert Millemeter value into the internal UORs
    /// </summary>
    /// <param name="mm">value in millimeters</param>
    /// <returns>value in UORs</returns>
    public static double mm2Uors(double mm)
    {
        return (mm*Millimeter2Uors);
    }

    /// <summary>
    /// convert UORs into Millimeters
    /// </summary>
    /// <param name="Uor">value in UOR</param>
    /// <returns>value in millimeters</returns>
    public static double Uors2mm(double Uor)
    {
        // Divides by the live factor, so a model with a different unit setup gives a different
        // result for the same UOR value.
        return (Uor/Millimeter2Uors);
    }

    /// <summary>
    /// Vector on Conversion Factors from Millemeters to UORs,
    /// which depends on the selected active model.
    /// </summary>
    public static Vector3D Millimeter2UorsVector
    {
        get
        {
            var factorMillimeterToUOR = Millimeter2Uors;
            return new Vector3D(factorMillimeterToUOR, factorMillimeterToUOR, factorMillimeterToUOR);
        }
    }

    /// <summary>
    /// Matrix for Conversion Factors from Millemeters to UORs
    /// which depends on the selected active model.
    /// The Matrix  is equal a 3D transformation Matrix on Millimeter vector, which can be scaled 
    /// from Millimeters to UORs.
    /// </summary>
    public static Matrix3D Millimeter2UorsMatrix
    {
        get
        {
            var mat = Matrix3D.Identity;
            // Scales all three axes by the same factor, so the matrix only changes length and
            // never direction.
            mat.Scale(Millimeter2UorsVector);
            return mat;
        }
    }
}

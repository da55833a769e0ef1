using Bentley.Interop.MicroStationDGN;

namespace DRALAVIK.MicroStation.AddIn.Utilities
{
    /// <summary>
    /// Makes the millimetre the master and sub unit of the active model until disposed, when the units
    /// remembered at construction are put back.
    /// </summary>
    partial class MillimeterSwitcher
    {
        public void SetToMillimeter()
        {
            var millimeter = new MeasurementUnit { Label = "mm", UnitsPerMeter = 1000 };
            Model.MasterUnit = millimeter;
            Model.SubUnit = millimeter;
        }

        public void Dispose()
        {
            Model.StorageUnit = StorageUnit;
            Model.MasterUnit = MasterUnit;
            Model.SubUnit = SubUnit;
        }
    }
}

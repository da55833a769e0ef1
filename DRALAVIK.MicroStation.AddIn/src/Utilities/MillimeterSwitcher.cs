/*
 * Captures the active model and its storage, master and sub units at construction, keeping them in
 * private properties.
 */
using Bentley.Interop.MicroStationDGN;
using System;

namespace DRALAVIK.MicroStation.AddIn.Utilities
{
    partial class MillimeterSwitcher : IDisposable
    {
        ModelReference Model { get; set; }
        MeasurementUnit StorageUnit { get; set; }
        MeasurementUnit MasterUnit { get; set; }
        MeasurementUnit SubUnit { get; set; }

        public MillimeterSwitcher()
        {
            // Model is read first because the three unit reads come from it.
            Model = BentleyInteropClasses.ComApp.ActiveModelReference;
            StorageUnit = Model.StorageUnit;
            MasterUnit = Model.MasterUnit;
            SubUnit = Model.SubUnit;
        }
    }
}

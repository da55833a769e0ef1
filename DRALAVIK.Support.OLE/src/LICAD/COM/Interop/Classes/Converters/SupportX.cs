using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes.Converters
{
    /// <summary>
    /// Copies a calculated support into the automation shape; a null source gives zeros, empty
    /// lists and null strings.
    /// </summary>
    internal class SupportX : DRALAVIK.Support.Classes.Support, Interfaces.IOleSupport // extends the ISupport with further inheritances and enum types needed in the OCX interface
    {
        internal SupportX(ISupport sup)
        {
            ConfigurationNumber = sup?.ConfigurationNumber ?? 0;
            InternalHeights = sup?.InternalHeights ?? new List<double>();
            PartList = sup?.PartList ?? new List<IPart>();
            LicadDrwNo = sup?.LicadDrwNo;
            HangerMarkNo = sup?.HangerMarkNo;
            HotLoad = sup?.HotLoad ?? 0.0;
            InputLoadIsHotLoad = sup?.InputLoadIsHotLoad ?? true;
            Pipe = sup?.Pipe;
            ColdLoad = sup?.ColdLoad ?? 0.0;
            HydroLoad = sup?.HydroLoad ?? 0.0;
            Height = sup?.Height ?? 0;
            CustomerDrawingNumber = sup?.CustomerDrawingNumber;
            Movement3D = sup?.Movement3D ?? 0.0;
            PresetPosition = sup?.PresetPosition ?? 0.0;
            SpringRate = sup?.SpringRate ?? 0.0;
            RevisionNumber = sup?.RevisionNumber ?? 0;
            Width = sup?.Width ?? 0.0;
            WidthDB = sup?.WidthDB ?? 0.0;
            base.BuildingConnectionPoints = sup?.BuildingConnectionPoints ?? new List<IConnectionPoint>();
            CatalogKind = sup?.CatalogKind;
            Catalog = sup?.Catalog;
            // The reported version is fixed here rather than taken from the source support.
            LicadVersionNumber = new DRALAVIK.Support.Classes.Version(13, 0);
            ForceDeviation = sup?.ForceDeviation ?? 0;
            WorkingRange = sup?.WorkingRange ?? 0.0;
            DYN_LOAD_Hnormal = sup?.DYN_LOAD_Hnormal ?? 0.0;
            DYN_LOAD_Hemergency = sup?.DYN_LOAD_Hemergency ?? 0.0;
            DYN_LOAD_Hfaulted = sup?.DYN_LOAD_Hfaulted ?? 0.0;
            DYN_WEG_POS = sup?.DYN_WEG_POS ?? 0.0;
            DYN_WEG_NEG = sup?.DYN_WEG_NEG ?? 0.0;
            DYN_WEG_HOR = sup?.DYN_WEG_HOR ?? 0.0;
            DYN_WEG_LAT = sup?.DYN_WEG_LAT ?? 0.0;
            DYN_TRAVEL = sup?.DYN_TRAVEL ?? 0.0;
            PresetLoad = sup?.PresetLoad ?? 0.0;
            InputLoad = sup?.InputLoad ?? 0.0;
            DYN_BLOCKPOS = sup?.DYN_BLOCKPOS ?? 0.0;
            zDirection = sup?.zDirection ?? Vector.ZAxis;
            // A null source gets project 1, because 0 is reserved as the database's error value.
            ProjectID = sup?.ProjectID ?? 1; // normally the database uses 1 .. n as project numbers, 0 is invalid (error output number!)
            ProjectDatabase = sup?.ProjectDatabase;
        }

        // returns the catalog used to create this support
        public string UsedCatalog => CatalogKind;

        public string ProjectDatabasePath => ProjectDatabase;

        #region Interfaces.IOleSupport Member
        Interfaces.IOlePartList Interfaces.IOleSupport.PartList => new PartListX(PartList);

        /// <summary>
        /// Numeric LicadDrwNo for Example convert 0001-3-00043 into 430001
        /// </summary>
        long Interfaces.IOleSupport.LicadDrwNo
        {
            get
            {
                // Only the two numbers around a middle "3" are taken; spaces around the dashes are
                // allowed.
                string pattern = @"([0-9]{1,5}) *- *3 *- *([0-9]{1,5})";
                Regex rgx = new Regex(pattern);
                Match match = rgx.Match(LicadDrwNo ?? "");
                // A drawing number that is missing or does not fit the pattern gives 0.
                if (!match.Success) return 0;
                string group1 = match.Groups[1].Value;
                string group2 = match.Groups[2].Value;
                // Second number first, leading zeros dropped on conversion: "0001-3-00043" becomes
                // "000430001", i.e. 430001.
                string group3 = group2 + group1;
                long number = Convert.ToInt64(group3);

                return number;
            }
        }

        /// <summary>
        /// a support pipe definition
        /// </summary>
        Interfaces.IOlePipe Interfaces.IOleSupport.Pipe => base.Pipe == null ? null : new PipeX(base.Pipe);

        /// <summary>
        /// list of building connection points
        /// </summary>
        public Interfaces.IOleConnectionPointCollection BuildingConnectionPoints => new ConnectionPointCollectionX(base.BuildingConnectionPoints);

        /// <summary>
        ///  vertical orientation of the support system
        /// </summary>
        Interfaces.IOlePoint Interfaces.IOleSupport.zDirection => new PointX(zDirection);

        /// <summary>
        /// @deprecated Use ProjectID instead!
        /// key of the project database where this calculation belongs to
        /// </summary>
        ulong Interfaces.IOleSupport.ProjectID => (UInt64)ProjectID;

        Interfaces.IOleSupportHeightCollection Interfaces.IOleSupport.InternalHeights => new InternalHeightsX(InternalHeights);
        #endregion
    }
}

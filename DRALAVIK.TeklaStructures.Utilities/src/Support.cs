/*
 * Turns one deserialized XmlSupport into an ISupport. The nested load and dynamic groups are
 * flattened into top-level properties. Parts, pipe and building connection points are converted
 * into interface implementations, and so is the z-direction. Most absent values are replaced by 0,
 * an empty string, an empty list or SupportAlignments.none. Most setters are private. ProjectID,
 * ProjectDatabase, DYN_WEG_HOR and DYN_WEG_LAT are publicly settable, so they can change after
 * construction. ToString builds a label from the hanger mark and drawing number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.TeklaStructures.Utilities
{
    internal class Support : ISupport
    {
        public int ConfigurationNumber { get; private set; }

        public List<double> InternalHeights { get; private set; }

        public List<IPart> PartList { get; private set; }

        /// <summary>
        ///     Support Drawing No.
        /// </summary>
        public string LicadDrwNo { get; private set; }

        public string HangerMarkNo { get; private set; }

        public double HotLoad { get; private set; }

        public bool InputLoadIsHotLoad { get; private set; }

        public IPipe Pipe { get; private set; }

        public double ColdLoad { get; private set; }

        public double HydroLoad { get; private set; }

        public int Height { get; private set; }

        public string CustomerDrawingNumber { get; private set; }

        public double Movement3D { get; private set; }

        public double PresetPosition { get; private set; }

        public double SpringRate { get; private set; }

        public int RevisionNumber { get; private set; }

        public double Width { get; private set; }

        public double WidthDB { get; private set; }

        public List<IConnectionPoint> BuildingConnectionPoints { get; private set; }

        public string CatalogKind { get; private set; }

        public string Catalog { get; private set; }

        public int ForceDeviation { get; private set; }

        public double WorkingRange { get; private set; }
        public double DYN_LOAD_Hnormal { get; private set; }
        public double DYN_LOAD_Hemergency { get; private set; }
        public double DYN_LOAD_Hfaulted { get; private set; }
        public double DYN_WEG_POS { get; private set; }
        public double DYN_WEG_NEG { get; private set; }
        public double DYN_TRAVEL { get; private set; }
        public double PresetLoad { get; private set; }
        public double InputLoad { get; private set; }
        public double DYN_BLOCKPOS { get; private set; }
        public IVector zDirection { get; private set; }
        /// <summary>
        /// Unlike most properties here, this and ProjectDatabase can be set by callers after
        /// construction.
        /// </summary>
        public long ProjectID { get; set; }
        public string ProjectDatabase { get; set; }
        public SupportAlignments Alignment { get; private set; }
        public double DYN_WEG_HOR { get; set; }
        public double DYN_WEG_LAT { get; set; }

        internal Support(XmlSupport s)
        {
            // Past this check s is non-null, so the fallbacks that matter below are those for
            // absent nested groups and fields.
            if (s == null)
                throw new ArgumentNullException(nameof(s));

            this.ConfigurationNumber = s.ConfigurationNumber;
            // A present list is taken as the same reference, not copied; only a missing one
            // becomes a new empty list.
            this.InternalHeights = s.InternalHeights ?? new List<double>();
            // Each XmlPart is wrapped in a Part, keeping the source order.
            this.PartList = s.Parts.Select(p => (IPart)new Part(p)).ToList();
            this.LicadDrwNo = s.LicadDrwNo;
            this.HangerMarkNo = s.HangerMarkNo;
            // With no Load group, HotLoad, ColdLoad and HydroLoad become 0 and InputLoadIsHotLoad
            // becomes false.
            this.HotLoad = s?.Load != null ? s.Load.HotLoad : 0;      // HOT_LOAD     "Last Betriebs- / Einbaulast (hot)";
            this.InputLoadIsHotLoad = (s?.Load != null && s.Load.InputLoadIsHotLoad);
            // A missing pipe is replaced by a default XmlPipe, so a Pipe object is still built.
            this.Pipe = new Pipe(s?.Pipe ?? new XmlPipe());
            this.ColdLoad = s?.Load != null ? s.Load.ColdLoad : 0;    // COLD_LOAD    "Last Kaltmontagelast (cold)";
            this.HydroLoad = s?.Load != null ? s.Load.HydroLoad : 0;   // HYDRO_LOAD   "Last Wasserdruckprobe (hydro)";
            this.Height = s?.Height ?? 0;
            this.CustomerDrawingNumber = s?.CustomerDrawingNumber ?? string.Empty;
            this.Movement3D = s?.Movement3D ?? 0;
            this.PresetPosition = s?.PresetPosition ?? 0;
            this.SpringRate = s?.SpringRate ?? 0;
            this.RevisionNumber = s?.RevisionNumber ?? 0;
            this.Width = s?.Width ?? 0;
            this.WidthDB = s?.WidthDB ?? 0;
            // A missing list gives an empty list; otherwise each entry becomes a ConnectionPoint
            // in the same order.
            this.BuildingConnectionPoints = s?.BuildingConnectionPoints?.Select(bcp => (IConnectionPoint)new ConnectionPoint(bcp)).ToList() ?? new List<IConnectionPoint>();
            this.CatalogKind = s?.CatalogKind ?? "";
            this.Catalog = s?.Catalog ?? "";
            this.ForceDeviation = s?.ForceDeviation ?? 0;
            this.WorkingRange = s?.WorkingRange ?? 0;
            // Each dynamic value falls back to 0 on its own, whether Dynamic itself or its Load or
            // Travel subgroup is absent.
            this.DYN_LOAD_Hnormal = s?.Dynamic?.Load?.DYN_LOAD_Hnormal ?? 0;
            this.DYN_LOAD_Hemergency = s?.Dynamic?.Load?.DYN_LOAD_Hemergency ?? 0;
            this.DYN_LOAD_Hfaulted = s?.Dynamic?.Load?.DYN_LOAD_Hfaulted ?? 0;
            this.DYN_WEG_POS = s?.Dynamic?.Travel?.DYN_WEG_POS ?? 0;
            this.DYN_WEG_NEG = s?.Dynamic?.Travel?.DYN_WEG_NEG ?? 0;
            this.DYN_TRAVEL = s?.Dynamic?.Travel?.DYN_TRAVEL ?? 0;
            // PresetLoad and InputLoad come from the same Load group as the hot and cold loads,
            // but with the null-conditional form.
            this.PresetLoad = s?.Load?.PresetLoad ?? 0;
            this.InputLoad = s?.Load?.InputLoad ?? 0;
            this.DYN_BLOCKPOS = s?.Dynamic?.DYN_BLOCKPOS ?? 0;
            this.zDirection = new Vector(s?.ZDirection);
            this.ProjectID = s?.ProjectID ?? 0;
            this.ProjectDatabase = s?.ProjectDatabase ?? "";
            // Without an alignment in the source the value is SupportAlignments.none.
            this.Alignment = s?.Alignment ?? SupportAlignments.none;
            this.DYN_WEG_HOR = s?.DYN_WEG_HOR ?? 0;
            this.DYN_WEG_LAT = s?.DYN_WEG_LAT ?? 0;
        }

        /// <summary>
        /// Mark "H1" with drawing "D-100" gives Support "H1" (D-100), and the mark alone gives
        /// Support "H1". Otherwise the label is Support (D-100), which is Support () when both are
        /// empty.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.HangerMarkNo) && !string.IsNullOrEmpty(this.LicadDrwNo))
            {
                return $"Support \"{this.HangerMarkNo}\" ({this.LicadDrwNo})";
            }
            else if (!string.IsNullOrEmpty(this.HangerMarkNo))
            {
                return $"Support \"{this.HangerMarkNo}\"";
            }
            else
            {
                return $"Support ({this.LicadDrwNo})";
            }
        }
    }
}

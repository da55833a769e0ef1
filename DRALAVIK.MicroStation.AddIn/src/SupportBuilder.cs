using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.MstnPlatformNET;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Dralavik.Constructor;
using DRALAVIK.MicroStation.AddIn.Extensions;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.MicroStation.AddIn
{
    /// <summary>
    /// Builds each support that LICAD or an L3D file reports as one cell "DRALAVIK Support: &lt;mark&gt;" in the
    /// active model: the painted parts, placed by their anchors and the support's anchor, with the support's
    /// item data attached.
    /// </summary>
    static class SupportBuilder
    {
        /// <summary>
        /// Lines "SupportBuilder (&lt;severity&gt;) : &lt;message&gt;" from building the construction.
        /// </summary>
        public static event EventLog Log;

        public static bool UseZoomToSupport { get; set; }

        public static bool UseInterActivePlacing { get; set; }

        public static void Build(ISupport support)
        {
            Construction construction;
            Constructor.LogEvent += Constructor_LogEvent;
            try
            {
                construction = Constructor.GetConstructionFor(support);
            }
            finally
            {
                Constructor.LogEvent -= Constructor_LogEvent;
            }

            // Each part is painted in its own frame; its anchor reaches the solid through the group
            // that Paint opens, and the builder scales millimetres to UORs.
            var parts = new List<Tuple<Solid, ConstructionPart>>();
            if (construction is ConstructionGroup group)
            {
                foreach (var part in group.Members.OfType<ConstructionPart>().Where(p => p.LinkedObject != null))
                {
                    Solid solid = null;
                    var builder = new MicroStationBuilder();
                    builder.NewSolid3d += s => solid = s;
                    var painter = new MicroStationPainter(builder) { CurrentConstructionName = part.Name };
                    part.Paint(painter);
                    if (solid?.element != null)
                        parts.Add(Tuple.Create(solid, part));
                }
            }
            if (parts.Count == 0)
                return;

            string name = string.IsNullOrEmpty(support.HangerMarkNo) ? support.LicadDrwNo : support.HangerMarkNo;
            var cell = CellHeaderElement.CreateOrphanCellElement(Session.Instance.GetActiveDgnModel(), "DRALAVIK Support: " + name, parts.Select(p => p.Item1.element).ToList());
            // Rotation about the origin first, then the move to the support's place.
            var uors = global::UnitConverter.Millimeter2Uors;
            cell.TransformBy(construction.Anchor.Orientation);
            cell.Move(construction.Anchor.Position.X * uors, construction.Anchor.Position.Y * uors, construction.Anchor.Position.Z * uors);
            cell.AddToModel();
            DralavikItemTypeLibrary.AttachSupportDataToSupportCell(cell, parts, support);
        }

        private static void Constructor_LogEvent(object sender, LogEventArgs e)
        {
            Log?.Invoke(String.Format("SupportBuilder ({0}) : {1}", e.Severity, e.Message));
        }
    }
}

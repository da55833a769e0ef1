using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravarix.Dralavik.Constructor.SingleParts;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using DRALAVIK.Support.Interface;

namespace Dravarix.Dralavik.Constructor
{
    public enum Severity
    {
        Info,
        Warning,
        Error,
    }

    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(Severity severity, string message)
        {
            Severity = severity;
            Message = message;
        }

        public Severity Severity { get; }
        public string Message { get; }
    }

    /// <summary>
    /// Builds the constructions the hosts paint: a support from its parts, or one catalogue part from its
    /// parameters; and holds the catalogue. Units are mm. Each part is drawn plainly from its own
    /// dimensions, as a cylinder along its local Z.
    /// </summary>
    public static class Constructor
    {
        /// <summary>Colour name of the painted parts (one the hosts map to RGB).</summary>
        private const string PartColor = "SilverSteel";
        /// <summary>Size of a part whose data give none (mm).</summary>
        private const double DefaultSize = 10;

        private static readonly Lazy<IEnumerable<IDralavikType>> catalog = new Lazy<IEnumerable<IDralavikType>>(() =>
        {
            using var stream = typeof(Constructor).Assembly.GetManifestResourceStream("Dravarix.Dralavik.Constructor.Catalog.txt");
            using var reader = new StreamReader(stream);
            return Catalog.Read(reader);
        });

        /// <summary>Reports what could not be built; raised inside GetConstructionFor.</summary>
        public static event EventHandler<LogEventArgs> LogEvent;

        /// <summary>The catalogue, loaded on first use (thread safe).</summary>
        public static IEnumerable<IDralavikType> AllTypes => catalog.Value;

        public static IEnumerable<IDralavikType> Types => AllTypes;

        /// <summary>
        /// A group placed at the pipe point (Z along the support's Z, X along the pipe) with one part per
        /// support part, each placed by its position and turns.
        /// </summary>
        public static Construction GetConstructionFor(ISupport support)
        {
            var members = new List<Construction>();
            if (support.PartList == null || support.PartList.Count == 0)
                Log(Severity.Error, $"Support {support.HangerMarkNo}: no parts to build");
            foreach (var part in support.PartList ?? new List<IPart>())
            {
                if (part == null)
                {
                    Log(Severity.Warning, $"Support {support.HangerMarkNo}: empty part entry skipped");
                    continue;
                }
                var height = First(part.E_Dim, part.Length, part.Width);
                var diameter = First(part.PipeDiameter, part.Width);
                if (double.IsNaN(height) && double.IsNaN(diameter))
                    Log(Severity.Warning, $"Part {part.PartNo}: no dimension given, drawn {DefaultSize} mm");
                members.Add(Part(part.PartNo, part, () => Placement.PartAnchor(part), Size(height), Size(diameter)));
            }
            return new ConstructionGroup(support.HangerMarkNo, support, () => Placement.SupportAnchor(support), members);
        }

        /// <summary>
        /// One catalogue part at the origin, sized by the parameters given (captions compared upper case
        /// with "_" for spaces): height E (else L), diameter B (else WIDTH).
        /// </summary>
        public static ConstructionPart GetConstructionFor(IDralavikPart part, IEnumerable<IParameter> parameters)
        {
            var values = new Dictionary<string, double>();
            foreach (var parameter in parameters ?? part.Parameters)
                values[parameter.Caption.Replace(" ", "_").ToUpper()] = parameter.Value;
            double Value(string caption) => values.TryGetValue(caption, out var value) ? value : double.NaN;
            var height = First(Value("E"), Value("L"));
            var diameter = First(Value("B"), Value("WIDTH"));
            if (double.IsNaN(height) && double.IsNaN(diameter))
                Log(Severity.Warning, $"Part {part.Caption}: no dimension given, drawn {DefaultSize} mm");
            return Part(part.Caption, part, Placement.Origin, Size(height), Size(diameter));
        }

        private static ConstructionPart Part(string name, object linkedObject, Func<Anchor> placement, double height, double diameter)
            => new ConstructionPart(name, linkedObject, placement, PartColor, painter => Placement.Cylinder(painter, height, diameter));

        /// <summary>The first value above 0 (NaN when none: an unset dimension is NaN).</summary>
        private static double First(params double[] values)
        {
            foreach (var value in values)
                if (value > 0)
                    return value;
            return double.NaN;
        }

        private static double Size(double value) => double.IsNaN(value) ? DefaultSize : value;

        private static void Log(Severity severity, string message) => LogEvent?.Invoke(null, new LogEventArgs(severity, message));
    }
}

/*
 * Checks the construction catalogue of symbol types and clamp parts, the cloning of part
 * parameters, the building of a construction group from a support, and the fillet arc helper of
 * the 2D geometry.
 */
using System.Collections.Generic;
using System.Linq;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Catalogs;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using Xunit;

namespace DRALAVIK.Tests.Dravarix
{
    using Support = DRALAVIK.Support.Classes.Support;

    public class ConstructorTests
    {
        [Fact]
        public void CatalogueHoldsTheSymbolTypesAndTheClampParts()
        {
            var types = Constructor.AllTypes.ToList();
            // Captions the Smart 3D symbols look their type up by (018 Type*.cs), matched with ==.
            foreach (var caption in new[] { "Type 36", "Type 11 with support brackets (type 71)", "Type [34].....-IP", "Type 79..[38]7", "Type 57..[2-9]." })
                Assert.Single(types, t => t.Caption == caption);
            // The catalogue holds exactly 100 types, and Type 45 has exactly one parameter,
            // captioned L.
            Assert.Equal(100, types.Count);
            Assert.Equal("L", Assert.Single(types.Single(t => t.Caption == "Type 45").Parameters).Caption);

            var clamps = types.Single(t => t.Caption == "Type 36");
            Assert.Equal(257, clamps.Parts.Count());
            // Part 364615 carries one parameter, E. It is a distance whose value of 425 equals its
            // minimum, with 510 as its maximum.
            var e = Assert.Single(Constructor.Types.SelectMany(t => t.Parts).Single(p => p.Caption == "364615").Parameters);
            Assert.Equal(("E", ParameterType.Distance, 425d, 425d, 510d), (e.Caption, e.Type, e.Value, e.Min, e.Max));
            // A part number stands under one type only.
            Assert.Equal(257, types.SelectMany(t => t.Parts).Select(p => p.Caption).Distinct().Count());
        }

        [Fact]
        public void CloneWithKeepsTheBoundsNotGiven()
        {
            var e = Constructor.AllTypes.Single(t => t.Caption == "Type 36").Parts.First().Parameters.Single();
            // Only the value and the upper bound are passed, so the lower bound has to come from
            // the original and clone.Min must equal e.Min.
            var clone = e.CloneWith(300, Xmax: 400);
            Assert.Equal((300d, e.Min, 400d), (clone.Value, clone.Min, clone.Max));
        }

        [Fact]
        public void SupportBecomesAGroupWithOnePartPerSupportPart()
        {
            var clamp = new Part { PartNo = "360311", E_Dim = 120 };
            var nut = new Part { PartNo = "NUT M12" };
            var support = new Support { HangerMarkNo = "H-1", PartList = new List<IPart> { clamp, nut } };
            var log = new List<LogEventArgs>();
            void Log(object sender, LogEventArgs e) => log.Add(e);

            // LogEvent is static, so the handler is removed right after the call. That keeps
            // messages from other tests out of this list.
            Constructor.LogEvent += Log;
            var construction = Constructor.GetConstructionFor(support);
            Constructor.LogEvent -= Log;

            var group = Assert.IsType<ConstructionGroup>(construction);
            Assert.Same(support, group.LinkedObject);
            Assert.Equal("H-1", group.Name);
            // Members follow PartList order, and each one links back to its part object and is
            // named by its PartNo.
            Assert.Equal(new object[] { clamp, nut }, group.Members.Select(m => m.LinkedObject));
            Assert.Equal(new[] { "360311", "NUT M12" }, group.Members.Select(m => m.Name));
            Assert.All(group.Members, m => Assert.IsType<ConstructionPart>(m));
            // Only the part without any dimension is reported (drawn at a default size), as a warning.
            var warning = Assert.Single(log);
            Assert.Equal("Warning", warning.Severity.ToString());
            Assert.Contains("NUT M12", warning.Message);
        }

        [Fact]
        public void FilletArcIsTangentToBothArms()
        {
            var corner = new Point2D(10, 0);
            // The corner is (10,0), the arms are (-10,0) and (0,10), and the radius is -2. The arc
            // starts 2 back along the first arm at (8,0), ends 2 along the second arm at (10,2)
            // and is centred at (8,2), with start and end angles of -90 and 0. The radius comes
            // back as 2, and the values are rounded to 9 digits to absorb floating error.
            var arc = ArcSegment.TryFromFillet(corner, new Vector2D(-10, 0), new Vector2D(0, 10), -2);
            Assert.Equal(new double[] { 8, 0, 10, 2, 8, 2, 2, -90, 0 },
                new[] { arc.Start.X, arc.Start.Y, arc.End.X, arc.End.Y, arc.Center.X, arc.Center.Y, arc.Radius, arc.StartAngle, arc.EndAngle }.Select(v => System.Math.Round(v, 9)));
            // Parallel or zero-length arms give no arc.
            Assert.Null(ArcSegment.TryFromFillet(corner, new Vector2D(-1, 0), new Vector2D(1, 0), 2));
            Assert.Null(ArcSegment.TryFromFillet(corner, new Vector2D(0, 0), new Vector2D(0, 1), 2));
        }
    }
}

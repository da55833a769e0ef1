/*
 * Tests of the core Support and Part classes. The first test runs AddMissingNuts and then PostFix
 * on an "RS" catalog support of three parts, and checks the part order, nut positions and widths
 * it expects afterwards. The second checks how PostFix turns the Dimension text of parts into
 * Length and Width. The last checks that the Part indexer accepts a value only of the parameter's
 * own type.
 */
using System.Collections.Generic;
using System.Linq;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using Xunit;

namespace DRALAVIK.Tests.Core
{
    using Support = DRALAVIK.Support.Classes.Support;

    public class SupportTests
    {
        /// <summary>
        /// Sets PartNo and OrderPartNo both to partNo and places the part at (0, 0, z); Length
        /// stays NaN unless a length is given.
        /// </summary>
        static Part NewPart(string partNo, string dimension, double z = 0, double length = double.NaN) =>
            new Part { PartNo = partNo, OrderPartNo = partNo, Dimension = dimension, Position = new Point(0, 0, z), Length = length };

        [Fact]
        public void AddMissingNutsAndPostFixOnRsSupport()
        {
            // Rod at Z 100 with length 600, so its two ends lie at Z 100 and 100 + 600 = 700.
            var rod = NewPart("662012", "M12", 100, 600);
            var support = new Support
            {
                Catalog = "RS",
                LicadVersionNumber = new Version(0, 9),
                Width = 300,
                WidthDB = 310,
                PartList = new List<IPart> { NewPart("451220", "D219"), rod, NewPart("250110", "") },
            };

            // Three parts go in, and after both calls six are expected, in the order asserted
            // below.
            support.AddMissingNuts();
            support.PostFix();

            // the rod keeps its own data; the part after it is cloned, then both nuts follow
            Assert.Equal(new[] { "451220", "662012", "250110", "250110", "632068", "632068" }, support.PartList.Select(p => p.PartNo));
            Assert.Equal(600, rod.Length);
            var nuts = support.PartList.Skip(4).ToList();
            // One nut is expected at each end of the rod: at its own Z of 100 and at 100 + 600 =
            // 700.
            Assert.Equal(new[] { 100.0, 700.0 }, nuts.Select(n => n.Position.Z));
            Assert.All(nuts, n => Assert.Equal(0, n.Length));
            // RS: only parts that need a width take the support's widths
            Assert.Equal((300.0, 310.0), (support.PartList[0].Width, support.PartList[0].DB_Width));
            Assert.True(double.IsNaN(rod.Width));
            Assert.Equal(SupportAlignments.Vertical, support.Alignment);
        }

        [Fact]
        public void PostFixReadsDimensionText()
        {
            var damper = NewPart("203912", "450");
            var clamp = NewPart("451220", "D219", length: 250);
            var beam = NewPart("762218", "40x250");
            var unreadable = NewPart("203912", "n/a", length: 300);
            var support = new Support { PartList = new List<IPart> { damper, clamp, beam, unreadable } };

            support.PostFix();

            // The damper's text "450" is expected to become its length, 450.
            Assert.Equal(450, damper.Length);
            // "D219" is not read as a length, so the clamp keeps its given 250.
            Assert.Equal(250, clamp.Length);
            // "40x250" is expected to split into width 40 and length 250.
            Assert.Equal((40.0, 250.0), (beam.Width, beam.Length));
            // text that is no number leaves the length as it was
            Assert.Equal(300, unreadable.Length);
        }

        [Fact]
        public void PartParameterTakesOnlyAValueOfItsType()
        {
            var part = NewPart("451220", "D219");

            part["Weight"] = 2.5;
            Assert.Equal(2.5, part.Weight);
            // An int 3 is rejected for a double parameter rather than converted, and the stored
            // 2.5 stays.
            Assert.Throws<System.Exception>(() => part["Weight"] = 3);
            Assert.Equal(2.5, part.Weight);
        }
    }
}

/*
 * Drives the MicroStation add-in through the entry points the host uses. The key-in table embedded
 * in the add-in assembly is parsed as XML, a key-in text is matched against it, and the named
 * static handler is invoked by reflection. The tests check that the table and its handlers agree
 * and that constructing the add-in wires up the painter settings. They also check that LITYPE
 * draws lines into the active model, that the place-support key-in installs a tool whose dynamic
 * frames draw a sketch, and that part data lands in the add-in's item type library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Xunit;

namespace DRALAVIK.Tests.MicroStationAddIn
{
    /// <summary>
    /// The add-in driven as MicroStation drives it: key-ins through the add-in's key-in table, tools through data
    /// points and cursor frames. Only paths free of WPF, COM and the host's native units run here.
    /// </summary>
    public class AddInTests
    {
        /// <summary>
        /// This is the add-in's assembly, found through a type it contains. Key-in resources and
        /// handler types are looked up in it.
        /// </summary>
        private static readonly Assembly AddIn = typeof(global::DRALAVIK.MicroStation.AddIn.Tests).Assembly;
        /// <summary>
        /// Every element of the key-in tree lives in this XML namespace, so each Descendants or
        /// Elements lookup has to prefix its name with Ns.
        /// </summary>
        private static readonly XNamespace Ns = "http://www.bentley.com/schemas/1.0/MicroStation/AddIn/KeyinTree.xsd";

        /// <summary>The key-in table the add-in attribute names.</summary>
        private static XDocument KeyinTree()
        {
            // The attribute gives both the task ID and the manifest resource name of the key-in
            // tree. The stream is disposed once the document has loaded.
            var attribute = typeof(global::DRALAVIK.MicroStation.AddIn.AddIn).GetCustomAttribute<AddInAttribute>();
            Assert.Equal("LISEGAADDIN", attribute.MdlTaskID);
            using (var stream = AddIn.GetManifestResourceStream(attribute.KeyinTree))
                return XDocument.Load(stream);
        }

        /// <summary>Runs the handler of the longest key-in the text starts with; the rest is its argument.</summary>
        private static void KeyIn(string text)
        {
            // A space is appended to the text and to each key-in, so a match must end on a word
            // boundary and SUPPORT does not match SUPPORTS. Among the matches the longest key-in
            // wins over any shorter one that is also a prefix, and First throws when nothing
            // matches.
            var handler = KeyinTree().Descendants(Ns + "KeyinHandler")
                .Where(h => (text + " ").StartsWith(h.Attribute("Keyin").Value + " ", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(h => h.Attribute("Keyin").Value.Length).First();
            // Function holds a full type name and a method name joined at the last dot. GetType
            // with true throws if the type is missing.
            var function = handler.Attribute("Function").Value;
            var type = AddIn.GetType(function.Substring(0, function.LastIndexOf('.')), true);
            var method = type.GetMethod(function.Substring(function.LastIndexOf('.') + 1), BindingFlags.Public | BindingFlags.Static);
            // For DRALAVIK PLACE SUPPORT 1 219.1 the handler receives "1 219.1", and a bare key-in
            // passes an empty string.
            method.Invoke(null, new object[] { text.Substring(handler.Attribute("Keyin").Value.Length).Trim() });
        }

        [Fact]
        public void EveryKeyinOfTheTableReachesItsHandler()
        {
            var tree = KeyinTree();
            // Tables are indexed by ID so that SubtableRef links can be followed.
            var tables = tree.Descendants(Ns + "KeyinTable").ToDictionary(t => t.Attribute("ID").Value);
            var handlers = tree.Descendants(Ns + "KeyinHandler").ToList();
            // The table must hold exactly 11 handlers.
            Assert.Equal(11, handlers.Count);
            foreach (var handler in handlers)
            {
                // Each word is a keyword of the table the previous word leads to.
                XElement table = tree.Descendants(Ns + "RootKeyinTable").Single();
                var words = handler.Attribute("Keyin").Value.Split(' ');
                for (int i = 0; i < words.Length; i++)
                {
                    // Single fails if the word is missing from the table or appears there twice.
                    var keyword = table.Elements(Ns + "Keyword").Single(k => k.Attribute("CommandWord").Value == words[i]);
                    var subtable = keyword.Attribute("SubtableRef")?.Value;
                    // A keyword leads to a subtable exactly when more words follow it, so middle
                    // words must branch and the last word must end the chain. The key-in text
                    // serves as the failure message.
                    Assert.True((subtable == null) == (i == words.Length - 1), handler.Attribute("Keyin").Value);
                    if (subtable != null)
                        table = tables[subtable];
                }
                var function = handler.Attribute("Function").Value;
                var type = AddIn.GetType(function.Substring(0, function.LastIndexOf('.')), true);
                var method = type.GetMethod(function.Substring(function.LastIndexOf('.') + 1), BindingFlags.Public | BindingFlags.Static);
                Assert.NotNull(method);
                // Handlers must be public static with one string parameter, which is how KeyIn
                // invokes them.
                Assert.Equal(typeof(string), method.GetParameters().Single().ParameterType);
            }
            // No two handlers share a key-in text, so the longest match in KeyIn is never
            // ambiguous.
            Assert.Equal(handlers.Count, handlers.Select(h => h.Attribute("Keyin").Value).Distinct().Count());
        }

        [Fact]
        public void LoadingTheAddInGivesThePainterItsSettings()
        {
            // Constructing the add-in is all the test does here; it then checks the side effect on
            // the painter's settings singleton.
            new global::DRALAVIK.MicroStation.AddIn.AddIn(IntPtr.Zero);

            var settings = global::DRALAVIK.MicroStation.Painter.Settings.Instance;
            // The painter's settings are the plug-in settings object itself.
            Assert.Same(global::DRALAVIK.MicroStation.AddIn.PluginSettings.Instance, settings);
            var red = settings.GetColor("RedCoat");
            Assert.Equal((139, 0, 0), (red.Item1, red.Item2, red.Item3));
            Assert.Equal("1", settings.SupportLevel);
        }

        [Fact]
        public void LitypeDrawsTheTestPathInUors()
        {
            var model = Session.Instance.GetActiveDgnModel();
            // Counting first lets the test pick out only the elements that LITYPE adds.
            var before = model.Elements.Count;

            KeyIn("LITYPE");

            // Millimetres times 10 UORs per millimetre (master unit metre, 10000 UORs per metre).
            var lines = model.Elements.Skip(before).ToList();
            Assert.All(lines, l => Assert.IsType<LineElement>(l));
            var path = lines.Select(l => l.Points.ToList()).ToList();
            // The start of each line plus the end of the last one trace a path around a 1000-unit
            // square that ends halfway up its left side, at (0,500).
            Assert.Equal(new[] { (0.0, 0.0), (1000.0, 0.0), (1000.0, 1000.0), (0.0, 1000.0), (0.0, 500.0) },
                path.Select(p => (p[0].X, p[0].Y)).Concat(new[] { (path.Last()[1].X, path.Last()[1].Y) }));
        }

        [Fact]
        public void PlaceSupportKeyinInstallsTheToolWithConfigAndPipeDiameter()
        {
            // KeyIn passes "1 219.1" as the argument, meaning configuration 1 and a pipe diameter
            // of 219.1.
            KeyIn("DRALAVIK PLACE SUPPORT 1 219.1");

            var tool = DgnPrimitiveTool.Active;
            Assert.Equal("CreateLicadTool", tool?.GetType().Name);
            Assert.Equal("Select pipe center point", NotificationManager.Prompts.Last());

            // Config 1 sketches the pipe as a circle of the key-in's diameter around the cursor, and the rod.
            var cursor = new DPoint3d(1000, 2000, 3000);
            tool.DynamicFrame(cursor);
            var circle = Assert.Single(RedrawElems.Drawn.OfType<ArcElement>());
            // Every circle point lies at 219.1 / 2 * 10 = 1095.5 from the cursor: the diameter is
            // halved and scaled by 10 UORs per millimetre.
            Assert.All(circle.Points, p => Assert.Equal(219.1 / 2 * 10, Math.Sqrt((p - cursor).X * (p - cursor).X + (p - cursor).Y * (p - cursor).Y + (p - cursor).Z * (p - cursor).Z), 6));
            // Exactly one line, the rod, is drawn next to the circle.
            Assert.Single(RedrawElems.Drawn.OfType<LineElement>());

            // Without a diameter the sketch draws 300 mm.
            KeyIn("DRALAVIK PLACE SUPPORT 1");
            DgnPrimitiveTool.Active.DynamicFrame(cursor);
            // A 300 mm diameter gives a 150 mm radius, which is 1500 UORs, and the first arc point
            // sits that far below the cursor in Z.
            Assert.Equal(-1500, Assert.Single(RedrawElems.Drawn.OfType<ArcElement>()).Points.First().Z - cursor.Z, 6);
        }

        [Fact]
        public void PartDataGoesIntoThePartItemOfTheLibrary()
        {
            var model = Session.Instance.GetActiveDgnModel();
            // The cell's name carries the part number, and a single unit line gives the cell a
            // member.
            var cell = CellHeaderElement.CreateOrphanCellElement(model, "DRALAVIK Part: 364615",
                new List<Element> { new LineElement(model, null, new DSegment3d(DPoint3d.Zero, DPoint3d.FromXYZ(1, 0, 0))) });

            // Attaching is expected to create the library in the active file, so exactly one
            // library exists afterwards.
            global::DRALAVIK.MicroStation.AddIn.DralavikItemTypeLibrary.AttachPartDataToPartCell(cell, "364615");

            var library = Assert.Single(Session.Instance.GetActiveDgnFile().ItemTypeLibraries);
            Assert.Equal("DRALAVIK 2019.0", library.Name);
            Assert.Equal(new[] { "Part", "Support" }, library.ItemTypes.Select(t => t.Name));
            var item = Assert.Single(cell.Items);
            // The attached item belongs to the first item type, Part.
            Assert.Same(library.ItemTypes[0], item.ItemType);
            Assert.Equal("364615", item["PartNo"].StringValue);
            // Only the part number is supplied, so the dimension property holds NaN rather than 0.
            Assert.True(double.IsNaN(item["E__x0020__dimension"].DoubleValue));
        }
    }
}

/*
 * Drives the Smart3D plug-in HangerProg with host parameters the tests build. PipeSupport
 * describes a support on a horizontal pipe, AnswerDialog queues the answer to the next Windows
 * Forms dialog, and an L3D file in a per-test folder supplies the support. ComputePositions reads
 * the file and fills the part list, getPart returns each part's catalogue data, and
 * SpecialBehaviour places the part. The tests also cover logging, editing the configuration,
 * temperature rules and wall connections. PluginSettings.Instance is shared by all tests, so each
 * test sets the mode and rule switch it needs.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRALAVIK.S3D.Plugin;
using System.Globalization;
using Ingr.SP3D.Common.Client.Services;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Route.Middle;
using Ingr.SP3D.Support.Client;
using Ingr.SP3D.Support.Middle;
using Xunit;

namespace DRALAVIK.Tests.Smart3D
{
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// The folder is per instance. xUnit creates an instance for each test, and Dispose removes
        /// the folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "s3d-" + Guid.NewGuid().ToString("N"));

        public PluginTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// A static support file (record 090) with one pipe clamp, 360311, with E 110, and the pipe
        /// position 1000, 2000, 3000 in the global info row.
        /// </summary>
        static readonly string[] L3d =
        {
            "$*     997: LICAD Version: 10.3.0.50",
            "$*     998: L3D Version: 10.3.0",
            "$*     002: =DRW-0001",
            "$*     003: =HM-001",
            "$*     090: 5",
            "$*     091: 5",
            "$*     092: 4.8",
            "$*     112: 219.1",
            "$*     Catalogue#: 2",
            "$*         global info start",
            "Height Width WidthDB X Xangle Y Yangle Z Zangle",
            "800 0 0 1000.0 0 2000.0 0 3000.0 0",
            "$*         global info end",
            "$*         partslist start",
            "Type    Ori Rot90 Ori_Bottom E_DIM   Pipe    Width  X-Value  Y-Value  Z-Value  Top-Con No  Typ           Qty Weight  Material  Description             Dimension       WidthDB",
            "360311  0   0     0          110.0   219.1   0      0.0      0.0      0.0      0       1   360311        1   4.20    S235      Pipe clamp              D219            0",
            "$*         partslist end",
        };

        /// <summary>Answers the next dialog of Windows Forms: types the file name, if any, and presses the button.</summary>
        internal static void AnswerDialog(string button, string file = null)
        {
            // The Windows Forms timer ticks on the UI thread, so it also fires inside the modal
            // loop of a dialog opened after this call. The answer must therefore be queued before
            // the call that opens the dialog.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // It polls every 200 ms until a form is open, then stops so that only one dialog
                // is answered.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault();
                if (dialog == null) return;
                timer.Stop();
                var controls = All(dialog).ToList();
                if (file != null)
                {
                    Label label = controls.OfType<Label>().First(l => l.Text == "File name:");
                    // The file name box is the combo box closest in height to the File name:
                    // label.
                    controls.OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - label.Top)).First().Text = file;
                }
                controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            };
            timer.Start();
        }

        /// <summary>
        /// Walks the controls depth first, each control before its children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> All(Control control)
            => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>What the host knows of a support on one horizontal pipe (metres, N, K).</summary>
        internal static HgrParameters PipeSupport()
        {
            // The position is 1, 2, 3 m. A route diameter of 0.2191 m is 219.1 mm, insulation of
            // 0.05 m is 50 mm, and 393.15 K is 120 °C.
            var parameters = new HgrParameters { SupportPosition = new Position(1, 2, 3), SupportMaxLoad = 5000 };
            parameters.Routes.Add(new HgrParameters.Route { OuterDiameter = 0.2191, Insulation = 0.05, Temperature = 393.15 });
            parameters.SupportAttributes["Name"] = "HM-001";
            parameters.PartOccurence = new SupportComponent();
            // The occurrence properties the plug-in writes are registered with null values, and
            // Value reads them back later.
            foreach (string name in new[] { "PLUGIN", "ORI", "ORI_BOTTOM", "ROT90", "E" })
                parameters.PartOccurence.SetPropertyValue(new PropertyValueDouble("IJOAHgrLSV3_Type36", name, null));
            parameters.PartOccurence.SetPropertyValue(new PropertyValueString("IJOAHgrLSV3_Plugin", "LiPartDescription", null));
            return parameters;
        }

        static double Value(SupportComponent occurrence, string name) => ((PropertyValueDouble)occurrence.GetPropertyValue("IJOAHgrLSV3_Type36", name)).PropValue.Value;

        [Fact]
        public void Cycle_InL3dImportMode_PlacesEachPartOfThePickedFile()
        {
            string file = Path.Combine(dir, "HM-001.l3d");
            File.WriteAllLines(file, L3d);
            // The settings are a shared singleton, so each test sets the mode and the rule switch
            // itself.
            PluginSettings.Instance.CurrentPluginMode = PluginSettings.PluginModes.L3dImport;
            PluginSettings.Instance.UseTemperatureRules = false;
            var plugin = new DRALAVIK.S3D.Plugin.HangerProg();
            HgrParameters parameters = PipeSupport();

            // This is queued first because ComputePositions opens the file dialog.
            AnswerDialog("Open", file);
            // 0 means success, and the file holds one part.
            Assert.Equal(0, plugin.ComputePositions(ref parameters));
            Assert.Equal(1, plugin.NumberParts);
            Assert.Equal("DRW-0001", parameters.SupportAttributes["LI_LicadDrwNo"]);
            // Record 090 makes this a static support.
            Assert.Equal("NO", parameters.SupportAttributes["LI_IsDynSupport"]);

            string name = null, path = null, dbName = null;
            Position position = null;
            Vector xDir = null, yDir = null;
            // Parts are counted from 1.
            Assert.Equal(0, plugin.getPart(1, ref name, ref path, ref dbName, ref position, ref xDir, ref yDir));
            // The name and the database name both come out as the part number, and the path is the
            // MN V3 catalogue with two trailing separators.
            Assert.Equal(("360311", @"Hangers and Supports\DRALAVIK V3\MN\\", "360311"), (name, path, dbName));
            // The position is in millimetres, straight from the file's global info row.
            Assert.Equal((1000.0, 2000.0, 3000.0), (position.X, position.Y, position.Z));
            // Length is the part's E, 110.
            Assert.Equal(110.0, plugin.Length);

            Assert.Equal(0, plugin.SpecialBehaviour(ref parameters));
            Position origin = parameters.PartTransformationMatrix.Origin;
            // rod top 0.8 m above the pipe, the clamp's origin at its bottom: 0.11 m below the rod top
            Assert.Equal((1.0, 2.0, 3.69), (origin.X, origin.Y, Math.Round(origin.Z, 9)));
            // E is written in metres, so 110 becomes 0.11. PLUGIN is set to 1 and ORI to 0.
            Assert.Equal((1.0, 0.0, 0.11), (Value(parameters.PartOccurence, "PLUGIN"), Value(parameters.PartOccurence, "ORI"), Value(parameters.PartOccurence, "E")));
            Assert.Equal("Pipe clamp", ((PropertyValueString)parameters.PartOccurence.GetPropertyValue("IJOAHgrLSV3_Plugin", "LiPartDescription")).PropValue);

            // Cancelling the file dialog makes ComputePositions fail with -1 and empties the part
            // list.
            AnswerDialog("Cancel");
            Assert.Equal(-1, plugin.ComputePositions(ref parameters));
            Assert.Equal(0, plugin.NumberParts);
        }
    
        [Fact]
        public void SpecialBehaviour_StandsADynamicSupportOnAVerticalPipeUpright()
        {
            // a dynamic support (record 205) with a vertical pipe clamp (45....) as its second part
            var lines = L3d.Select(l => l.Replace("090: 5", "205: 5")).ToList();
            // The new row is inserted before the last line, partslist end, so it becomes part 2.
            lines.Insert(lines.Count - 1, "450311  0   0     0          110.0   219.1   0      0.0      0.0      0.0      0       2   450311        1   4.20    S235      Riser clamp             D219            0");
            string file = Path.Combine(dir, "HM-002.l3d");
            File.WriteAllLines(file, lines);
            PluginSettings.Instance.CurrentPluginMode = PluginSettings.PluginModes.L3dImport;
            PluginSettings.Instance.UseTemperatureRules = false;
            var plugin = new DRALAVIK.S3D.Plugin.HangerProg();
            HgrParameters parameters = PipeSupport();
            // The first route direction points along Z, so the pipe is vertical.
            parameters.Routes[0].Directions = new[] { new Vector(0, 0, 1), new Vector(1, 0, 0), new Vector(0, 1, 0) };

            AnswerDialog("Open", file);
            Assert.Equal(0, plugin.ComputePositions(ref parameters));
            string name = null, path = null, dbName = null;
            Position position = null;
            Vector xDir = null, yDir = null;
            Assert.Equal(0, plugin.getPart(1, ref name, ref path, ref dbName, ref position, ref xDir, ref yDir));
            Assert.Equal(0, plugin.SpecialBehaviour(ref parameters));
            Position origin = parameters.PartTransformationMatrix.Origin;
            // upright along the pipe: the clamp 0.11 m below the rod top, 0.8 m above the pipe
            Assert.Equal((1.0, 2.0, 3.69), (origin.X, origin.Y, Math.Round(origin.Z, 9)));
        }

        [Fact]
        public void LogAndPrint_LogsAnExceptionRaisedBeforeItIsThrown()
        {
            DRALAVIK.S3D.Plugin.HangerProg.LogAndPrint(new DllNotFoundException("LICAD.lif"));
            // The host error handler's lines are expected to carry the exception's message in the
            // plug-in's wording.
            Assert.Contains(ClientServiceProvider.ErrHandler.Lines, l => l.Contains("An LICAD.lif Exception occured"));
        }

        [Fact]
        public void EditConfiguration_SavesTheSettingsOnOK_AndRestoresThemOnCancel()
        {
            var plugin = new DRALAVIK.S3D.Plugin.HangerProg();
            PluginSettings.Instance.L3dFilePath = dir;
            // OK saves the settings and EditConfiguration returns 0.
            AnswerDialog("OK");
            Assert.Equal(0, plugin.EditConfiguration());

            PluginSettings.Instance.L3dFilePath = Path.Combine(dir, "other");
            // Cancel discards the changed path and restores the settings saved before, which is
            // dir.
            AnswerDialog("Cancel");
            plugin.EditConfiguration();
            Assert.Equal(dir, PluginSettings.Instance.L3dFilePath);
        }
    
        /// <summary>The pipe temperature (°C) the plug-in logs for the host's parameters.</summary>
        static double LoggedTemperature(HgrParameters parameters)
        {
            // Only lines written after this point count.
            int before = ClientServiceProvider.ErrHandler.Lines.Count;
            // The file dialog is cancelled, and the return value of ComputePositions is ignored
            // because only the logged temperature matters.
            AnswerDialog("Cancel");
            new DRALAVIK.S3D.Plugin.HangerProg().ComputePositions(ref parameters);
            string line = ClientServiceProvider.ErrHandler.Lines.Skip(before).Last(l => l.Contains(" Temperature="));
            // The value follows the 13 characters of " Temperature=" and is parsed in the current
            // culture.
            return double.Parse(line.Substring(line.IndexOf(" Temperature=") + 13), CultureInfo.CurrentCulture);
        }

        [Fact]
        public void TemperatureRule_OfTheSelectedSupport_ReplacesTheRouteTemperature_UnlessItFindsNone()
        {
            PluginSettings.Instance.CurrentPluginMode = PluginSettings.PluginModes.L3dImport;
            PluginSettings.Instance.UseTemperatureRules = true;
            // Registers the rule class under the catalogue rule name for temperature selection.
            Ingr.SP3D.Support.Middle.GenericHelper.CatalogRules["DralavikPluginTemperatureSelectionRule"] = "DRALAVIK.SP3D.Content.Support.Rules,DRALAVIK.SP3D.Content.Support.Rules.GetTemperature";
            var run = new PipeRun();
            ClientServiceProvider.SelectSet.SelectedObjects.Clear();
            // The selected support sits on this run.
            ClientServiceProvider.SelectSet.SelectedObjects.Add(RulesTests.SupportOn(run));
            try
            {
                // The run has no design temperature, so the route's 393.15 K stays and is logged
                // as 120 °C.
                Assert.Equal(120.0, LoggedTemperature(PipeSupport()), 6);

                run.SetPropertyValue(new PropertyValueDouble("IJProcessDataInfo", "DesignMaxTemp", 473.15));
                // DesignMaxTemp of 473.15 K replaces the route temperature and is logged as 200
                // °C.
                Assert.Equal(200.0, LoggedTemperature(PipeSupport()), 6);
            }
            finally
            {
                // The shared state is reset even on failure, so other tests see rules off and an
                // empty selection.
                PluginSettings.Instance.UseTemperatureRules = false;
                ClientServiceProvider.SelectSet.SelectedObjects.Clear();
            }
        }

        [Fact]
        public void WallConnection_OnAVerticalWall_StaysOnTheWallAtPipeHeight()
        {
            HgrParameters parameters = PipeSupport();
            // The wall passes through (3, 2, 5) m and faces -X, which makes it the vertical plane
            // X = 3 m.
            parameters.Walls.Add(new HgrParameters.Wall { NearPosition = new Position(3, 2, 5), Normal = new Vector(-1, 0, 0) });
            var pipeCenter = new Position(1000, 2000, 3000);
            var points = new System.Collections.Generic.List<DRALAVIK.S3D.Plugin.HangerProg.ConPoint>();

            new DRALAVIK.S3D.Plugin.HangerProg().AddWallConnection(ref parameters, ref pipeCenter, ref points);

            Position origin = Assert.Single(points).Origin;
            // The single point lies on the wall at X 3 m, which is 3000 mm, with Y and Z from the
            // pipe centre: (3000, 2000, 3000).
            Assert.Equal((3000.0, 2000.0, 3000.0), (origin.X, origin.Y, origin.Z));
        }
    }
}

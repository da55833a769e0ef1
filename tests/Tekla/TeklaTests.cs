/*
 * Tests the Tekla side. Each test gets its own temporary model folder, opened in the constructor
 * through ModelHandler, then closed and deleted in Dispose, so settings files and model user
 * properties do not carry over between tests. The tests cover the support XML round trip and the
 * user attributes written onto a model object. They also cover the settings file kept under the
 * model folder and how RunLicad settings take the current project from a model user property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRALAVIK.Support.OLE.Project;
using DRALAVIK.TeklaStructures.Utilities;
using Tekla.Structures.Model;
using Xunit;
using Classes = DRALAVIK.Support.Classes;
using ProjectInfo = DRALAVIK.Support.OLE.Project.ProjectInfo;

namespace DRALAVIK.Tests.TeklaStructures
{
    /// <summary>Runs the Tekla side against the stand-in model (stubs/Tekla), opened in a new folder per test.</summary>
    public class TeklaTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so the Guid gives every test a
        /// separate folder.
        /// </summary>
        private readonly string modelFolder = Path.Combine(Path.GetTempPath(), "tekla-model-" + Guid.NewGuid());

        public TeklaTests()
        {
            Directory.CreateDirectory(modelFolder);
            // Settings.Load and the model user properties in the tests below work on the model
            // opened here.
            Assert.True(new ModelHandler().Open(modelFolder, false));
        }

        public void Dispose()
        {
            new ModelHandler().Close();
            // The recursive delete also removes the DRALAVIK settings folder and the "other"
            // folder that one test creates.
            Directory.Delete(modelFolder, true);
        }

        private static Classes.Support MakeSupport()
        {
            // Supplies the values the tests check: mark H-17, configuration 12, and a second part
            // at Z −300 with E_Dim 420.
            var support = new Classes.Support
            {
                HangerMarkNo = "H-17",
                LicadDrwNo = "D-4711",
                ConfigurationNumber = 12,
                ForceDeviation = 5,
                InputLoad = 1200,
                Pipe = new Classes.Pipe(219.1, new Classes.Point(0, 0, 0), new Classes.CoorSys(), 1500, 80, 350, true),
            };
            support.PartList.Add(new Classes.Part { PartNo = "25101", Position = new Classes.Point(0, 0, 50), Material = "S235" });
            support.PartList.Add(new Classes.Part { PartNo = "74120", Position = new Classes.Point(10, 20, -300), E_Dim = 420 });
            return support;
        }

        [Fact]
        public void SupportXml_RoundTrip_KeepsSupportPipeAndParts()
        {
            var file = Utils.DralavikSupportXmlFile("roundtrip");
            var support = MakeSupport();
            support.ToXml(file.FullName);

            // Reads the file once. It then re-serializes that result to a string and reads it
            // again, so the file and string paths, and a second round trip, must keep the same
            // values.
            foreach (var read in new[] { SupportXmlSerializer.XmlToSupport(file), SupportXmlSerializer.XmlToSupport(SupportXmlSerializer.XmlToSupport(file).ToXml()) })
            {
                Assert.Equal("H-17", read.HangerMarkNo);
                Assert.Equal(12, read.ConfigurationNumber);
                Assert.Equal(support.Alignment, read.Alignment);
                Assert.Equal(219.1, read.Pipe.Diameter);
                Assert.Equal(350, read.Pipe.Temperature);
                Assert.Equal(new[] { "25101", "74120" }, read.PartList.Select(p => p.PartNo));
                Assert.Equal(-300, read.PartList[1].Position.Z);
                Assert.Equal(420, read.PartList[1].E_Dim);
                // Part 0 had no CoorSys set. The axes read back must still form a right-handed
                // set, with x × y giving Z = 1.
                var axes = read.PartList[0].CoorSys;
                Assert.Equal(1, axes.xDir.Cross(axes.yDir).Z);
                Assert.Equal(1, read.zDirection.Length);
            }
        }

        // Builder.Build itself cannot run here: the method holds a WPF MessageBox, which Mono cannot load.
        [Fact]
        public void AddDralavikAttributes_TagsModelObjectWithSupportAndPartProperties()
        {
            var support = MakeSupport();
            // Overrides the fixture's 12, so the attribute shows the value current at tagging
            // time.
            support.ConfigurationNumber = 301;
            support.DYN_WEG_HOR = 7;
            var beam = new Beam();
            Assert.True(beam.Insert());

            beam.AddDralavikAttributes(support);
            // Both calls write into the same UserProperties: support values under LS_ keys, part
            // values under LP_ keys. The second argument is stored as LP_Index.
            beam.AddDralavikAttributes(support.PartList[1], 1);

            var p = beam.UserProperties;
            Assert.Equal("H-17", p["LS_HangerMarkNumber"]);
            Assert.Equal(301, p["LS_ConfigNo"]);
            Assert.Equal(7d, p["LS_Move3"]);
            // Not every LS_ key is written: LS_Load4 is expected to be absent.
            Assert.False(p.ContainsKey("LS_Load4"));
            Assert.Equal("74120", p["LP_PartNumber"]);
            // The part's position Z of −300 is stored as an LP_Zoff of 300, with the sign
            // reversed.
            Assert.Equal(300d, p["LP_Zoff"]);
            Assert.Equal(1, p["LP_Index"]);
        }

        [Fact]
        public void Settings_AreCreatedWithDefaultsThenSavedAndLoaded()
        {
            // With no file yet, Load returns defaults and creates Settings.xml under the model's
            // DRALAVIK folder.
            var created = DRALAVIK.TeklaStructures.Settings.Settings.Load();
            Assert.True(created.UseColorsFromCatalog);
            Assert.False(created.ShowInsertionPosition);
            Assert.True(File.Exists(Path.Combine(modelFolder, "DRALAVIK", "Settings.xml")));

            created.ShowInsertionPosition = true;
            // The first argument selects the project by id, so id 4 makes "P4" the current project
            // after reload.
            created.ProjectConfiguration = new ProjectConfiguration(4, new List<ProjectInfo> { new LocalProjectInfo(4) { Name = "P4" } });
            created.Save();

            var loaded = DRALAVIK.TeklaStructures.Settings.Settings.Load();
            Assert.True(loaded.ShowInsertionPosition);
            Assert.Equal("P4", loaded.ProjectConfiguration.CurrentProject.Name);
        }

        [Fact]
        public void RunLicadSettings_ReadProjectConfigurationFromModelUserProperty()
        {
            var configuration = new ProjectConfiguration(2, new List<ProjectInfo> { new LocalProjectInfo(1) { Name = "A" }, new LocalProjectInfo(2) { Name = "B" } });
            // Stores the configuration XML under the model's project user property, where
            // Initialize looks for it.
            Assert.True(new Model().GetProjectInfo().SetUserProperty("Licad4TS.LICAD.10.Project", configuration.ToXml()));

            DRALAVIK.TeklaStructures.RunLicad.Settings.Initialize();

            Assert.Equal("B", DRALAVIK.TeklaStructures.RunLicad.Settings.CurrentProject.Name);
            // Initialize also sets the static ProjectInfo.Current, not only its own
            // CurrentProject.
            Assert.Equal("B", ProjectInfo.Current.Name);
        }

        [Fact]
        public void RunLicadSettings_ReportNoProjectForAModelWithoutTheUserProperty()
        {
            var configuration = new ProjectConfiguration(2, new List<ProjectInfo> { new LocalProjectInfo(2) { Name = "B" } });
            Assert.True(new Model().GetProjectInfo().SetUserProperty("Licad4TS.LICAD.10.Project", configuration.ToXml()));
            DRALAVIK.TeklaStructures.RunLicad.Settings.Initialize();
            // Opens a second model without the property. Initialize must then clear the project
            // "B" left over from the first model.
            Assert.True(new ModelHandler().Open(Directory.CreateDirectory(Path.Combine(modelFolder, "other")).FullName, false));

            DRALAVIK.TeklaStructures.RunLicad.Settings.Initialize();

            Assert.Null(DRALAVIK.TeklaStructures.RunLicad.Settings.CurrentProject);
            Assert.Null(ProjectInfo.Current);
        }

        [Fact]
        public void XmlSupport_WithoutConnectionPoints_GivesAnEmptyList()
        {
            // Null connection points must come back from ToISupport as an empty list, not as null.
            var xmlSupport = new XmlSupport(MakeSupport()) { BuildingConnectionPoints = null };

            var read = xmlSupport.ToISupport();

            Assert.Equal("H-17", read.HangerMarkNo);
            Assert.Empty(read.BuildingConnectionPoints);
        }
    }
}

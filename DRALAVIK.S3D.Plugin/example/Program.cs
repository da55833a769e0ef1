using System;
using System.IO;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Support.Client;
using Ingr.SP3D.Support.Middle;

namespace DRALAVIK.S3D.Plugin.Example
{
    /// <summary>
    /// Does the host's part for the plug-in: fills HgrParameters for a pipe, runs ComputePositions in L3D-import mode
    /// (the plug-in asks for the .l3d file in its own dialog), then for each part getPart, Length and SpecialBehaviour,
    /// and prints the part with its catalogue path, part number and transformation.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            PluginSettings.Instance.CurrentPluginMode = PluginSettings.PluginModes.L3dImport;
            PluginSettings.Instance.L3dFilePath = AppDomain.CurrentDomain.BaseDirectory;

            // A support at (1, 2, 3) m on a horizontal DN 200 pipe along X: 219.1 mm, 50 mm insulation, 120 °C, 5 kN.
            var parameters = new HgrParameters { SupportPosition = new Position(1, 2, 3), SupportMaxLoad = 5000 };
            parameters.Routes.Add(new HgrParameters.Route { OuterDiameter = 0.2191, Insulation = 0.05, Temperature = 393.15 });
            parameters.SupportAttributes["Name"] = "HM-001";

            var plugin = new HangerProg();
            Console.WriteLine($"{plugin.SystemName} plug-in: pick the .l3d file (e.g. {Path.Combine(PluginSettings.Instance.L3dFilePath, "sample.l3d")})");
            if (plugin.ComputePositions(ref parameters) != 0)
            {
                Console.WriteLine("No support: the file dialog was cancelled.");
                return 1;
            }

            long count = plugin.NumberParts;
            Console.WriteLine($"{count} part(s)");
            for (long i = 1; i <= count; i++)
            {
                string name = "", path = "", dbName = "";
                Position position = null;
                Vector xDir = null, yDir = null;
                if (plugin.getPart(i, ref name, ref path, ref dbName, ref position, ref xDir, ref yDir) != 0)
                {
                    Console.WriteLine($"{i}: no part");
                    continue;
                }
                Console.WriteLine($"{i}: {name}  catalogue path \"{path}\"  part number {dbName}  length {plugin.Length} mm");

                // The host places a new occurrence of the catalog part for each part.
                parameters.PartOccurence = new SupportComponent();
                parameters.PartOccurence.SetPropertyValue(new PropertyValueString("IJOAHgrLSV3_Plugin", "LiPartDescription", null));
                if (plugin.SpecialBehaviour(ref parameters) != 0)
                {
                    Console.WriteLine("   no transformation: the part is not in the symbols' catalogue");
                    continue;
                }
                var description = (PropertyValueString)parameters.PartOccurence.GetPropertyValue("IJOAHgrLSV3_Plugin", "LiPartDescription");
                Console.WriteLine($"   {description.PropValue}, transformation (rows X, Y, Z, origin in m):");
                Matrix4X4 m = parameters.PartTransformationMatrix;
                for (int row = 0; row < 4; row++)
                    Console.WriteLine($"   {m.GetIndexValue(row * 4),8:F4} {m.GetIndexValue(row * 4 + 1),8:F4} {m.GetIndexValue(row * 4 + 2),8:F4}");
            }
            return 0;
        }
    }
}

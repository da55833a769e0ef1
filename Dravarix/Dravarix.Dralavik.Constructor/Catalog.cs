using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dravarix.Dralavik.Constructor.SingleParts;

namespace Dravarix.Dralavik.Constructor
{
    /// <summary>A part type of the catalogue (e.g. "Type 36") with its parameters and its parts.</summary>
    public interface IDralavikType
    {
        string Caption { get; }
        IEnumerable<IDralavikPart> Parts { get; }
        IEnumerable<IParameter> Parameters { get; }
    }

    /// <summary>A catalogue part; Caption is its part number.</summary>
    public interface IDralavikPart
    {
        string Caption { get; }
        IEnumerable<IParameter> Parameters { get; }
    }

    internal class DralavikType : IDralavikType
    {
        public DralavikType(string caption) => Caption = caption;

        public string Caption { get; }
        public List<IDralavikPart> Parts { get; } = new List<IDralavikPart>();
        public List<IParameter> Parameters { get; } = new List<IParameter>();
        IEnumerable<IDralavikPart> IDralavikType.Parts => Parts;
        IEnumerable<IParameter> IDralavikType.Parameters => Parameters;
        public override string ToString() => Caption;
    }

    internal class DralavikPart : IDralavikPart
    {
        public DralavikPart(string caption, IEnumerable<IParameter> parameters)
        {
            Caption = caption;
            Parameters = parameters.ToList();
        }

        public string Caption { get; }
        public IEnumerable<IParameter> Parameters { get; }
        public override string ToString() => Caption;
    }

    /// <summary>
    /// Reads the catalogue shipped in the assembly (Catalog.txt, tab separated):
    /// "Type caption", then its "Parameter caption type min max" lines, then "Part number [caption min max]…",
    /// where a part's triples narrow the range of the type's parameter of that caption; a part's values start at Min.
    /// </summary>
    internal static class Catalog
    {
        public static IEnumerable<IDralavikType> Read(TextReader reader)
        {
            var types = new List<IDralavikType>();
            DralavikType type = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var cells = line.Split('\t');
                switch (cells[0])
                {
                    case "Type":
                        types.Add(type = new DralavikType(cells[1]));
                        break;
                    case "Parameter":
                        type.Parameters.Add(new Parameter(cells[1], (ParameterType)Enum.Parse(typeof(ParameterType), cells[2]), Number(cells[3]), Number(cells[3]), Number(cells[4])));
                        break;
                    case "Part":
                        var parameters = type.Parameters.ToDictionary(p => p.Caption);
                        for (var i = 2; i + 2 < cells.Length; i += 3)
                            parameters[cells[i]] = parameters[cells[i]].CloneWith(Number(cells[i + 1]), Number(cells[i + 1]), Number(cells[i + 2]));
                        type.Parts.Add(new DralavikPart(cells[1], type.Parameters.Select(p => parameters[p.Caption])));
                        break;
                }
            }
            return types;
        }

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);
    }
}

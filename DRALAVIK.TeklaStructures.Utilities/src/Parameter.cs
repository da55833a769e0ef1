using System;
using System.Linq;
using Dravarix.Dralavik.Constructor.SingleParts;

namespace DRALAVIK.TeklaStructures.Utilities
{
    /// <summary>
    /// Default Implementierung von <see cref="IParameter"/>. 
    /// </summary>
    public class Parameter : IParameter
    {
        /// <summary>
        /// Name des Parameters.
        /// </summary>
        public string Caption { get; private set; }

        /// <summary>
        /// Typ des Parameters.
        /// </summary>
        public ParameterType Type { get; private set; }

        /// <summary>
        /// Wert des Parameters
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Minimum des Parameters.
        /// </summary>
        public double Min { get; private set; }
        /// <summary>
        /// Maximum des Parameters.
        /// </summary>
        public double Max { get; private set; }

        public override string ToString()
        {
            return ToString(this);
        }

        /// <summary>
        /// The format is "Caption|Type|Value|Min|Max", with Type as its integer value. Numbers use
        /// the current culture, and a caption containing '|' shifts the fields on read.
        /// </summary>
        public static string ToString(IParameter p)
        {
            var s = string.Format("{0}|{1}|{2}|{3}|{4}",
                p.Caption,
                (int)p.Type,
                p.Value,
                p.Min,
                p.Max);

            return s;
        }

        /// <summary>
        /// Expects at least five '|'-separated fields; fewer throws IndexOutOfRangeException.
        /// Parsing uses the current culture, so it has to match the one used by ToString.
        /// </summary>
        public static IParameter FromString(string input)
        {
            var arr = input.Split('|');

            return new Parameter()
            {
                Caption = arr[0],
                Type = (ParameterType)Enum.ToObject(typeof(ParameterType), Convert.ToInt32(arr[1])),
                Value = Convert.ToDouble(arr[2]),
                Min = Convert.ToDouble(arr[3]),
                Max = Convert.ToDouble(arr[4])
            };
        }

        /// <summary>
        /// A null min or max keeps this parameter's current bound.
        /// </summary>
        public IParameter CloneWith(double value, double? min = null, double? max = null)
        {
            var p = new Parameter
            {
                Caption = Caption,
                Type = Type,
                Value = value,
                Min = min ?? Min,
                Max = max ?? Max
            };

            return p;
        }

        private Parameter()
        {
            Caption = string.Empty;
        }

        /// <summary>
        /// Instanziert eine neue Instanz von <see cref="Parameter"/>.
        /// </summary>
        /// <param name="caption">Name des Parameters.</param>
        /// <param name="type">Typ des Parameters.</param>
        /// <param name="value">Wert des Parameters.</param>
        /// <param name="min">Minimum des Parameters.</param>
        /// <param name="max">Maximum des Parameters.</param>
        public Parameter(string caption, ParameterType type, double value, double min, double max)
        {
            Caption = caption;
            Type = type;
            Value = value;
            Min = min;
            Max = max;
        }
    }
}

namespace Dravarix.Dralavik.Constructor.SingleParts
{
    /// <summary>Kind of a part parameter; stored as its number (Manipulator, BOOLEAN_PARAMETER and Boolean are one on/off kind).</summary>
    public enum ParameterType
    {
        String,
        Orientation,
        OrientationBottom,
        Boolean,
        Manipulator = Boolean,
        BOOLEAN_PARAMETER = Boolean,
        Length,
        LengthDouble,
        Area,
        Volume,
        Distance,
    }

    /// <summary>A dimension of a catalogue part (mm), with its allowed range.</summary>
    public interface IParameter
    {
        string Caption { get; }
        ParameterType Type { get; }
        double Value { get; }
        double Min { get; }
        double Max { get; }

        /// <summary>A copy with a new value; a null bound keeps the old one.</summary>
        IParameter CloneWith(double value, double? X0 = null, double? Xmax = null);
    }

    internal class Parameter : IParameter
    {
        public Parameter(string caption, ParameterType type, double value, double min, double max)
        {
            Caption = caption;
            Type = type;
            Value = value;
            Min = min;
            Max = max;
        }

        public string Caption { get; }
        public ParameterType Type { get; }
        public double Value { get; }
        public double Min { get; }
        public double Max { get; }

        public IParameter CloneWith(double value, double? X0 = null, double? Xmax = null) => new Parameter(Caption, Type, value, X0 ?? Min, Xmax ?? Max);

        public override string ToString() => $"{Caption} = {Value} ({Min}..{Max})";
    }
}

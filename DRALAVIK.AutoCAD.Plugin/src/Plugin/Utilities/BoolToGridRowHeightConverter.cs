using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DRALAVIK.Plugin.Utilities
{
    /// <summary>
    /// Converts a Boolean to the corresponding <see cref="GridLength"/>.<br/>
    /// Bool.True -> <see cref="GridLength"/> given by the parameter ("auto", "*" or a pixel value; default 1*)<br />
    /// Bool.False -> a <see cref="GridLength"/> of 0
    /// </summary>
    [ValueConversion(typeof(bool), typeof(GridLength))]
    public class BoolToGridRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Defaults give 1* when the parameter is missing, empty or not recognised.
            GridUnitType type = GridUnitType.Star;
            double heightValue = 1.0;
            if (parameter is string stringParameter && !string.IsNullOrEmpty(stringParameter))
            {
                switch (stringParameter.ToLowerInvariant())
                {
                    case "auto":
                        type = GridUnitType.Auto;
                        break;
                    case "*":
                        type = GridUnitType.Star;
                        break;
                    default:
                        // TryParse uses the current culture, so "1,5" and "1.5" parse differently
                        // by locale; on failure the 1* default is kept.
                        if (double.TryParse(stringParameter, out double parsedHeight))
                        {
                            heightValue = parsedHeight;
                            type = GridUnitType.Pixel;
                        }
                        break;
                }
            }
            // The value must be a non-null bool; anything else throws on the unboxing cast.
            return (bool)value
                ? new GridLength(heightValue, type)
                : new GridLength(0);
        }// Convert
        /// <summary>
        /// One-way only: no reverse conversion is provided.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }// ConvertBack
    }// c: BoolToGridRowHeightConverter
}

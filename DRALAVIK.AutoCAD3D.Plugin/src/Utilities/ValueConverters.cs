/*
 * Provides two WPF binding converters. One maps an enum value to a checked state by comparing it
 * with the enum member named in the converter parameter, so several buttons can share one enum
 * property. The other turns a bool into a grid length: true gives the size named by the parameter,
 * and false collapses the row to zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DRALAVIK.AutoCAD3D.Plugin.Utilities
{
    internal class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // A value that is no defined member of its own enum type yields UnsetValue, for
            // example an integer cast to the enum that has no named member.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            // Enum.Parse is case-sensitive here and throws if the parameter names no member of the
            // value's type.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            bool boolValue = (bool)value;

            // An unchecked button, or a missing parameter, leaves the bound value untouched; the
            // newly checked button sets it.
            if (parameterString != null && boolValue == true)
            {
                // targetType supplies the enum type, because the incoming value here is the
                // button's bool.
                return Enum.Parse(targetType, parameterString);
            }
            else
            {
                return Binding.DoNothing;
            }
        }
    }
    
    [ValueConversion(typeof(bool), typeof(System.Windows.GridLength))]
    public class BoolToGridRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no parameter the result is 1*. For example, "auto" gives Auto, "*" gives 1*,
            // and "120" gives 120 pixels.
            GridUnitType unitType = GridUnitType.Star;
            double l = 1;
            String param = parameter as string;
            if (!String.IsNullOrEmpty(param))
            {
                switch (param.ToLower())
                {
                    case "auto":
                        unitType = GridUnitType.Auto;
                        break;
                    case "*":
                        unitType = GridUnitType.Star;
                        break;
                    default:
                        // Unreadable text such as "abc" keeps the 1* default. Parsing uses the
                        // current culture.
                        if (double.TryParse(param, out double parsed))
                        {
                            l = parsed;
                            unitType = GridUnitType.Pixel;
                        }
                        break;
                }
            }


            // The value must be a bool. False gives zero pixels whatever the parameter says.
            return (bool)value ? new GridLength(l, unitType) : new GridLength(0);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

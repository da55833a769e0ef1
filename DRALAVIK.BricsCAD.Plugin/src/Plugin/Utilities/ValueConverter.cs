/*
 * WPF value converters for bindings: enum values to the checked states of radio-style buttons and
 * back, an equality test against the converter parameter, booleans to Visibility, and booleans to
 * grid row heights.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DRALAVIK.Plugin.Utilities
{
    class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            // Throws if the parameter does not name a member of the value's enum type; a value of
            // Horizontal with the parameter "Vertical" gives false, and with "Horizontal" gives
            // true.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool useValue = (bool)value;
            string parameterString = parameter as string;

            // Unchecking, or a missing parameter, leaves the bound value untouched; the newly
            // checked button sets it.
            if (parameterString == null || !useValue)
            {
                try
                {
                    return Binding.DoNothing;
                }
                catch (Exception)
                {
                    return DependencyProperty.UnsetValue;
                }
            }

            // Only a newly checked control reaches here, and its parameter is parsed into the
            // target enum type and written back to the source.
            return Enum.Parse(targetType, parameterString);
        }
    }

    class ComparisonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value yields null rather than false; otherwise Equals decides, so the
            // parameter must have the value's type to match, and a string parameter never equals a
            // boxed int.
            return (value == null) ? null : value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Checking a control writes its parameter back; unchecking leaves the source alone.
            return ((value != null) && value.Equals(true)) ? parameter : Binding.DoNothing;
        }
    }

    class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value == null) || value.GetType() != typeof(bool))
                return DependencyProperty.UnsetValue;

            string parameterString = parameter as string;
            // With no parameter, true is Visible and false is Collapsed; "Not" inverts this, and
            // any other parameter, like a non-bool value, gives UnsetValue.
            if (String.IsNullOrEmpty(parameterString))
                return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;

            switch (parameterString)
            {
                case "Not":
                    return (!(bool)value) ? Visibility.Visible : Visibility.Collapsed;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    [ValueConversion(typeof(bool), typeof(GridLength))]
    public class BoolToGridRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Defaults to one star share. "auto" gives Auto, "*" keeps the star, and a number such
            // as "120" gives a fixed height of 120 pixels; text that fails to parse keeps the star
            // default.
            var unit = GridUnitType.Star;
            var value2 = 1d;

            var stringParameter = parameter as string;
            if (!String.IsNullOrEmpty(stringParameter))
            {
                switch (stringParameter.ToLowerInvariant())
                {
                    case "auto":
                        unit = GridUnitType.Auto;
                        break;
                    case "*":
                        unit = GridUnitType.Star;
                        break;
                    default:
                        if (Double.TryParse(stringParameter, out double parsedHeight))
                        {
                            value2 = parsedHeight;
                            unit = GridUnitType.Pixel;
                        }
                        break;
                }
            }

            // False collapses the row to zero height whatever the parameter; the value must be a
            // bool or the cast throws.
            return ((bool)value) ? new GridLength(value2, unit) : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }



}

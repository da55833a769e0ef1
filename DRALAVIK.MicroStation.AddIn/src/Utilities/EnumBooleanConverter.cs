using System;
using System.Windows;
using System.Windows.Data;

namespace DRALAVIK.MicroStation.AddIn.Utilities
{
	/// <summary>
	/// Binds an enum property to radio buttons. The converter parameter names the enum member each
	/// button stands for.
	/// </summary>
	internal class EnumBooleanConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			string parameterString = parameter as string;
			if (parameterString == null)
			{
				return DependencyProperty.UnsetValue;
			}

			if (!Enum.IsDefined(value.GetType(), value))
				return DependencyProperty.UnsetValue;

			// The parameter must be a member name of the value's enum type, or Enum.Parse throws.
			object parameterValue = Enum.Parse(value.GetType(), parameterString);
			return parameterValue.Equals(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			string parameterString = parameter as string;
			bool valueBool = (bool)value;

			object retValue;
			// if we got a false (happens when we select another radio button)
			if ((parameterString == null) || !valueBool)
			{
				try
				{
					// An unchecked button leaves the bound value untouched; the newly checked
					// button sets it.
					retValue = Binding.DoNothing;
				}
				catch (Exception)
				{
					retValue = DependencyProperty.UnsetValue;
				}
			}
			// successfully derived enum type
			else
			{
				return Enum.Parse(targetType, parameterString);
			}

			return retValue;
		}

		#endregion
	}
}

/*
 * Inverts a bound bool into Visibility, so false gives Visible and true gives Collapsed, by
 * passing the negated value to TrueToVisibleConverter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zenvovan.Toolkit.Converters {
    public class FalseToVisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			var converter = new TrueToVisibleConverter();
			// The unboxing cast throws for a null or non-bool value.
			return converter.Convert(!(bool)value, targetType, paramater, culture);
		}

		public object ConvertBack(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

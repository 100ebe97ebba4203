/*
 * Makes an element Visible only when its bound value is null, and Collapsed for anything else,
 * through TrueToVisibleConverter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zenvovan.Toolkit.Converters {
    public class NullVisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			var converter = new TrueToVisibleConverter();
			// Only a null reference passes, so an empty string or zero stays Collapsed.
			return converter.Convert(value == null, targetType, paramater, culture);
		}

		public object ConvertBack(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

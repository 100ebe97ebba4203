/*
 * Makes an element Visible when its bound value is non-null and Collapsed when it is null,
 * delegating the mapping to TrueToVisibleConverter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zenvovan.Toolkit.Converters {
    public class NullInvisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			var converter = new TrueToVisibleConverter();
			// Any non-null value counts as present, including an empty string or false.
			return converter.Convert(!(value == null), targetType, paramater, culture);
		}

		public object ConvertBack(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

/*
 * Shows an element only for a non-empty string, collapsing it otherwise, and hands that test to
 * TrueToVisibleConverter for the Visibility value.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zenvovan.Toolkit.Converters {
    public class EmptyInvisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			// The as cast yields null for any non-string value, so numbers or objects count as
			// empty and collapse.
			var str = value as string;

			var converter = new TrueToVisibleConverter();
			return converter.Convert(!string.IsNullOrEmpty(str), targetType, paramater, culture);
		}

		public object ConvertBack(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

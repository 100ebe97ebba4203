/*
 * Turns a bound bool into Visibility, and each other converter here builds an instance of it for
 * that final step.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zenvovan.Toolkit.Converters {
    public class TrueToVisibleConverter : IValueConverter {
		public object Convert(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			// Collapsed rather than Hidden, so false frees the element's layout space; null or
			// non-bool input throws.
			return (bool)value ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object paramater, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}

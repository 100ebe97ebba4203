/*
 * Reads strings, XML attributes and XML elements as typed values and returns a caller-supplied
 * default when parsing fails. The XAttribute and XElement overloads cast to string, which gives
 * null for a null node and its text otherwise, then reuse the string versions, so a missing node
 * yields the default too.
 */
using System;
using System.Xml.Linq;

namespace Zenvovan.Toolkit.ExtendedMethod {
    public static class ConversionExtension {
		/// <summary>
		/// Keeps the first length characters, so "abcdef" with length 4 gives "abcd". Null or empty
		/// input returns unchanged unless isEmptyIfNull turns it into string.Empty, and a negative
		/// length with non-empty input throws in Substring.
		/// </summary>
		public static string ToLimitedString(this string s, int length, bool isEmptyIfNull = false) {
			var ret = s;
			if (!string.IsNullOrEmpty(ret)) {
				if (ret.Length > length) {
					ret = s.Substring(0, length);
				}
			} else if (isEmptyIfNull) {
				ret = string.Empty;
			}

			return ret;
		}

		public static DateTime? ToDateTime(this string s) {
			DateTime? ret = null;

			DateTime dt;
			// Parsing uses the current culture, and null or unparsable text leaves ret null
			// instead of throwing.
			if (DateTime.TryParse(s, out dt)) {
				ret = dt;
			}

			return ret;
		}

		public static DateTime ToDateTime(this string s, DateTime defvalue) {
			return s.ToDateTime() ?? defvalue;
		}

		public static int ToInt(this string s, int defvalue) {
			var ret = defvalue;
			// TryParse sets the out value to zero on failure, so the default must be restored:
			// "12x" with default 5 returns 5, not 0. The decimal, double and bool versions use the
			// same pattern.
			if (!int.TryParse(s, out ret)) {
				ret = defvalue;
			}

			return ret;
		}

		public static decimal ToDecimal(this string s, decimal defvalue) {
			var ret = defvalue;
			if (!decimal.TryParse(s, out ret)) {
				ret = defvalue;
			}

			return ret;
		}

		public static double ToDouble(this string s, double defvalue) {
			var ret = defvalue;
			if (!double.TryParse(s, out ret)) {
				ret = defvalue;
			}

			return ret;
		}

		public static bool ToBoolean(this string s, bool defvalue) {
			var ret = defvalue;
			if (!bool.TryParse(s, out ret)) {
				ret = defvalue;
			}

			return ret;
		}

		public static T ToEnum<T>(this string s, T defvalue) where T : struct {
			T ret = defvalue;
			// Enum.TryParse is case-sensitive here, accepts numeric text even when no member has
			// that value, and throws if T is not an enum.
			if (!Enum.TryParse<T>(s, out ret)) {
				ret = defvalue;
			}

			return ret;
		}

		public static T ToEnum<T>(this int n, T defvalue) where T : struct {
			// Goes through the number's text, so 7 gives (T)7 even when T defines no 7.
			return n.ToString().ToEnum(defvalue);
		}

		public static int ToInt(this XAttribute attr, int defvalue) {
			return ((string)attr).ToInt(defvalue);
		}

		public static bool ToBoolean(this XAttribute attr, bool defvalue) {
			return ((string)attr).ToBoolean(defvalue);
		}

		public static DateTime ToDateTime(this XAttribute attr, DateTime defvalue) {
			return ((string)attr).ToDateTime(defvalue);
		}

		public static DateTime? ToDateTime(this XAttribute attr) {
			return ((string)attr).ToDateTime();
		}

		public static string ToLimitedString(this XAttribute attr, int length, bool isEmptyIfNull = false) {
			return ((string)attr).ToLimitedString(length, isEmptyIfNull);
		}

		public static decimal ToDecimal(this XAttribute attr, decimal defvalue) {
			return ((string)attr).ToDecimal(defvalue);
		}

		public static double ToDouble(this XAttribute attr, double defvalue) {
			return ((string)attr).ToDouble(defvalue);
		}

		public static int ToInt(this XElement elem, int defvalue) {
			return ((string)elem).ToInt(defvalue);
		}

		public static bool ToBoolean(this XElement elem, bool defvalue) {
			return ((string)elem).ToBoolean(defvalue);
		}

		public static DateTime ToDateTime(this XElement elem, DateTime defvalue) {
			return ((string)elem).ToDateTime(defvalue);
		}

		public static DateTime? ToDateTime(this XElement elem) {
			return ((string)elem).ToDateTime();
		}

		public static string ToLimitedString(this XElement elem, int length, bool isEmptyIfNull) {
			return ((string)elem).ToLimitedString(length, isEmptyIfNull);
		}

		public static decimal ToDecimal(this XElement elem, decimal defvalue) {
			return ((string)elem).ToDecimal(defvalue);
		}

		public static double ToDouble(this XElement elem, double defvalue) {
			return ((string)elem).ToDouble(defvalue);
		}

		public static DateTime ToDateTimeHour(this DateTime dt, int hour) {
			// Keeps the date, zeroes minutes and seconds and gives Unspecified Kind; an hour
			// outside 0 to 23 throws.
			return new DateTime(dt.Year, dt.Month, dt.Day, hour, 0, 0);
		}

		public static DateTime ToDateTimeHour(this DateTime dt) {
			// Drops minutes, seconds and milliseconds, so 14:37:52 becomes 14:00:00.
			return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
		}
	}
}

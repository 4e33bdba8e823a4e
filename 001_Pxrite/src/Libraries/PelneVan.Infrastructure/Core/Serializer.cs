/*
 * Converts values to and from culture-invariant strings. Encode writes booleans as lowercase
 * words, numbers in the invariant format, dates by ISO 8601 patterns and GUIDs as 32 bare hex
 * digits. Each Decode...OrNull returns null for text it cannot parse, and the matching Decode
 * turns that null into false, 0, default(T) or Guid.Empty; dates have only the nullable form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PelneVan.Core
{
	public static class Serializer
	{
		public static string Iso8601DateTimeFormat
		{
			get
			{
				return "yyyy-MM-ddTHH:mm:sszzz";
			}
		}

		/// <summary>
		/// Z is a literal here, not a conversion, so this pattern fits only values already in UTC.
		/// </summary>
		public static string Iso8601DateTimeFormatUtc
		{
			get
			{
				return "yyyy-MM-ddTHH:mm:ssZ";
			}
		}

		public static IEnumerable<string> Iso8601DateTimeFormats
		{
			get
			{
				return iso8601DateTimeFormats;
			}
		}

		/// <summary>
		/// Parse patterns for DecodeDateTime: FFF makes the fractional digits optional, and the
		/// three patterns accept a Z suffix, an offset, or no zone.
		/// </summary>
		private static readonly string[] iso8601DateTimeFormats = new string[]
		{
			"yyyy-MM-ddTHH:mm:ss.FFFZ",
			"yyyy-MM-ddTHH:mm:ss.FFFzzz",
			"yyyy-MM-ddTHH:mm:ss.FFF"
		};

		public static string Encode(bool value)
		{
			// Lowercase to match IsTrue and IsFalse, which compare ordinally, so "True" or " true"
			// is not recognised.
			return value ? "true" : "false";
		}

		public static string Encode(int value)
		{
			return Encode(value, null);
		}

		public static string Encode(int value, string format)
		{
			return value.ToString(format, NumberFormatInfo.InvariantInfo);
		}

		public static string Encode(long value)
		{
			return Encode(value, null);
		}

		public static string Encode(long value, string format)
		{
			return value.ToString(format, NumberFormatInfo.InvariantInfo);
		}

		public static string Encode(double value)
		{
			return Encode(value, null);
		}

		public static string Encode(double value, string format)
		{
			return value.ToString(format, NumberFormatInfo.InvariantInfo);
		}

		public static string Encode(Enum value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			return value.ToString();
		}

		public static string Encode(DateTime? value)
		{
			return Encode(value, Iso8601DateTimeFormat);
		}

		public static string Encode(DateTime? value, string format)
		{
			if (value == null)
			{
				// Null encodes as an empty string, which DecodeDateTime turns back into null.
				return string.Empty;
			}
			return value.Value.ToString(format, DateTimeFormatInfo.InvariantInfo);
		}

		public static string Encode(Guid value)
		{
			// "N" gives 32 hex digits without hyphens or braces, a form that new Guid(string) in
			// DecodeGuidOrNull reads.
			return value.ToString("N");
		}

		public static bool IsTrue(string source)
		{
			return string.Equals(source, "true", StringComparison.Ordinal);
		}

		public static bool IsFalse(string source)
		{
			return string.Equals(source, "false", StringComparison.Ordinal);
		}

		public static bool DecodeBoolean(string source)
		{
			// Any text other than exactly "true", null included, reads as false, so a stored false
			// cannot be told from bad input here; DecodeBooleanOrNull can tell them apart.
			var value = DecodeBooleanOrNull(source);
			if (value == null)
			{
				return false;
			}
			return value.GetValueOrDefault();
		}

		public static bool? DecodeBooleanOrNull(string source)
		{
			if (IsTrue(source))
			{
				return true;
			}
			if (IsFalse(source))
			{
				return false;
			}
			return null;
		}

		public static int DecodeInt32(string source)
		{
			var value = DecodeInt32OrNull(source);
			if (value == null)
			{
				return 0;
			}
			return value.GetValueOrDefault();
		}

		public static int? DecodeInt32OrNull(string source)
		{
			int result;
			// NumberStyles.Number allows surrounding whitespace, a sign, thousands separators and
			// a decimal point: "1,234" gives 1234 and "1.0" gives 1, while "1.5" and overflowing
			// text give null.
			if (int.TryParse(source, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out result))
			{
				return result;
			}
			return null;
		}

		public static long DecodeInt64(string source)
		{
			var value = DecodeInt64OrNull(source);
			if (value == null)
			{
				return 0L;
			}
			return value.GetValueOrDefault();
		}

		public static long? DecodeInt64OrNull(string source)
		{
			long result;
			if (long.TryParse(source, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out result))
			{
				return result;
			}
			return null;
		}

		public static int DecodeHex(string source)
		{
			var value = DecodeHexOrNull(source);
			if (value == null)
			{
				return 0;
			}
			return value.GetValueOrDefault();
		}

		public static int? DecodeHexOrNull(string source)
		{
			int result;
			// Takes bare hex digits with no 0x prefix or sign: "FF" gives 255, and "FFFFFFFF"
			// gives -1 because the bits are read as a signed int.
			if (int.TryParse(source, NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo, out result))
			{
				return result;
			}
			return null;
		}

		public static double DecodeDouble(string source)
		{
			var value = DecodeDoubleOrNull(source);
			if (value == null)
			{
				return 0.0;
			}
			return value.GetValueOrDefault();
		}

		public static double? DecodeDoubleOrNull(string source)
		{
			double result;
			// Float adds an exponent and AllowThousands adds separators, so "1,234.5e1" gives
			// 12345.
			if (double.TryParse(source, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out result))
			{
				return result;
			}
			return null;
		}

		public static T DecodeEnum<T>(string source) where T : struct
		{
			var value = DecodeEnumOrNull<T>(source);
			if (value == null)
			{
				return default(T);
			}
			return value.GetValueOrDefault();
		}

		public static T? DecodeEnumOrNull<T>(string source) where T : struct
		{
			if (string.IsNullOrEmpty(source))
			{
				return null;
			}

			try
			{
				// Case-insensitive, and Enum.Parse also takes numeric text, so "7" parses even
				// when no member has the value 7. A T that is not an enum throws ArgumentException
				// and also yields null.
				return (T)Enum.Parse(typeof(T), source, true);
			}
			catch (ArgumentException)
			{
			}
			catch (InvalidCastException)
			{
			}
			return null;
		}

		public static DateTime? DecodeDateTime(string source)
		{
			return DecodeDateTime(source, iso8601DateTimeFormats);
		}

		public static DateTime? DecodeDateTime(string source, string[] formats)
		{
			if (formats == null)
			{
				throw new ArgumentNullException("formats");
			}
			DateTime result;
			if (DateTime.TryParseExact(source, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out result))
			{
				return result;
			}
			return null;
		}

		public static Guid DecodeGuid(string source)
		{
			var value = DecodeGuidOrNull(source);
			if (value == null)
			{
				return Guid.Empty;
			}
			return value.GetValueOrDefault();
		}

		public static Guid? DecodeGuidOrNull(string source)
		{
			if (string.IsNullOrEmpty(source))
			{
				return null;
			}

			try
			{
				return new Guid(source);
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}
			return null;
		}
	}
}

/*
 * Parses text into a 64-bit signed long the same way the 16- and 32-bit types do, but takes the
 * unsigned magnitude and the sign flag from UInt64's parsers. The throwing Parse overloads reach
 * ParseInteger or the internal NumberFormatInfo overload. The TryParse overloads return false in
 * the cases where those throw. Negative magnitudes up to 9223372036854775808 are accepted so that
 * MinValue can be parsed; positive ones stop at 9223372036854775807 unless hex is allowed.
 */
using System;
using System.Globalization;
namespace System
{
	public partial struct Int64 : IFormattable, IConvertible, IComparable, IComparable<long>, IEquatable<long>
	{
		private long m_value;
		public const long MaxValue = 9223372036854775807L;
		public const long MinValue = -9223372036854775808L;
		public static long Parse(string input)
		{
			return ParseInteger(input);
		}
		public static long Parse(string input, IFormatProvider formatProvider)
		{
			// The provider is ignored; the call follows the same path as Parse(string).
			return ParseInteger(input);
		}
		public static long Parse(string input, NumberStyles numberStyles)
		{
			return Parse(input, numberStyles, null);
		}
		public static long Parse(string input, NumberStyles numberStyles, IFormatProvider formatProvider)
		{
			return Parse(input, numberStyles, NumberFormatInfo.GetInstance(formatProvider));
		}
		public static bool TryParse(string input, out long value)
		{
			if (input == null)
			{
				AppDomain.ThrowArgumentNullException();
			}
			value = 0;
			bool success = UInt64.TryParseInteger(input, out ulong temp, out bool overflow, out bool negative);
			value = (long)temp;
			if (negative)
			{
				// The literal 9223372036854775808L does not fit in long, so it takes type ulong
				// and the comparison is between unsigned values.
				if (temp > 9223372036854775808L)
				{
					success = false;
				}
				// For that largest magnitude, (long)temp is already long.MinValue, and negating it
				// wraps back to the same value in unchecked arithmetic.
				value *= -1;
			} 
			else if (temp > 9223372036854775807L) 
			{
				success = false;
			}
			return success;
		}
		public static bool TryParse(string input, NumberStyles numberStyle, IFormatProvider provider, out long value)
		{
			value = 0;
			bool success = UInt64.TryParseStyles(input, numberStyle, NumberFormatInfo.GetInstance(provider), out ulong temp, out bool overflow, out bool negative);
			// With AllowHexSpecifier a magnitude above long.MaxValue is kept, so
			// 0xFFFFFFFFFFFFFFFF becomes -1.
			value = (long)temp;
			if (negative)
			{
				if (temp > 9223372036854775808L)
				{
					success = false;
				}
				value *= -1;
			} 
			else if (temp > 9223372036854775807L && (numberStyle & NumberStyles.AllowHexSpecifier) == 0) 
			{
				success = false;
			}
			return success;
		}
		internal static long Parse(string input, NumberStyles numberStyle, NumberFormatInfo formatInfo)
		{
			if (!UInt64.TryParseStyles(input, numberStyle, formatInfo, out ulong temp, out bool overflow, out bool negative))
			{
				// Checking null before the overflow flag makes a null input raise
				// ArgumentNullException rather than FormatException.
				if (input == null)
				{
					AppDomain.ThrowArgumentNullException();
				}
				if (overflow) 
				{
					AppDomain.ThrowOverflowException();
				}
				else 
				{
					AppDomain.ThrowFormatException();
				}
			}
			long returnValue = (long)temp;
			if (negative) 
			{
				if (temp > 9223372036854775808L)
				{
					AppDomain.ThrowOverflowException();
				}
				returnValue *= -1;
			} 
			else if (temp > 9223372036854775807L && (numberStyle & NumberStyles.AllowHexSpecifier) == 0)
			{
				AppDomain.ThrowOverflowException();
			}
			return returnValue;
		}
		internal static long ParseInteger(string input)
		{
			if (!UInt64.TryParseInteger(input, out ulong temp, out bool overflow, out bool negative))
			{
				if (input == null)
				{
					AppDomain.ThrowArgumentNullException();
				}
				if (overflow)
				{
					AppDomain.ThrowOverflowException();
				}
				else
				{
					AppDomain.ThrowFormatException();
				}
			}
			long returnValue = (long)temp;
			if (negative) 
			{
				if (temp > 9223372036854775808L)
				{
					AppDomain.ThrowOverflowException();
				}
				returnValue *= -1;
			} 
			else if (temp > 9223372036854775807L) 
			{
				AppDomain.ThrowOverflowException();
			}
			return returnValue;
		}
		public TypeCode GetTypeCode() 
		{
			return TypeCode.Int64;
		}
		/// <summary>
		/// Converting a long to DateTime always throws InvalidCastException.
		/// </summary>
		DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			throw new InvalidCastException();
		}
		string IConvertible.ToString(IFormatProvider provider)
		{
			return ToString("G", provider);
		}
	}
}

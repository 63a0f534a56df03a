/*
 * Parses text into a 16-bit signed value by letting UInt32 routines scan the digits and report an
 * unsigned magnitude plus overflow and sign flags, then range-checking that magnitude for a short.
 * The throwing Parse overloads funnel into ParseInteger or the internal NumberFormatInfo overload.
 * The TryParse overloads repeat the same range rule but report failure by returning false instead
 * of throwing. Negative magnitudes may reach 32768 so that MinValue is accepted, while positive
 * ones stop at 32767.
 */
using System;
using System.Globalization;
namespace System
{
	public partial struct Int16 : IFormattable, IConvertible, IComparable, IComparable<short>, IEquatable<short>
	{
		private short m_value;
		public const short MaxValue = 32767;
		public const short MinValue = -32768;
		public static short Parse(string input)
		{
			return ParseInteger(input);
		}
		/// <summary>
		/// The provider is not consulted; this takes the same path as Parse(string).
		/// </summary>
		public static short Parse(string input, IFormatProvider formatProvider)
		{
			return ParseInteger(input);
		}
		public static short Parse(string input, NumberStyles numberStyles)
		{
			return Parse(input, numberStyles, null);
		}
		public static short Parse(string input, NumberStyles numberStyles, IFormatProvider formatProvider)
		{
			return Parse(input, numberStyles, NumberFormatInfo.GetInstance(formatProvider));
		}
		public static bool TryParse(string input, out short value)
		{
			if (input == null)
			{
				AppDomain.ThrowArgumentNullException();
			}
			value = 0;
			uint temp;
			bool success = UInt32.TryParseInteger(input, out temp, out bool overflow, out bool negative);
			value = (short)temp;
			// For a negative magnitude of 32768, (short)temp is already -32768, and multiplying by
			// -1 wraps back to -32768, so MinValue comes out right.
			if (negative) 
			{
				if (temp > 32768)
				{
					success = false;
				}
				value *= -1;
			} 
			else if (temp > 32767U) 
			{
				success = false;
			}
			return success;
		}
		public static bool TryParse(string input, NumberStyles numberStyle, IFormatProvider provider, out short value)
		{
			if (input == null)
			{
				AppDomain.ThrowArgumentNullException();
			}
			value = 0;
			uint temp;
			bool success = UInt32.TryParseStyles(input, numberStyle, NumberFormatInfo.GetInstance(provider), out temp, out bool overflow, out bool negative);
			// With AllowHexSpecifier the positive upper bound below is not checked, so a hex
			// magnitude of 0xFFFF (65535) casts to -1, its two's-complement reading.
			value = (short)temp;
			if (negative)
			{
				if (temp > 32768)
				{
					success = false;
				}
				value *= -1;
			} 
			else if (temp > 32767U && (numberStyle & NumberStyles.AllowHexSpecifier) == 0) 
			{
				success = false;
			}
			return success;
		}
		internal static short Parse(string input, NumberStyles numberStyle, NumberFormatInfo formatInfo)
		{
			if (!UInt32.TryParseStyles(input, numberStyle, formatInfo, out uint temp, out bool overflow, out bool negative))
			{
				// On failure the null check runs first, so a null input raises
				// ArgumentNullException before the overflow flag chooses between OverflowException
				// and FormatException.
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
			short returnValue = (short)temp;
			if (negative) 
			{
				if (temp > 32768)
				{
					AppDomain.ThrowOverflowException();
				}
				returnValue *= -1;
			} 
			else if (((uint)temp) > 32767 && (numberStyle & NumberStyles.AllowHexSpecifier) == 0) 
			{
				AppDomain.ThrowOverflowException();
			}
			return returnValue;
		}
		/// <summary>
		/// Backs Parse(string) and Parse(string, IFormatProvider); unlike the styles path it
		/// applies the 32767 bound to every positive magnitude, hex or not.
		/// </summary>
		private static short ParseInteger(string input)
		{
			if (!UInt32.TryParseInteger(input, out uint temp, out bool overflow, out bool negative))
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
			short returnValue = (short)temp;
			if (negative) 
			{
				if (temp > 32768)
				{
					AppDomain.ThrowOverflowException();
				}
				returnValue *= -1;
			} 
			else if (((uint)temp) > 32767) 
			{
				AppDomain.ThrowOverflowException();
			}
			return returnValue;
		}
		public TypeCode GetTypeCode() 
		{
			return TypeCode.Int16;
		}
		/// <summary>
		/// Converting a short to DateTime always throws InvalidCastException.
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

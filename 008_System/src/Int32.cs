/*
 * Parses text into a 32-bit signed int in two ways. The string overloads take an unsigned
 * magnitude and a sign flag from UInt32's parsers and range-check them, throwing or returning
 * false as the overload requires; negative magnitudes may reach 2147483648 so that MinValue is
 * accepted. The pointer-based helpers scan characters directly. TryParseInteger skips optional
 * spaces and a sign, then calls Parse(char*, char*, out int) to accumulate decimal digits, and
 * reports how many characters it consumed.
 */
using System;
using System.Globalization;

namespace System 
{
	public partial struct Int32 : IFormattable, IConvertible, IComparable, IComparable<int>, IEquatable<int>
	{
		private int m_value;
		public const int MaxValue = 2147483647;
		/// <summary>
		/// The hex literal is a uint, so the cast to int needs unchecked to compile as a constant;
		/// the result is -2147483648.
		/// </summary>
		public const int MinValue = unchecked((int)0x80000000);
		public static int Parse(string input)
		{
			return ParseInteger(input);
		}
		/// <summary>
		/// The provider is not consulted; the call follows the same path as Parse(string).
		/// </summary>
		public static int Parse(string input, IFormatProvider formatProvider)
		{
			return ParseInteger(input);
		}
		public static int Parse(string input, NumberStyles numberStyles)
		{
			return Parse(input, numberStyles, null);
		}
		public static int Parse(string input, NumberStyles numberStyles, IFormatProvider formatProvider)
		{
			return Parse(input, numberStyles, NumberFormatInfo.GetInstance(formatProvider));
		}
		public static bool TryParse(string input, out int value)
		{
			if (input == null) 
			{
				AppDomain.ThrowArgumentNullException();
			}
			value = 0;
			bool success = UInt32.TryParseInteger(input, out uint temp, out bool overflow, out bool negative);
			value = (int)temp;
			// For the magnitude 2147483648, (int)temp is already int.MinValue, and negating it
			// wraps to the same value in unchecked arithmetic, so MinValue parses correctly.
			if (negative)
			{
				if (temp > 2147483648U)
				{
					success = false;
				}
				value *= -1;
			} 
			else if (temp > 2147483647U) 
			{
				success = false;
			}
			return success;
		}
		public static bool TryParse(string input, NumberStyles numberStyle, IFormatProvider provider, out int value)
		{
			value = 0;
			bool success = UInt32.TryParseStyles(input, numberStyle, NumberFormatInfo.GetInstance(provider), out uint temp, out bool overflow, out bool negative);
			// With AllowHexSpecifier the positive bound is skipped, so a hex magnitude of
			// 0xFFFFFFFF is returned as its two's-complement value, -1.
			value = (int)temp;
			if (negative)
			{
				if (temp > 2147483648U)
				{
					success = false;
				}
				value *= -1;
			} 
			else if (temp > 2147483647U && (numberStyle & NumberStyles.AllowHexSpecifier) == 0) 
			{
				success = false;
			}
			return success;
		}
		internal static int Parse(string input, NumberStyles numberStyle, NumberFormatInfo formatInfo)
		{
			if (!UInt32.TryParseStyles(input, numberStyle, formatInfo, out uint temp, out bool overflow, out bool negative)) 
			{
				// A null input is reported first; otherwise the overflow flag chooses between
				// OverflowException and FormatException.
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
			int returnValue = (int)temp;
			if (negative)
			{
				if (temp > 2147483648U)
				{
					AppDomain.ThrowOverflowException();
				}
				returnValue *= -1;
			} 
			else if (temp > 2147483647U && (numberStyle & NumberStyles.AllowHexSpecifier) == 0)
			{
				AppDomain.ThrowOverflowException();
			}
			return returnValue;
		}
		internal static int ParseInteger(string input)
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
			int returnValue = (int)temp;
			if (negative)
			{
				if (temp > 2147483648U)
				{
					AppDomain.ThrowOverflowException();
				}
				returnValue *= -1;
			} 
			else if (temp > 2147483647U)
			{
				AppDomain.ThrowOverflowException();
			}
			return returnValue;
		}
		/// <summary>
		/// Returns the number of decimal digits read from pChar up to pEnd, stopping at the first
		/// non-digit; value receives their decimal value, or 0 when no digit is read.
		/// </summary>
		internal unsafe static int Parse(char* pChar, char* pEnd, out int value)
		{
			int digCount = 0;
			value = 0;
			while(pChar < pEnd)
			{
				// Subtracting '0' in unsigned arithmetic makes characters below '0' wrap to large
				// numbers, so the single > 9 test rejects both sides of the digit range.
				uint digValue = (uint)(*pChar - '0');
				if(digValue > 9)
					break;
				// Example: for "42x", value goes 4 then 42, the loop stops at 'x' and the count
				// returned is 2.
				value = 10*value + (int)digValue;
				pChar++;
				digCount++;
			}
			return digCount;
		}
		/// <summary>
		/// Returns the number of characters consumed from the start, counting skipped spaces and
		/// the sign, or 0 when no digit follows them; value is negated at the end when a '-' sign
		/// was read.
		/// </summary>
		internal unsafe static int TryParseInteger(char* pChar, char* pEnd, NumberStyles style, out int value)
		{
			char* pBeg = pChar;
			if((style & NumberStyles.AllowLeadingWhite) != 0)
			{
				for(; pChar < pEnd; pChar++)
				{
					// Only the space character is skipped here; a tab or any other white space
					// ends the skip.
					if(*pChar != ' ')
						break;
				}
			}
			bool negative = false;
			if((style & NumberStyles.AllowLeadingSign) != 0 && pChar < pEnd)
			{
				if(*pChar == '-' || *pChar == '+')
				{
					if(*pChar == '-')
						negative = true;
					pChar ++;
				}
			}
			int digCount = Parse(pChar, pEnd, out value);
			// When there are no digits, nothing counts as consumed, even if spaces or a sign were
			// skipped before them.
			if(digCount == 0)
				return 0;
			pChar += digCount;
			if((style & NumberStyles.AllowTrailingWhite) != 0)
			{
				for(; pChar < pEnd; pChar++)
				{
					if(*pChar != ' ')
						break;
				}
			}
			if(negative)
				value = -value;
			// Example: " -12 " with leading white, sign and trailing white allowed consumes 1
			// space, the sign, 2 digits and 1 space, so this returns 5 with value -12.
			return (int)(pChar - pBeg);
		}
		public TypeCode GetTypeCode() 
		{
			return TypeCode.Int32;
		}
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

/*
 * Parses strings into 32-bit unsigned values through two routines. TryParseInteger handles plain
 * decimal text with spaces and an optional sign. TryParseStyles handles NumberStyles input: signs,
 * parentheses, a currency symbol, group separators, hex, and decimal or exponent forms. Both
 * report failure through a false result plus ovfl and neg flags rather than throwing. Parse
 * wrappers turn those flags into null, overflow or format exceptions and treat any negative sign
 * as overflow; TryParse wrappers return false instead.
 */
using System.Globalization;
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;

using Eclr.Internal;

namespace System {
	[CLSCompliant (false)]
	[ComVisible (true)]
	[Serializable]
	[StructLayout (LayoutKind.Sequential)]
	public partial struct UInt32 : IFormattable, IConvertible,
	 IComparable, IComparable<UInt32>, IEquatable<UInt32>
	{
		uint m_value;

		public const uint MaxValue = (uint)0xffffffff;
		public const uint MinValue = 0U;
		
		[SkipLocalRoot]
		public string ToString (IFormatProvider formatProvider) {
			return ToString ("G", formatProvider);
		}

		public static uint Parse (string input) {
			return ParseInteger (input);
		}

		/// <summary>
		/// The provider is not consulted; parsing is the same as Parse(input).
		/// </summary>
		public static uint Parse (string input, IFormatProvider formatProvider) {
			return ParseInteger (input);
		}
		
		public static uint Parse (String input, NumberStyles numberStyle) {
			return Parse (input, numberStyle, null);
		}
		public static uint Parse (String input, NumberStyles numberStyle,
				IFormatProvider formatProvider) {
			return Parse (input, numberStyle, 
				NumberFormatInfo.GetInstance (formatProvider));
		}

		public static Boolean TryParse (String input, out UInt32 value) {
			if (input == null) {
				AppDomain.ThrowArgumentNullException ();
			}
			
			bool ovfl, neg;
			bool ret = TryParseInteger (input, out value, out ovfl, out neg);

			// The sign flag makes TryParse fail even when the digits parsed, as in "-0".
			if (neg) {
				ret = false;
			}
			return ret;
		}
		
		public static Boolean TryParse (String input, NumberStyles numberStyle,
				IFormatProvider provider, out UInt32 value) {
			value = 0;

			if (input == null) {
				AppDomain.ThrowArgumentNullException ();
			}
			
			bool ovfl, neg;
			bool ret = TryParseStyles (input, numberStyle,
				NumberFormatInfo.GetInstance (provider), out value, out ovfl, out neg);
			if (neg) {
				ret = false;
			}
			return ret;
		}

		internal unsafe static uint Parse (string input, NumberStyles numberStyle, NumberFormatInfo formatInfo) {
			uint value;
			bool ovfl, neg;

			if (!TryParseStyles (input, numberStyle,
				formatInfo, out value, out ovfl, out neg)
			) {
				if (input == null) {
					AppDomain.ThrowArgumentNullException ();
				}
				if (ovfl) {
					AppDomain.ThrowOverflowException ();
				} else {
					AppDomain.ThrowFormatException ();
				}
			}

			if (neg) {
				AppDomain.ThrowOverflowException ();
			}

			return value;
		}

		internal unsafe static uint ParseInteger (string input) {
			uint value;
			bool ovfl, neg;

			if (!TryParseInteger (input, out value, out ovfl, out neg)) {
				if (input == null) {
					AppDomain.ThrowArgumentNullException ();
				}
				if (ovfl) {
					AppDomain.ThrowOverflowException ();
				} else {
					AppDomain.ThrowFormatException ();
				}
			}

			if (neg) {
				AppDomain.ThrowOverflowException ();
			}

			return value;
		}

		internal unsafe static bool TryParseInteger (string input, out uint value, out bool ovfl, out bool neg) {
			value = 0;
			ovfl = false; neg = false;

			if (input == null) {
				return false;
			}

			// Works directly on the string's chars through a pointer, with pInpEnd one past the
			// last char.
			char *pInp = GCInternal.charbuffer (input);
			char* pInpEnd = pInp + input.Length;

			// Skip only spaces.

			while (*pInp == ' ') pInp++;

			if (*pInp == '-' || *pInp == '+') {
				if (*pInp == '-') {
					neg = true;
				}
				pInp++;
			}

			// If we are out of bounds already, the input holds no digits.
			
			if (pInp < pInpEnd) {
				// Steps back over trailing spaces and then forward one, so pInpEnd again points
				// just past the last non-space char.
				pInpEnd--;

				while (*pInpEnd == ' ') pInpEnd--;
				pInpEnd++;
			} else {
				return false;
			}

			while (pInp < pInpEnd) {
				uint currDigit = *pInp - (uint) '0';

				if (currDigit > 0x9) {
					return false;
				}

				// Up to 134217727 the plain value * 10 + digit cannot exceed 1342177279, well
				// inside uint. Above 536870911, value << 3 would drop bits, so the number is
				// already too large. Between the two bounds, 10v + d is built as 8v + (2v + d); a
				// sum that wraps ends below 2v + d. For example, 500000000 with digit 0 wraps
				// 5000000000 to 705032704, which is below 1000000000.
				if (value > 134217727U) {
					if (value > 536870911U) {
						ovfl = true;
						return false;
					} else {
						uint tmpValue = value << 3;

						value = (value << 1) + currDigit;
						tmpValue += value;
						if (tmpValue < value) {
							ovfl = true;
							return false;
						}
						value = tmpValue;
					}
				} else {
					value = value * 10 + currDigit;
				}
				
				pInp++;
			} 

			return true;

		}

		[SkipLocalRoot]
		internal unsafe static bool TryParseStyles (string input, NumberStyles style,
		NumberFormatInfo formatInfo, out uint value, out bool ovfl, out bool neg) {
			ovfl = false;
			neg = false;
			value = 0;

			// Hack to parse double & exponents : simply parse thru the double methods.
			if ((style & (NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent)) != 0) {
				double temp;
				if (Double.TryParseDouble (input, style, formatInfo, out temp, out ovfl)) {
					if (temp < 0) {
						neg = true;
						temp = -temp;
					}
					// Casting and then comparing keeps only whole results. "12.0" gives 12 and
					// succeeds, while "12.5" gives 12, differs, and fails with ovfl set, so Parse
					// reports overflow.
					value = (uint) temp;
					if (value == temp) {
						return true;
					}
					ovfl = true;
				}
				return false;
			}

			if (input == null) {
				return false;
			}

			char* pInp = GCInternal.charbuffer (input);
			char* pInpEnd = pInp + input.Length;

			// Skip the leading and trailing spaces here.

			if ((style & NumberStyles.AllowLeadingWhite) != 0)  {
				while (*pInp == ' ') pInp++;
			}

			if (pInp < pInpEnd) {
				if ((style & NumberStyles.AllowTrailingWhite) != 0) {
					pInpEnd--;

					while (*pInpEnd == ' ') pInpEnd--;
					pInpEnd++;
				}
			} else {
				return false;
			}

			bool leadingParentheses = false;
			// Thousands and currency handling need a NumberFormatInfo, so a null one is replaced
			// by the current culture's.
			if ((style & (NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol)) != 0 &&
				formatInfo == null) {
				formatInfo = CultureInfo.CurrentCulture.NumberFormat;
			}

			// If the first character does not have a digit, and we do have
			// AllowLeadingSign, or we do have AllowCurrencySymbol, we need
			// a few more checks.

			if (!Char.IsDigit (*pInp)) {
				int curSymbolLen = 0;
				bool signBeforeDigits = false;

				// Check for a sign directly followed by digits
				if (Char.IsDigit (pInp[1]) && (style & NumberStyles.AllowLeadingSign) != 0)
				{
				    if (*pInp == '-') {
					neg = true;
					pInp++;
					signBeforeDigits = true;
				    }
				    else if (*pInp == '+') {
					pInp++;
					signBeforeDigits = true;
				    }
				}

				// Without a sign directly before the digits, the accepted order is a sign, then
				// '(', then a currency symbol followed by any spaces.
				if (!signBeforeDigits) {
					// This should be before consuming Currency Symbol.
					if ((style & NumberStyles.AllowLeadingSign) != 0) {
						if (*pInp == '-' || *pInp == '+') {
							if (*pInp == '-') neg = true;
							pInp++;

						}
					}

					if ((style & NumberStyles.AllowParentheses) != 0 && (*pInp == '(')) {
						leadingParentheses = true;
						pInp++;
					}

					// check if this is a currency symbol.
					if ((style & NumberStyles.AllowCurrencySymbol) != 0) {
						// The positive result of this comparison is used as the number of chars to
						// skip past the matched symbol.
						curSymbolLen = String.Compare (formatInfo.CurrencySymbol, pInp);
						// If we encounter a currency symbol, skip spaces after the #.
						if (curSymbolLen > 0) {
							pInp += curSymbolLen;
							while (*pInp == ' ') pInp++;
						}
					}
				}
			}

			// Already read the start of input and the digit.
			if ((style & NumberStyles.AllowHexSpecifier) != 0) {
				if ((style & (~(NumberStyles.HexNumber))) != 0) { // hex style allows no other flags.
					return false;
				}
				return TryParseHex (pInp, pInpEnd, out value, out ovfl);
			}

			bool hasDigits = false;
			while (pInp < pInpEnd) {
				uint currDigit = *pInp - (uint)'0';

				if (currDigit > 0x9) {
					// If this is thousandsSeparator, just ignore and continue.
					if ((style & NumberStyles.AllowThousands) != 0) {
						// Group separators are skipped wherever they fall among the digits; with
						// ',' as the separator, "1,,2" parses as 12.
						int gSepLen = String.Compare (formatInfo.NumberGroupSeparator, pInp);
						if (gSepLen > 0) {
							pInp += gSepLen;
							continue;
						}
					}
					break;	// not legal currency digits, bail out of loop with partial result.
				}

				if (value > 134217727U) {
					if (value > 536870911U) {
						ovfl = true;
						return false;
					} else {
						uint tmpValue = value << 3;

						value = (value << 1) + currDigit;
						tmpValue += value;
						if (tmpValue < value) {
							ovfl = true;
							return false;
						}
						value = tmpValue;
					}
				} else {
					value = value * 10 + currDigit;
				}
				
				hasDigits = true;
				pInp++;
			} //while

			// Input with no digits at all fails with ovfl false, which Parse reports as a format
			// error.
			if (!hasDigits) {
				return false;
			}

			// After the digits, only spaces plus a currency symbol, and then a ')' closing a
			// leading '(', may remain; anything else fails. A closing ')' marks the number
			// negative, so "(5)" becomes an overflow in Parse.
			if (pInp != pInpEnd) {
				if ((style & NumberStyles.AllowCurrencySymbol) != 0) {
					while (*pInp == (uint) ' ') pInp++;

					int curSymbolLen = String.Compare(formatInfo.CurrencySymbol, pInp);
					if (curSymbolLen > 0) {
						pInp += curSymbolLen;
					}
				}

				if (leadingParentheses) {
					if (*pInp == ')') {
						neg = true;
						pInp++;
					}
				}

				if (pInp != pInpEnd) {
					return false;
				}
			}
			return true;
		}

		internal unsafe static bool TryParseHex (char* pInp, char* pInpEnd, out uint value, out bool ovfl) {
			ovfl = false;
			value = 0;
			while (pInp < pInpEnd) {
				uint currDigit = *pInp - (uint)'0';

				if (currDigit > 9) {
					// ORing with 0x20 folds 'A' to 'F' onto 'a' to 'f', so 'C' becomes 'c' and
					// maps to 12. Any char outside both ranges becomes 16 and is rejected.
					int temp2 = *pInp | (char)0x20;
					currDigit = (uint)(temp2 - 'a');
						
					if (currDigit <= (uint)5) {
						currDigit += 10;
					} else {
						currDigit = 16;
					}
				}
				
				if (currDigit > 0xF) {
					return false;
				}

				// check overflow. Less than 0x1000 0000 is legal.
				if (value > 0xFFFFFFF) {

					ovfl = true;
					return false;
				}
				
				// Because the bound is checked before this shift, no set bit is lost; leading
				// zeros cost nothing, so "000000001" is accepted.
				value = (value << 4) + currDigit;
				pInp++;
			} //while
			return true;
		}

		// IConvertible.
		public TypeCode GetTypeCode () {
			return TypeCode.UInt32;
		}

		#region IConvertible
		[CLSCompliant (false)]
		DateTime IConvertible.ToDateTime (IFormatProvider provider) {
			throw new InvalidCastException ();
		}
		/// <summary>
		/// IConvertible formatting uses the general "G" format with the given provider.
		/// </summary>
		string IConvertible.ToString (IFormatProvider provider) {
			return ToString ("G", provider);
		}
		#endregion
	}
}

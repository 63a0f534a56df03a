/*
 * Parses strings into 64-bit unsigned values with the same structure as the 32-bit parser. There
 * is a plain-decimal TryParseInteger, a NumberStyles-driven TryParseStyles with hex and
 * floating-point paths, and Parse and TryParse wrappers that map the ovfl and neg flags to
 * exceptions or to a false result. Short plain inputs are passed to the 32-bit routine. Any
 * leading '-' counts as overflow in Parse and as failure in TryParse.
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
	public partial struct UInt64 : IFormattable, IConvertible,
	 IComparable, IComparable<UInt64>, IEquatable<UInt64>
	{
		ulong m_value;

		public const ulong MaxValue = (ulong)0xffffffffffffffff;
		public const ulong MinValue = (ulong)0x0;

		[SkipLocalRoot]
		public string ToString (IFormatProvider formatProvider) {
			return ToString ("G", formatProvider);
		}

		public static ulong Parse (string input) {
			return ParseInteger (input);
		}

		/// <summary>
		/// The provider is ignored; this is Parse(input).
		/// </summary>
		public static ulong Parse (string input, IFormatProvider formatProvider) {
			return ParseInteger (input);
		}
		
		public static ulong Parse (String input, NumberStyles numberStyle) {
			return Parse (input, numberStyle, null);
		}

		public static ulong Parse (String input, NumberStyles numberStyle,
				IFormatProvider formatProvider) {
			return Parse (input, numberStyle,
				NumberFormatInfo.GetInstance (formatProvider));
		}

		public static Boolean TryParse (String input, out UInt64 value) {
			if (input == null) {
				AppDomain.ThrowArgumentNullException ();
			}

			value = 0;

			bool ovfl, neg;
			bool ret = TryParseInteger (input, out value, out ovfl, out neg);

			// A '-' sign fails the call even when the digits are zero.
			if (neg) {
				ret = false;
			}
			return ret;
		}
		
		public static Boolean TryParse (String input, NumberStyles numberStyle,
		 IFormatProvider provider, out UInt64 value) {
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

		internal unsafe static ulong Parse (string input, NumberStyles numberStyle, NumberFormatInfo formatInfo) {
			ulong value;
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

		internal unsafe static ulong ParseInteger (string input) {
			ulong value;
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
		
		internal unsafe static bool TryParseInteger (string input, out ulong value, out bool ovfl, out bool neg) {
			value = 0;
			ovfl = false; neg = false;

			if (input == null) {
				return false;
			}
			// Use UInt32 parse here for shorter strings; Let specialized version do the bulk.
			if (input.Length < 10) { 
				// Fewer than 10 chars hold at most 9 digits, at most 999999999, which fits in
				// uint, so the 32-bit result is widened unchanged.
				uint tmp;
				bool ret = UInt32.TryParseInteger (input, out tmp, out ovfl, out neg);
				value = tmp;
				return ret;
			}
			// Longer inputs take this path, which stops at the first non-digit and then allows
			// only trailing spaces after it.
			char* pInp = GCInternal.charbuffer (input);
			char* pInpEnd = pInp + input.Length;

			// Skip only spaces.

			while (*pInp == ' ') pInp++;

			if (*pInp == '-' || *pInp == '+') {
				if (*pInp == '-') {
					neg = true;
				}
				pInp++;
			}

			while (pInp < pInpEnd) {
				uint currDigit = *pInp - (uint) '0';

				if (currDigit > 0x9) {
					break;
				}

				// Up to 576460752303423487 the plain value * 10 + digit stays below 2^64. Above
				// 2305843009213693951, value << 3 would drop bits, so the result is already too
				// large. Between the two bounds, 10v + d is built as 8v + (2v + d); a sum that
				// wraps ends below 2v + d, which flags overflow.
				if (value > 576460752303423487) {
					if (value > 2305843009213693951) {
						ovfl = true;
						return false;
					}

					ulong tmpValue = value << 3;

					value = (value << 1) + currDigit;
					tmpValue += value;
					if (tmpValue < value) {
						ovfl = true;
						return false;
					}
					value = tmpValue;
				} else {
					value = value * 10 + currDigit;
				}
				
				pInp++;
			} 

			// Trailing blanks?
			if (pInp < pInpEnd) {
				while (*pInp == ' ') pInp++;
			}
			
			// Any char left after the digits and trailing spaces, as in "12345678901x", makes the
			// parse fail with ovfl false, so Parse reports a format error.
			if (pInp < pInpEnd) {
				return false;
			}

			return true;
		}

		[SkipLocalRoot]
		internal unsafe static bool TryParseStyles (string input, NumberStyles style,
		NumberFormatInfo formatInfo, out ulong value, out bool ovfl, out bool neg) {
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
					// Only whole values survive the round trip. "7.0" yields 7, while "7.25"
					// yields 7, differs, and sets ovfl.
					value = (ulong) temp;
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
			// A null NumberFormatInfo is replaced by the current culture's when separators or
			// currency symbols may appear.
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

				// Without a sign immediately before a digit, a sign, then '(', then a currency
				// symbol with the spaces after it are each accepted, in that order.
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
						// A positive comparison result is taken as the length of the matched
						// symbol and skipped.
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
				// Hex digits run from the current position to pInpEnd, so trailing spaces are
				// excluded only when AllowTrailingWhite trimmed them.
				return TryParseHex (pInp, pInpEnd, out value, out ovfl);
			}

			bool hasDigits = false;
			while (pInp < pInpEnd) {
				uint currDigit = *pInp - (uint)'0';

				if (currDigit > 0x9) {
					// If this is thousandsSeparator, just ignore and continue.
					if ((style & NumberStyles.AllowThousands) != 0) {
						// Group separators are dropped wherever they appear between digits; with
						// ',' as the separator, "1,000,000" becomes 1000000.
						int gSepLen = String.Compare (formatInfo.NumberGroupSeparator, pInp);
						if (gSepLen > 0) {
							pInp += gSepLen;
							continue;
						}
					}
					break;	// not legal currency digits, bail out of loop with partial result.
				}

				if (value > 576460752303423487) {
					if (value > 2305843009213693951) {
						ovfl = true;
						return false;
					}

					ulong tmpValue = value << 3;

					value = (value << 1) + currDigit;
					tmpValue += value;
					if (tmpValue < value) {
						ovfl = true;
						return false;
					}
					value = tmpValue;
				} else {
					value = value * 10 + currDigit;
				}
				
				hasDigits = true;
				pInp++;
			} //while

			// A run with no digits, such as a currency symbol alone, fails with ovfl false and
			// becomes a format error in Parse.
			if (!hasDigits) {
				return false;
			}

			// Trailing text may be spaces and a currency symbol, then a ')' that closes a leading
			// '(' and sets neg; anything left after that fails.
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

		internal unsafe static bool TryParseHex (char* pInp, char* pInpEnd, out ulong value, out bool ovfl)
		{
			ovfl = false;
			value = 0;
			
			while (pInp < pInpEnd) {
				uint currDigit = *pInp - (uint)'0';

				if (currDigit > 9) {
					// Setting bit 0x20 lowercases ASCII letters, so 'F' and 'f' both map to 15.
					// Chars outside '0'-'9' and 'a'-'f' become 16 and fail the next check.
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

				// check overflow. Less than 0x1000 0000 0000 0000 is legal.
				if (value > 0xFFFFFFFFFFFFFFF) {

					ovfl = true;
					return false;
				}
				
				// With the bound checked first, at most 16 significant hex digits fit; leading
				// zeros leave value at 0 and do not count.
				value = (value << 4) + currDigit;
				pInp++;
			} //while
			return true;
		}

		// IConvertible.
		public TypeCode GetTypeCode () {
			return TypeCode.UInt64;
		}

		#region IConvertible
		[CLSCompliant (false)]
		DateTime IConvertible.ToDateTime (IFormatProvider provider) {
			throw new InvalidCastException ();
		}
		/// <summary>
		/// Formats with "G" and the given provider.
		/// </summary>
		string IConvertible.ToString (IFormatProvider provider) {
			return ToString ("G", provider);
		}
		#endregion
	}
}

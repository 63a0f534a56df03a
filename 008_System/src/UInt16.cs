/*
 * Parses strings into 16-bit unsigned values by running the 32-bit parsers, then rejecting a
 * negative sign or any result above 0xffff. Parse variants report null, overflow and format
 * failures through AppDomain's throw helpers. TryParse variants return false instead, but still
 * call the null helper on null input. The IConvertible members report TypeCode.UInt16, refuse
 * DateTime conversion and format with "G".
 */
using System.Globalization;
using System.Runtime.Versioning;
namespace System {
	
	[CLSCompliant (false)]
	[ComVisible (true)]
	[Serializable]
	[StructLayout (LayoutKind.Sequential)]
	public partial struct UInt16 : IFormattable, IConvertible,
	 IComparable, IComparable<UInt16>, IEquatable<UInt16>
	{
		ushort m_value;

		public const ushort MaxValue = (ushort) 0xffff;
		public const ushort MinValue = 0;

		public static ushort Parse (string input) {
			return ParseInteger (input);
		}

		/// <summary>
		/// The format provider is not consulted; this behaves like Parse(input).
		/// </summary>
		public static ushort Parse (string input, IFormatProvider formatProvider) {
			return ParseInteger (input);
		}
		
		public static ushort Parse (String input, NumberStyles numberStyle) {
			return Parse (input, numberStyle, null);
		}
		
		public static ushort Parse (String input, NumberStyles numberStyle,
				IFormatProvider formatProvider) {
			return Parse (input, numberStyle, NumberFormatInfo.GetInstance (formatProvider));
		}

		public static Boolean TryParse (String input, out UInt16 value) {
			if (input == null) {
				AppDomain.ThrowArgumentNullException ();
			}

			UInt32 tmp;
			bool ovfl, neg;
			bool ret = UInt32.TryParseInteger (input, out tmp, out ovfl, out neg);
			// The output is assigned before the range checks, so on failure it holds the truncated
			// value: "70000" gives 70000 & 0xffff = 4464 and a false result.
			value = (ushort) tmp;

			// A leading '-' fails even for zero, because the 32-bit parser sets the sign flag
			// regardless of the digits.
			if (neg) {
				ret = false;
			} else if (tmp > 0xffff) {
				ret = false;
			}

			return ret;
		}
		    
		public static Boolean TryParse (String input, NumberStyles numberStyle,
				IFormatProvider provider, out UInt16 value) {
			if (input == null) {
				AppDomain.ThrowArgumentNullException ();
			}

			UInt32 tmp;
			bool ovfl, neg;
			bool ret = UInt32.TryParseStyles (input, numberStyle,
				NumberFormatInfo.GetInstance (provider), out tmp, out ovfl, out neg);
			value = (ushort) tmp;

			if (neg) {
				ret = false;
			} else if (tmp > 0xffff) {
				ret = false;
			}

			return ret;
		}

		internal static ushort Parse (string input, NumberStyles numberStyle,
		 NumberFormatInfo formatInfo) {
			UInt32 tmp;
			bool ovfl, neg;

			if (!UInt32.TryParseStyles (input, numberStyle,
				formatInfo, out tmp, out ovfl, out neg)
			) {
				// Null is tested only after the parse fails, because the 32-bit parser returns
				// false for null rather than throwing.
				if (input == null) {
					AppDomain.ThrowArgumentNullException ();
				}
				if (ovfl) {
					AppDomain.ThrowOverflowException ();
				} else {
					AppDomain.ThrowFormatException ();
				}
			}

			// Values that parse but lie above 0xffff, or that carry a '-', are reported as
			// overflow rather than as format errors.
			if (neg) {
				AppDomain.ThrowOverflowException ();
			} else if (tmp > 0xffff) {
				AppDomain.ThrowOverflowException ();
			}

			return (ushort) tmp;
		}

		internal static ushort ParseInteger (string input) {
			UInt32 tmp;
			bool ovfl, neg;

			if (!UInt32.TryParseInteger (input, out tmp, out ovfl, out neg)) {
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
			} else if (tmp > 0xffff) {
				AppDomain.ThrowOverflowException ();
			}

			return (ushort) tmp;
		}
		
		// IConvertible.
		public TypeCode GetTypeCode () {
			return TypeCode.UInt16;
		}

		#region IConvertible
		[CLSCompliant (false)]
		DateTime IConvertible.ToDateTime (IFormatProvider provider) {
			throw new InvalidCastException ();
		}
		string IConvertible.ToString (IFormatProvider provider) {
			return ToString ("G", provider);
		}
		#endregion
	}
}

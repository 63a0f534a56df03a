using System.Globalization;

namespace System {
    public partial struct Double {
        /// <summary>
        /// NaN orders before every other value and equals NaN. Null orders first; any other type
        /// than double throws.
        /// </summary>
        public int CompareTo(object value) {
            if (value == null) {
                return 1;
            }
            if (!(value is double)) {
                AppDomain.ThrowArgumentException();
            }
            double other = (double)value;
            if (m_value < other) return -1;
            if (m_value > other) return 1;
            if (m_value == other) return 0;
            if (IsNaN(m_value)) return IsNaN(other) ? 0 : -1;
            return 1;
        }

        /// <summary>
        /// Formatting is done by the VM's number formatter.
        /// </summary>
        public string ToString(string format, IFormatProvider provider) {
            return NumberFormatter.FormatDouble(m_value, format, NumberFormatInfo.GetInstance(provider));
        }

        /// <summary>
        /// The value rounded half to even for a conversion to an integer type. From 2^52 on every
        /// double is whole already; NaN stays NaN, so the checked conversion throws.
        /// </summary>
        private double RoundedValue() {
            if (m_value < 4503599627370496.0 && m_value > -4503599627370496.0) return Math.Round(m_value);
            return m_value;
        }

        // The integer conversions are checked: a value outside the target range throws
        // OverflowException.
        byte IConvertible.ToByte(IFormatProvider provider) {
            return checked((byte)RoundedValue());
        }

        double IConvertible.ToDouble(IFormatProvider provider) {
            return m_value;
        }

        short IConvertible.ToInt16(IFormatProvider provider) {
            return checked((short)RoundedValue());
        }

        int IConvertible.ToInt32(IFormatProvider provider) {
            return checked((int)RoundedValue());
        }

        long IConvertible.ToInt64(IFormatProvider provider) {
            return checked((long)RoundedValue());
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider) {
            return checked((sbyte)RoundedValue());
        }

        float IConvertible.ToSingle(IFormatProvider provider) {
            return (float)m_value;
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider) {
            return checked((ushort)RoundedValue());
        }

        uint IConvertible.ToUInt32(IFormatProvider provider) {
            return checked((uint)RoundedValue());
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider) {
            return checked((ulong)RoundedValue());
        }
    }
}

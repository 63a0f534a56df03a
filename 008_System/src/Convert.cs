using System.Globalization;

namespace System {
    /// <summary>
    /// Conversions of strings and objects to the primitive types. A null string gives 0; text is
    /// read with the integer or float styles and the provider's number format, and a value
    /// outside the target range throws OverflowException.
    /// </summary>
    public static class Convert {
        /// <summary>
        /// Null gives 0; any other value must be IConvertible.
        /// </summary>
        public static int ToInt32(object value) {
            return value == null ? 0 : ((IConvertible)value).ToInt32(null);
        }

        public static byte ToByte(string value, IFormatProvider provider) {
            if (value == null) return 0;
            int i = Int32.Parse(value, NumberStyles.Integer, provider);
            if (i < 0 || i > 255) AppDomain.ThrowOverflowException();
            return (byte)i;
        }

        public static sbyte ToSByte(string value, IFormatProvider provider) {
            if (value == null) return 0;
            int i = Int32.Parse(value, NumberStyles.Integer, provider);
            if (i < -128 || i > 127) AppDomain.ThrowOverflowException();
            return (sbyte)i;
        }

        public static short ToInt16(string value, IFormatProvider provider) {
            if (value == null) return 0;
            return Int16.Parse(value, NumberStyles.Integer, provider);
        }

        public static ushort ToUInt16(string value, IFormatProvider provider) {
            if (value == null) return 0;
            return UInt16.Parse(value, NumberStyles.Integer, provider);
        }

        public static int ToInt32(string value, IFormatProvider provider) {
            if (value == null) return 0;
            return Int32.Parse(value, NumberStyles.Integer, provider);
        }

        public static uint ToUInt32(string value, IFormatProvider provider) {
            if (value == null) return 0;
            return UInt32.Parse(value, NumberStyles.Integer, provider);
        }

        public static long ToInt64(string value, IFormatProvider provider) {
            if (value == null) return 0;
            return Int64.Parse(value, NumberStyles.Integer, provider);
        }

        public static ulong ToUInt64(string value, IFormatProvider provider) {
            if (value == null) return 0;
            return UInt64.Parse(value, NumberStyles.Integer, provider);
        }

        public static double ToDouble(string value, IFormatProvider provider) {
            if (value == null) return 0;
            return Double.Parse(value, provider);
        }

        public static float ToSingle(string value, IFormatProvider provider) {
            if (value == null) return 0;
            double d = Double.Parse(value, provider);
            float f = (float)d;
            // A finite value beyond the range of Single becomes infinite when narrowed.
            if (Double.IsInfinity(f) && !Double.IsInfinity(d)) AppDomain.ThrowOverflowException();
            return f;
        }
    }
}

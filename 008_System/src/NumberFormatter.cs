using System.Globalization;
using Eclr.Internal;

namespace System {
    /// <summary>
    /// Number formatting natives of the VM. The format string is a standard or custom numeric
    /// format; null or empty means "G".
    /// </summary>
    [Native]
    internal static class NumberFormatter {
        /// <summary>
        /// 160 characters of stack space.
        /// </summary>
        [Managed]
        internal unsafe struct CharBuffer160 {
            fixed char m_buffer[160];
        }

        /// <summary>
        /// Formats a signed integer of byteSize bytes; hexadecimal output covers only those bytes.
        /// </summary>
        internal static string FormatInt64(long value, int byteSize, string format, NumberFormatInfo info) {
            return null;
        }

        internal static string FormatUInt64(ulong value, string format, NumberFormatInfo info) {
            return null;
        }

        internal static string FormatDouble(double value, string format, NumberFormatInfo info) {
            return null;
        }
    }
}

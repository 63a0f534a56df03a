using Eclr.Internal;

namespace System {
    /// <summary>
    /// Date formatting and parsing natives of the VM, and the digit writers the formatters share.
    /// </summary>
    [Native]
    internal static class DateTimeFormatter {
        /// <summary>
        /// Writes the decimal digits of a non-negative value, with leading zeros up to minDigits
        /// digits, and returns the position after them. For example, 7 with 3 digits gives "007".
        /// </summary>
        [Managed]
        internal static unsafe char* AppendNumber(char* cur, int value, int minDigits) {
            int count = 1;
            for (int rest = value / 10; rest != 0; rest /= 10) count++;
            if (count < minDigits) count = minDigits;
            char* end = cur + count;
            char* p = end;
            // Once the value is used up, the remaining positions get '0'.
            do {
                *--p = (char)('0' + value % 10);
                value /= 10;
            } while (p > cur);
            return end;
        }

        /// <summary>
        /// AppendNumber for values below 10000, such as the parts of a time.
        /// </summary>
        [Managed]
        internal static unsafe char* Append4DigitNumber(char* cur, int value, int minDigits) {
            return AppendNumber(cur, value, minDigits);
        }

        /// <summary>
        /// Formats a date with a standard or custom date format; null means the general format.
        /// </summary>
        internal static string Format(long ticks, DateTimeKind kind, string format, IFormatProvider provider) {
            return null;
        }

        /// <summary>
        /// Reads a date and time; false when the text is not one.
        /// </summary>
        internal static bool TryParse(string s, out long ticks, out DateTimeKind kind) {
            ticks = 0;
            kind = DateTimeKind.Unspecified;
            return false;
        }
    }
}

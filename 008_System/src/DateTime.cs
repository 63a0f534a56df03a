namespace System {
    /// <summary>
    /// A date and time in ticks of 100 nanoseconds since 0001-01-01 00:00:00 of the Gregorian
    /// calendar, with its kind.
    /// </summary>
    public struct DateTime {
        private const long TicksPerDay = TimeSpan.TicksPerDay;
        private const int DaysPerYear = 365;
        private const int DaysPer4Years = DaysPerYear * 4 + 1;
        private const int DaysPer100Years = DaysPer4Years * 25 - 1;
        private const int DaysPer400Years = DaysPer100Years * 4 + 1;
        private const long MaxTicks = 3155378975999999999L;

        private static readonly int[] DaysToMonth365 = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 };
        private static readonly int[] DaysToMonth366 = { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335, 366 };

        public static readonly DateTime MinValue = new DateTime(0, DateTimeKind.Unspecified);

        private long m_ticks;
        private DateTimeKind m_kind;

        public DateTime(long ticks, DateTimeKind kind) {
            if (ticks < 0 || ticks > MaxTicks) AppDomain.ThrowArgumentOutOfRangeException();
            if (kind < DateTimeKind.Unspecified || kind > DateTimeKind.Local) AppDomain.ThrowArgumentException();
            m_ticks = ticks;
            m_kind = kind;
        }

        public DateTime(int year, int month, int day, int hour, int minute, int second) {
            if (year < 1 || year > 9999 || month < 1 || month > 12) AppDomain.ThrowArgumentOutOfRangeException();
            if (day < 1 || day > DaysInMonth(year, month)) AppDomain.ThrowArgumentOutOfRangeException();
            if (hour < 0 || hour > 23 || minute < 0 || minute > 59 || second < 0 || second > 59) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            m_ticks = DateToTicks_unchecked(year, month, day) + TimeSpan.TimeToTicks(hour, minute, second);
            m_kind = DateTimeKind.Unspecified;
        }

        public long Ticks {
            get { return m_ticks; }
        }

        public DateTimeKind Kind {
            get { return m_kind; }
        }

        /// <summary>
        /// Parses the text as the VM's date formatter reads it; text it cannot read throws
        /// FormatException.
        /// </summary>
        public static DateTime Parse(string s) {
            if (s == null) AppDomain.ThrowArgumentNullException();
            long ticks;
            DateTimeKind kind;
            if (!DateTimeFormatter.TryParse(s, out ticks, out kind)) AppDomain.ThrowFormatException();
            return new DateTime(ticks, kind);
        }

        public override string ToString() {
            return DateTimeFormatter.Format(m_ticks, m_kind, null, null);
        }

        public string ToString(string format) {
            return DateTimeFormatter.Format(m_ticks, m_kind, format, null);
        }

        public string ToString(IFormatProvider provider) {
            return DateTimeFormatter.Format(m_ticks, m_kind, null, provider);
        }

        public string ToString(string format, IFormatProvider provider) {
            return DateTimeFormatter.Format(m_ticks, m_kind, format, provider);
        }

        internal static DateTime CreateDateTime(long ticks, DateTimeKind kind) {
            return new DateTime(ticks, kind);
        }

        /// <summary>
        /// The year of a tick value. The 400-, 100-, 4- and 1-year cycles are taken off the day
        /// number in turn; the last year of a 100- or 4-year cycle is one day longer.
        /// </summary>
        internal static int GetYear(long ticks) {
            int n = (int)(ticks / TicksPerDay);
            int y400 = n / DaysPer400Years;
            n -= y400 * DaysPer400Years;
            int y100 = n / DaysPer100Years;
            if (y100 == 4) y100 = 3;
            n -= y100 * DaysPer100Years;
            int y4 = n / DaysPer4Years;
            n -= y4 * DaysPer4Years;
            int y1 = n / DaysPerYear;
            if (y1 == 4) y1 = 3;
            return y400 * 400 + y100 * 100 + y4 * 4 + y1 + 1;
        }

        /// <summary>
        /// The ticks at midnight of a date, without checking it.
        /// </summary>
        internal static long DateToTicks_unchecked(int year, int month, int day) {
            int[] days = IsLeapYear(year) ? DaysToMonth366 : DaysToMonth365;
            int y = year - 1;
            int n = y * 365 + y / 4 - y / 100 + y / 400 + days[month - 1] + day - 1;
            return n * TicksPerDay;
        }

        internal static bool IsLeapYear(int year) {
            return (year % 4 == 0) && (year % 100 != 0 || year % 400 == 0);
        }

        /// <summary>
        /// The number of days in a month of a year.
        /// </summary>
        internal static int DaysInMonth(int year, int month) {
            int[] days = IsLeapYear(year) ? DaysToMonth366 : DaysToMonth365;
            return days[month] - days[month - 1];
        }
    }
}

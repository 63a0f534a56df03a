/*
 * Pairs a DateTime with a UTC offset. Every constructor except the one taking only a DateTime
 * stores both parts and then runs CheckOffset. CheckOffset rejects offsets outside a fixed tick
 * range, offsets that are not whole minutes, and offsets that disagree with a Utc or Local kind.
 * UtcDateTime subtracts the offset from the stored ticks, and LocalDateTime passes that result
 * through the current time zone. The ToString overloads join the date text with the offset in
 * hours:minutes form.
 */
using System;

namespace System {
    public struct DateTimeOffset : IComparable, IFormattable, IComparable<DateTimeOffset>, IEquatable<DateTimeOffset> {
        public static readonly DateTimeOffset MinValue;
        public static readonly DateTimeOffset MaxValue;

        private DateTime m_dateTime;
        private TimeSpan m_offset;

        /// <summary>
        /// Both bounds carry a zero offset and are built through the ticks constructor, so they
        /// pass the same CheckOffset rules as any other value.
        /// </summary>
        static DateTimeOffset() {
            MinValue = new DateTimeOffset(432000000000L, TimeSpan.Zero);
            MaxValue = new DateTimeOffset(3155378543999999999L, TimeSpan.Zero);
        }

        /// <summary>
        /// Forces the Unspecified kind, so CheckOffset applies only the range and whole-minute
        /// checks and accepts any offset that passes them.
        /// </summary>
        public DateTimeOffset(long ticks, TimeSpan offset)
        {
            m_dateTime = DateTime.CreateDateTime(ticks, DateTimeKind.Unspecified);
            m_offset = offset;
            CheckOffset();
        }

        /// <summary>
        /// Here the offset comes from the kind rather than from the caller. Local takes the current
        /// zone's offset for that date and time, and every other kind, Unspecified included, gets a
        /// zero offset.
        /// </summary>
        public DateTimeOffset(DateTime dateTime)
        {
            m_dateTime = dateTime;
            m_offset = dateTime.Kind == DateTimeKind.Local ? TimeZone.CurrentTimeZone.GetUtcOffset(dateTime) : TimeSpan.Zero;
        }

        public DateTimeOffset(DateTime dateTime, TimeSpan offset)
        {
            m_dateTime = dateTime;
            m_offset = offset;
            CheckOffset();
        }

        public DateTimeOffset(int year, int month, int day, int hour, int minute, int second, TimeSpan offset)
        {
            m_dateTime = new DateTime(year, month, day, hour, minute, second);
            m_offset = offset;
            CheckOffset();
        }

        public DateTimeOffset(int year, int month, int day, int hour, int minute, int second, int millisecond, TimeSpan offset)
        {
            // Builds the whole-second date first, then adds the milliseconds as ticks; for
            // example, millisecond 250 adds 250 * TicksPerMillisecond. The kind is forced to
            // Unspecified.
            m_dateTime = DateTime.CreateDateTime(new DateTime(year, month, day, hour, minute, second).Ticks + millisecond * TimeSpan.TicksPerMillisecond, DateTimeKind.Unspecified);
            m_offset = offset;
            CheckOffset();
        }

        /// <summary>
        /// The checks run in order: range, then whole minutes, then kind consistency. The first one
        /// that fails throws through the AppDomain helpers.
        /// </summary>
        private void CheckOffset()
        {
            if (!m_offset.IsRange(-504000000000L, 504000000000L)) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Rebuilding the offset from its hours and minutes drops any seconds. An offset of
            // 5:30 rebuilds to the same ticks, but 5:30:15 rebuilds to 5:30, the tick counts
            // differ, and the constructor throws.
            if (TimeSpan.TimeToTicks(m_offset.Hours, m_offset.Minutes, 0) != m_offset.Ticks) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // A Utc date time needs a zero offset, and a Local one needs exactly the current
            // zone's offset for that moment. Unspecified accepts any offset that passed the
            // earlier checks.
            if (m_dateTime.Kind == DateTimeKind.Utc) {
                if(m_offset != TimeSpan.Zero){
                    AppDomain.ThrowArgumentException();
                }
            }
            else if (m_dateTime.Kind == DateTimeKind.Local) {
                if (m_offset != TimeZone.CurrentTimeZone.GetUtcOffset(m_dateTime)) {
                    AppDomain.ThrowArgumentException();
                }
            }
        }

        public System.DateTime UtcDateTime
        {
            get
            {
                // For example, a stored 12:00 with an offset of +02:00 gives 10:00 with the Utc
                // kind.
                return DateTime.CreateDateTime(m_dateTime.Ticks - m_offset.Ticks, DateTimeKind.Utc);
            }
        }
        public System.DateTime LocalDateTime
        {
            get
            {
                return TimeZone.CurrentTimeZone.ToLocalTime(UtcDateTime);
            }
        }
        public System.DateTime DateTime
        {
            get
            {
                return m_dateTime;
            }
        }
        public System.DateTime Date
        {
            get
            {
                // Truncates to midnight by removing the remainder modulo TicksPerDay, keeping the
                // kind and ignoring the offset. For example, 1.5 days of ticks becomes exactly 1
                // day.
                return DateTime.CreateDateTime(m_dateTime.Ticks - m_dateTime.Ticks % TimeSpan.TicksPerDay, m_dateTime.Kind);
            }
        }
        public TimeSpan Offset
        {
            get
            {
                return m_offset;
            }
        }
        public static int Compare(DateTimeOffset first, DateTimeOffset second)
        {
            return 0;
        }
        int IComparable.CompareTo(object obj)
        {
            return 0;
        }
        public int CompareTo(DateTimeOffset other)
        {
            return 0;
        }
        public override bool Equals(object obj)
        {
            return false;
        }
        public override int GetHashCode()
        {
            return 0;
        }
        public bool Equals(DateTimeOffset other)
        {
            return false;
        }
        public bool EqualsExact(DateTimeOffset other)
        {
            return false;
        }
        public static bool Equals(DateTimeOffset first, DateTimeOffset second)
        {
            return false;
        }
        public override string ToString()
        {
            // The hh\:mm format shows no sign, so a minus is prefixed for negative offsets; an
            // offset of -05:30 is written "-05:30".
            return m_dateTime.ToString() + " " + (m_offset.Ticks < 0 ? "-" : "") + m_offset.ToString("hh\\:mm");
        }
        public string ToString(string format)
        {
            return m_dateTime.ToString(format) + " " + m_offset.ToString("hh\\:mm");
        }
        public string ToString(IFormatProvider formatProvider)
        {
            return m_dateTime.ToString(formatProvider) + " " + m_offset.ToString("hh\\:mm");
        }
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return m_dateTime.ToString(format, formatProvider) + " " + m_offset.ToString("hh\\:mm", formatProvider);
        }
    }
}

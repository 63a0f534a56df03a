namespace System {
    /// <summary>
    /// A time interval in ticks of 100 nanoseconds.
    /// </summary>
    public struct TimeSpan {
        public const long TicksPerMillisecond = 10000;
        public const long TicksPerSecond = TicksPerMillisecond * 1000;
        public const long TicksPerMinute = TicksPerSecond * 60;
        public const long TicksPerHour = TicksPerMinute * 60;
        public const long TicksPerDay = TicksPerHour * 24;

        public static readonly TimeSpan Zero = new TimeSpan(0);

        private long m_ticks;

        public TimeSpan(long ticks) {
            m_ticks = ticks;
        }

        public long Ticks {
            get { return m_ticks; }
        }

        public int Days {
            get { return (int)(m_ticks / TicksPerDay); }
        }

        public int Hours {
            get { return (int)((m_ticks / TicksPerHour) % 24); }
        }

        public int Minutes {
            get { return (int)((m_ticks / TicksPerMinute) % 60); }
        }

        public int Seconds {
            get { return (int)((m_ticks / TicksPerSecond) % 60); }
        }

        public int Milliseconds {
            get { return (int)((m_ticks / TicksPerMillisecond) % 1000); }
        }

        /// <summary>
        /// The whole milliseconds, truncated toward zero.
        /// </summary>
        internal long TotalMillisecondsAsLong {
            get { return m_ticks / TicksPerMillisecond; }
        }

        /// <summary>
        /// True when the ticks lie within minTicks and maxTicks, both included.
        /// </summary>
        internal bool IsRange(long minTicks, long maxTicks) {
            return m_ticks >= minTicks && m_ticks <= maxTicks;
        }

        public TimeSpan Negate() {
            // The smallest value has no positive counterpart.
            if (m_ticks == Int64.MinValue) AppDomain.ThrowOverflowException();
            return new TimeSpan(-m_ticks);
        }

        /// <summary>
        /// Rounds to the nearest millisecond; a result outside the range of TimeSpan throws
        /// OverflowException.
        /// </summary>
        public static TimeSpan FromMinutes(double value) {
            if (Double.IsNaN(value)) AppDomain.ThrowArgumentException();
            double millis = value * (TicksPerMinute / TicksPerMillisecond) + (value >= 0 ? 0.5 : -0.5);
            if (millis > Int64.MaxValue / TicksPerMillisecond || millis < Int64.MinValue / TicksPerMillisecond) {
                AppDomain.ThrowOverflowException();
            }
            return new TimeSpan((long)millis * TicksPerMillisecond);
        }

        internal static long TimeToTicks(int hour, int minute, int second) {
            return ((long)hour * 3600 + (long)minute * 60 + second) * TicksPerSecond;
        }

        internal static TimeSpan CreateTimeSpan(long ticks) {
            return new TimeSpan(ticks);
        }

        public static TimeSpan operator +(TimeSpan t1, TimeSpan t2) {
            long result = t1.m_ticks + t2.m_ticks;
            // Overflow happened when both operands have the same sign and the sign of the sum
            // differs from it.
            if ((t1.m_ticks >> 63 == t2.m_ticks >> 63) && (t1.m_ticks >> 63 != result >> 63)) {
                AppDomain.ThrowOverflowException();
            }
            return new TimeSpan(result);
        }

        public static bool operator ==(TimeSpan t1, TimeSpan t2) {
            return t1.m_ticks == t2.m_ticks;
        }

        public static bool operator !=(TimeSpan t1, TimeSpan t2) {
            return t1.m_ticks != t2.m_ticks;
        }

        public string ToString(string format) {
            return TimeSpanFormatter.Format(format, this, null);
        }

        public string ToString(string format, IFormatProvider formatProvider) {
            return TimeSpanFormatter.Format(format, this, formatProvider);
        }
    }
}

namespace System {
    /// <summary>
    /// A change to or from daylight saving time as the VM reports it: the given week of a month
    /// (week 5 is the last one) on a day of the week, at a local time of day.
    /// </summary>
    internal struct DaylightSavingChangeRule {
        /// <summary>
        /// 1 to 12.
        /// </summary>
        internal int m_month;
        /// <summary>
        /// 1 to 5; 5 is the last such day of the month.
        /// </summary>
        internal int m_week;
        /// <summary>
        /// 0 (Sunday) to 6 (Saturday).
        /// </summary>
        internal int m_dayOfWeek;
        internal int m_hour;
        internal int m_minute;

        internal bool IsValid {
            get {
                return m_month >= 1 && m_month <= 12 && m_week >= 1 && m_week <= 5
                    && m_dayOfWeek >= 0 && m_dayOfWeek <= 6
                    && m_hour >= 0 && m_hour <= 23 && m_minute >= 0 && m_minute <= 59;
            }
        }

        /// <summary>
        /// The local ticks of the change in the given year. For example, week 5 of March on
        /// Sunday at 2:00 is the last Sunday of March at 2:00. An invalid rule (a zone without
        /// daylight saving time) gives 0.
        /// </summary>
        internal long ToTicks(int year) {
            if (!IsValid) return 0;
            long first = DateTime.DateToTicks_unchecked(year, m_month, 1);
            // 0001-01-01 was a Monday, so day number n falls on weekday (n + 1) % 7.
            int firstDayOfWeek = (int)((first / TimeSpan.TicksPerDay + 1) % 7);
            int day = 1 + (m_dayOfWeek - firstDayOfWeek + 7) % 7 + (m_week - 1) * 7;
            int daysInMonth = DateTime.DaysInMonth(year, m_month);
            while (day > daysInMonth) day -= 7;
            return first + (day - 1) * TimeSpan.TicksPerDay + TimeSpan.TimeToTicks(m_hour, m_minute, 0);
        }
    }
}

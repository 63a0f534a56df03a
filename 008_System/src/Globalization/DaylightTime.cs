namespace System.Globalization {
    /// <summary>
    /// The start and end of daylight saving time in one year and the shift it applies.
    /// </summary>
    public class DaylightTime {
        internal DateTime m_start;
        internal DateTime m_end;
        internal TimeSpan m_delta;

        public DaylightTime(DateTime start, DateTime end, TimeSpan delta) {
            m_start = start;
            m_end = end;
            m_delta = delta;
        }
    }
}

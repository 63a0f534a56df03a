/*
 * Describes the local time zone from a native query made once, and converts and classifies times
 * using its standard offset and daylight rules. Local ticks equal UTC ticks minus
 * m_baseUtcOffsetTicks, so that field holds the offset with its sign flipped, and daylight time
 * subtracts m_daylightDeltaTicks from it further. The private IsDaylightSavingTime is the shared
 * test: it checks a local tick against the year's transition ticks, cached one year at a time.
 * Through error it reports whether the tick lies within one delta after the start or before the
 * end.
 */
using System;
using System.Globalization;

namespace System {
  public class TimeZone {
    static TimeZone s_current;
    string m_standardName;
    string m_daylightName;
    long m_daylightDeltaTicks;
    long m_baseUtcOffsetTicks;
    /// <summary>
    /// Bounds of the year whose transitions are cached in m_dstBeginTicks and m_dstEndTicks; m_year
    /// names that year.
    /// </summary>
    long m_dstYearBeginTicks;
    long m_dstYearEndTicks;
    long m_dstBeginTicks;
    long m_dstEndTicks;
    DaylightSavingChangeRule m_dstBegin;
    DaylightSavingChangeRule m_dstEnd;
    int m_year;

    const int DaylightInvalid = 1;
    const int DaylightAmbigous = 2;

    /// <summary>
    /// Both names come from one 160-char buffer split at 80, each half offered 64 chars, and the
    /// native call updates each size to the length actually written. Daylight rules are kept only
    /// when the delta is nonzero, both rules are valid, and warningCount, sent in as the current
    /// year, comes back 0.
    /// </summary>
    private unsafe TimeZone() {
      int utcOffsetInMinutes = 0;
      int deltaInMinutes = 0;
      DateTimeInternal.GetCurrentTimeZoneInfo(out utcOffsetInMinutes, out deltaInMinutes);
      TimeSpan utcOffset = TimeSpan.FromMinutes(utcOffsetInMinutes);
      m_baseUtcOffsetTicks = utcOffset.Ticks;

      NumberFormatter.CharBuffer160 charbuf = new NumberFormatter.CharBuffer160();
      char* stdlocalebuf = (char*)&charbuf;
      char* dstlocalebuf = stdlocalebuf + 80;
      int bufferSize = 64;
      int stdNameSize = bufferSize;
      int dstNameSize = bufferSize;
      DateTimeInternal.GetTimeZoneInfo2(stdlocalebuf, ref stdNameSize, dstlocalebuf, ref dstNameSize);
      m_standardName = GCInternal.Newstr(stdlocalebuf, (uint)stdNameSize);
      m_daylightName = GCInternal.Newstr(dstlocalebuf, (uint)dstNameSize);
      if (deltaInMinutes != 0) {
        int currentYear = DateTime.GetYear(DateTimeInternal.GetUtcNowTicks() - m_baseUtcOffsetTicks);
        int warningCount = currentYear;
        DateTimeInternal.GetDaylightSavingRules(ref warningCount, ref m_dstBegin, ref m_dstEnd);
        if (m_dstBegin.IsValid && m_dstEnd.IsValid && warningCount == 0) {
            TimeSpan delta = TimeSpan.FromMinutes(deltaInMinutes);
            m_daylightDeltaTicks = -delta.Ticks;
            InitializeDstRange(currentYear);
        }
      }
      // A zero stored delta means no daylight support. The year range then covers every tick so
      // the cache is never refreshed, and the transition window is the single tick 0.
      if (m_daylightDeltaTicks == 0) {
        m_dstBeginTicks = 0;
        m_dstEndTicks = 1;
        m_dstYearBeginTicks = 0;
        m_dstYearEndTicks = Int64.MaxValue;
      }
    }

    private void InitializeDstRange(int year) {
      m_dstBeginTicks = m_dstBegin.ToTicks(year);
      m_dstEndTicks = m_dstEnd.ToTicks(year);
      m_year = year;      
      m_dstYearBeginTicks = DateTime.DateToTicks_unchecked(year, 1, 1);
      m_dstYearEndTicks = DateTime.DateToTicks_unchecked(year + 1, 1, 1);
    }    

    public string DaylightName {
      get {
        return m_daylightName;
      }
    }

    public string StandardName {
      get {
        return m_standardName;
      }
    }

    public static TimeZone CurrentTimeZone {
      get {
        // Created lazily; SetCurrentTimeZone repeats the null check under the heap mutex, so
        // racing threads create only one instance.
        if (s_current == null) SetCurrentTimeZone();
        return s_current;
      }
    }

    private static unsafe void SetCurrentTimeZone() {
        MonitorInternal.FastMutexEnter(AppDomain.GCHeapHandle);
        if (s_current == null) s_current = new TimeZone();
        MonitorInternal.FastMutexLeave(AppDomain.GCHeapHandle);
    }

    /// <summary>
    /// UTC input is shifted by the standard offset only. A time flagged invalid or ambiguous counts
    /// as not daylight time.
    /// </summary>
    public bool IsDaylightSavingTime(DateTime time) {
      bool result = false;
      int error;
      if (time.Kind == DateTimeKind.Utc) {
        if (IsDaylightSavingTime(time.Ticks - m_baseUtcOffsetTicks, out error) && error == 0) result = true;
      } else {
        if (IsDaylightSavingTime(time.Ticks, out error) && error == 0) result = true;
      }
      return result;
    }

    public static bool IsDaylightSavingTime(DateTime time, DaylightTime daylightTimes) {
      if (daylightTimes == null) AppDomain.ThrowArgumentNullException();
      long startTicks = daylightTimes.m_start.Ticks;
      long endTicks = daylightTimes.m_end.Ticks;
      long localTicks = time.Ticks;
      long deltaTicks = daylightTimes.m_delta.Ticks;
      int error = 0;
      bool result = false;

      // When start precedes end, daylight time is [start, end). Its first delta ticks are invalid
      // and its last delta ticks ambiguous, and both return false: with a one-hour delta and start
      // 02:00, 02:30 is false. Otherwise the period wraps over the year end and no error is set.
      if (startTicks < endTicks) {
        if (localTicks >= startTicks && localTicks < endTicks) {
            result = true;
            if (localTicks - startTicks < deltaTicks)
                error = DaylightInvalid;
            else if (endTicks - localTicks <= deltaTicks)
                error = DaylightAmbigous;
        }
      } else {
        if (localTicks >= startTicks || localTicks < endTicks) result = true;
      }
      if (result && error == 0) return true;
      return false;
    }

    public DaylightTime GetDaylightChanges(int year) {
      // Transitions are computed from the rules for any year, without touching the cache.
      DateTime start = new DateTime(m_dstBegin.ToTicks(year), DateTimeKind.Local);
      DateTime end = new DateTime(m_dstEnd.ToTicks(year), DateTimeKind.Local);
      TimeSpan delta = TimeSpan.CreateTimeSpan(m_daylightDeltaTicks);
      return new DaylightTime(start, end, delta);
    }

    /// <summary>
    /// time.Ticks is read as local time whatever its Kind.
    /// </summary>
    public TimeSpan GetUtcOffset(DateTime time) {
      long offset = m_baseUtcOffsetTicks;
      int error;
      if (IsDaylightSavingTime(time.Ticks, out error) && error == 0) offset -= m_daylightDeltaTicks;
      return TimeSpan.CreateTimeSpan(-offset);
    }

    public DateTime ToUniversalTime(DateTime time) {
      if (time.Kind == DateTimeKind.Utc) return time;
      return ToUtcTimeFromLocal(time.Ticks);
    }

    public DateTime ToLocalTime(DateTime time) {
      if (time.Kind == DateTimeKind.Local) return time;      
      return ToLocalTimeFromUtc(time.Ticks);
    }

    internal DateTime ToLocalTimeFromUtc(long utcTicks) {
      long offset = m_baseUtcOffsetTicks;
      int error;
      // The standard offset gives a first local estimate. Daylight is then applied unless that
      // tick is ambiguous, so an invalid tick still gets it.
      if (IsDaylightSavingTime(utcTicks - offset, out error) && error != DaylightAmbigous) offset -= m_daylightDeltaTicks;
      return DateTime.CreateDateTime(utcTicks - offset, DateTimeKind.Local);
    }

    internal DateTime ToUtcTimeFromLocal(long localTicks) {
      long offset = m_baseUtcOffsetTicks;
      int error;
      // An ambiguous local time is converted with the standard offset only.
      if (IsDaylightSavingTime(localTicks, out error) && error != DaylightAmbigous) offset -= m_daylightDeltaTicks;
      return DateTime.CreateDateTime(localTicks + offset, DateTimeKind.Utc);
    }

    internal bool SupportsDaylightSavingTime() {
      if (m_daylightDeltaTicks == 0) return false;
      return true;
    }

    internal TimeSpan BaseUtcOffset {
      get {
        return TimeSpan.CreateTimeSpan(-m_baseUtcOffsetTicks);
      }
    }

    internal TimeSpan DaylightDelta {
      get {
        return TimeSpan.CreateTimeSpan(m_daylightDeltaTicks);
      }
    }

    private bool IsDaylightSavingTime(long localticks, out int error) {
      long localDstBeginTicks = m_dstBeginTicks;
      long localDstEndTicks = m_dstEndTicks;
      error = 0;
      // Outside the cached year, the cache first moves on if the current local year has reached
      // m_year + 1. A tick still outside is tested against its own year's transitions, which are
      // not cached. The upper year bound is inclusive.
      if (localticks < m_dstYearBeginTicks || localticks > m_dstYearEndTicks) {
        if (DateTime.GetYear(DateTimeInternal.GetUtcNowTicks() - m_baseUtcOffsetTicks) == m_year + 1) {
          InitializeDstRange(m_year + 1);
          localDstBeginTicks = m_dstBeginTicks;
          localDstEndTicks = m_dstEndTicks;
        }
        if (localticks < m_dstYearBeginTicks || localticks > m_dstYearEndTicks) {
          int year = DateTime.GetYear(localticks);
          localDstBeginTicks = m_dstBegin.ToTicks(year);
          localDstEndTicks = m_dstEnd.ToTicks(year);
        }
      }
      bool result = false;
      if (localDstBeginTicks < localDstEndTicks) {
        if (localticks >= localDstBeginTicks && localticks < localDstEndTicks) {
          result = true;
          if (localticks - localDstBeginTicks < m_daylightDeltaTicks)
            error = DaylightInvalid;
          else if (localDstEndTicks - localticks <= m_daylightDeltaTicks)
            error = DaylightAmbigous;
        }
      } else {
        if (localticks >= localDstBeginTicks || localticks < localDstEndTicks) result = true;
      }
      return result;
    }

    internal bool IsAmbiguousTime(DateTime time) {
      bool result = false;
      int error;
      if (time.Kind == DateTimeKind.Utc) {
        IsDaylightSavingTime(time.Ticks - m_baseUtcOffsetTicks, out error);
      } else {
        IsDaylightSavingTime(time.Ticks, out error);
      }
      if (error == DaylightAmbigous) {
        result = true;
      }
      return result;
    }

    internal bool IsInvalidTime(DateTime time) {
      bool result = false;
      int error;
      if (time.Kind == DateTimeKind.Utc) {
        IsDaylightSavingTime(time.Ticks - m_baseUtcOffsetTicks, out error);
      } else {
        IsDaylightSavingTime(time.Ticks, out error);
      }
      if (error == DaylightInvalid) {
        result = true;
      }
      return result;
    }

  }
}

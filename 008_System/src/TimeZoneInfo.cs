/*
 * Models just two zones, the current local zone and UTC, chosen by one boolean. The local instance
 * forwards names, offsets and daylight-saving queries to TimeZone.CurrentTimeZone. The UTC
 * instance answers with fixed values instead: the name "UTC", a zero offset and no daylight saving
 * time. Local and Utc build a new instance on every access, so Equals and GetHashCode look only at
 * the boolean.
 */
using System;

namespace System {
    public sealed class TimeZoneInfo: Object, IEquatable<TimeZoneInfo> {
        /// <summary>
        /// True for the local zone and false for UTC. It is set once in the private constructor and
        /// never changed afterwards.
        /// </summary>
        private bool m_isLocal;

        private TimeZoneInfo(bool local) {
            m_isLocal = local;
        }

        public string DisplayName
        {
            get {
                if(m_isLocal){
                    return TimeZone.CurrentTimeZone.StandardName;
                } else {
                    return "UTC";
                }
            }
        }
        public string StandardName
        {
            get {
                if (m_isLocal) {
                    return TimeZone.CurrentTimeZone.StandardName;
                } else {
                    return "UTC";
                }
            }
        }
        public string DaylightName
        {
            get {
                if (m_isLocal) {
                    return TimeZone.CurrentTimeZone.DaylightName;
                }
                else {
                    return "UTC";
                }
            }
        }
        public TimeSpan BaseUtcOffset
        {
            get {
                if (m_isLocal) {
                    return TimeZone.CurrentTimeZone.BaseUtcOffset;
                }
                else {
                    return TimeSpan.Zero;
                }
            }
        }
        public bool SupportsDaylightSavingTime
        {
            get {
                if(m_isLocal){
                    return TimeZone.CurrentTimeZone.SupportsDaylightSavingTime();
                }
                return false;
            }
        }
        public static TimeZoneInfo Local
        {
            get {
                // Each access returns a new object. Two results are equal by Equals, but ==
                // compares references and sees them as different.
                return new TimeZoneInfo(true);
            }
        }
        public static TimeZoneInfo Utc
        {
            get {
                return new TimeZoneInfo(false);
            }
        }
        public TimeSpan[] GetAmbiguousTimeOffsets(DateTimeOffset dateTimeOffset)
        {
            return new TimeSpan[]{};
        }
        /// <summary>
        /// Both the ambiguity check and the offsets come from TimeZone.CurrentTimeZone, whichever
        /// instance is called. A time that is not ambiguous throws. Otherwise the result holds the
        /// base offset and then base plus daylight delta; a base of +01:00 with a one-hour delta
        /// gives [+01:00, +02:00].
        /// </summary>
        public TimeSpan[] GetAmbiguousTimeOffsets(DateTime dateTime)
        {
            if (!TimeZone.CurrentTimeZone.IsAmbiguousTime(dateTime)) {
                AppDomain.ThrowArgumentException();
            }
            TimeSpan[] offsets = new TimeSpan[2];
            TimeSpan bias = TimeZone.CurrentTimeZone.BaseUtcOffset;
            offsets[0] = bias;
            offsets[1] = bias + TimeZone.CurrentTimeZone.DaylightDelta;
            return offsets;
        }
        public TimeSpan GetUtcOffset(DateTimeOffset dateTimeOffset)
        {
            // Returns the offset already stored in the value, so the zone of this instance plays
            // no part.
            return dateTimeOffset.Offset;
        }
        public TimeSpan GetUtcOffset(DateTime dateTime)
        {
            if (m_isLocal) {
                return TimeZone.CurrentTimeZone.GetUtcOffset(dateTime);
            }
            else {
                return TimeSpan.Zero;
            }
        }
        public bool IsAmbiguousTime(DateTimeOffset dateTimeOffset)
        {
            return false;
        }
        public bool IsAmbiguousTime(DateTime dateTime)
        {
            return TimeZone.CurrentTimeZone.IsAmbiguousTime(dateTime);
        }
        public bool IsDaylightSavingTime(DateTimeOffset dateTimeOffset)
        {
            if(m_isLocal){
                // Passes the stored DateTime part, not UtcDateTime, so the check sees the
                // wall-clock value without the offset applied.
                return TimeZone.CurrentTimeZone.IsDaylightSavingTime(dateTimeOffset.DateTime);
            }
            return false;
        }
        public bool IsDaylightSavingTime(DateTime dateTime)
        {
            if(m_isLocal) {
                return TimeZone.CurrentTimeZone.IsDaylightSavingTime(dateTime);
            }
            return false;
        }
        public bool IsInvalidTime(DateTime dateTime)
        {
            if(m_isLocal){
                return TimeZone.CurrentTimeZone.IsInvalidTime(dateTime);
            }
            return false;
        }
        public static DateTimeOffset ConvertTime(DateTimeOffset dateTimeOffset, TimeZoneInfo destinationTimeZone)
        {
            return DateTimeOffset.MinValue;
        }
        public static DateTime ConvertTime(DateTime dateTime, TimeZoneInfo destinationTimeZone)
        {
            return DateTime.MinValue;
        }
        public bool Equals(TimeZoneInfo other)
        {
            // A null argument gives false. Two local instances, or two UTC instances, are equal
            // even though each came from a separate property access.
            if((object)other != null && this.m_isLocal == other.m_isLocal) {
                return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Hashes only the flag, matching Equals, so all local instances share one hash code
            // and all UTC instances share another.
            return m_isLocal.GetHashCode();
        }
        public override string ToString()
        {
            // Returns the current local zone's standard name whichever flag is set.
            return TimeZone.CurrentTimeZone.StandardName;
        }
    }
}

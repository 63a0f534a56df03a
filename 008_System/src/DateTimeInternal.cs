using Eclr.Internal;

namespace System {
    /// <summary>
    /// Clock and time zone natives of the VM.
    /// </summary>
    [Native]
    internal static class DateTimeInternal {
        /// <summary>
        /// The local zone's offset from UTC (local minus UTC) and its daylight saving shift, in
        /// minutes.
        /// </summary>
        internal static void GetCurrentTimeZoneInfo(out int utcOffsetInMinutes, out int deltaInMinutes) {
            utcOffsetInMinutes = 0;
            deltaInMinutes = 0;
        }

        /// <summary>
        /// Writes the standard and daylight names of the local zone; each size gives the room in
        /// characters and comes back as the length written.
        /// </summary>
        internal static unsafe void GetTimeZoneInfo2(char* standardName, ref int standardNameSize, char* daylightName, ref int daylightNameSize) {
        }

        /// <summary>
        /// The current UTC time in ticks since 0001-01-01.
        /// </summary>
        internal static long GetUtcNowTicks() {
            return 0;
        }

        /// <summary>
        /// Fills the rules for the start and end of daylight saving time in the year passed in
        /// warningCount, which comes back as the number of problems found in the zone data.
        /// </summary>
        internal static void GetDaylightSavingRules(ref int warningCount, ref DaylightSavingChangeRule begin, ref DaylightSavingChangeRule end) {
        }
    }
}

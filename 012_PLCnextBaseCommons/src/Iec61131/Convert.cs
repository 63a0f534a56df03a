/*
 * Turns IEC 61131 literal text into raw .NET values: booleans, 32-bit integers for DINT and TIME,
 * and 64-bit integers for LINT, LTIME, TIME_OF_DAY, LDATE and LDATE_AND_TIME. The int and long
 * TryParse overloads switch on a TypeCode and hand the time and date codes to the helpers below.
 * Each helper first accepts a bare unsigned number as the finished value and otherwise falls back
 * to DateTimeUtils text parsing. Failure is reported through the return value.
 */
using System;
using PLCnextBase.Commons.Util;

namespace PLCnextBase.Commons.Iec61131
{
    public static class Convert
    {
        /// <summary>
        /// Accepts 1/T/TRUE and 0/F/FALSE in any letter case because the input is upper-cased
        /// first. Anything else, such as "yes" or an empty string, returns false with result false,
        /// and a null value throws at ToUpper.
        /// </summary>
        public static bool TryParse(string value, out bool result)
        {
            bool success = false;
            value = value.ToUpper();
            if (value == "1" || value == "T" || value == "TRUE")
            {
                result = true;
                success = true;
            }
            else if (value == "0" || value == "F" || value == "FALSE")
            {
                result = false;
                success = true;
            }
            else
            {
                result = false;
            }

            return success;
        }
        
        public static bool TryParse(string value, out int result, TypeCode typeCode = TypeCode.DINT)
        {
            bool success = false;

            // Empty and the default DINT parse plain integers; every code other than these and TIME
            // fails with result 0.
            switch (typeCode)
            {
                case TypeCode.Empty: case TypeCode.DINT: success = int.TryParse(value, out result); break;
                case TypeCode.TIME: success = TryParseTimespan(value, out result); break;
                default: result = 0; break;
            }

            return success;
        }

        public static bool TryParse(string value, out long result, TypeCode typeCode = TypeCode.LINT)
        {
            bool success = false;

            // Empty and LINT parse a plain signed integer, and the time and date codes go to their
            // helpers. Every other code, including DATE, DATE_AND_TIME and LTIME_OF_DAY, fails
            // with result 0.
            switch (typeCode)
            {
                case TypeCode.Empty: case TypeCode.LINT: success = long.TryParse(value, out result); break;
                case TypeCode.LTIME: success = TryParseTimespan(value, out result); break;
                case TypeCode.TIME_OF_DAY: success = TryParseTimeOfDay(value, out result); break;
                case TypeCode.LDATE: success = TryParseDate(value, out result); break;
                case TypeCode.LDATE_AND_TIME: success = TryParseDateTime(value, out result); break;
                default: result = 0; break;
            }

            return success;
        }

        public static bool TryParseTimespan(string value, out int result)
        {
            bool success = false;
            result = 0;

            TimeSpan timeSpan;
            uint ms;
            // A bare unsigned number is taken as milliseconds, so "1500" gives 1500. Other text
            // goes through DateTimeUtils, and the int cast drops the fraction of
            // TotalMilliseconds, so a parsed 1.5 ms gives 1.
            if (uint.TryParse(value, out ms))
            {
                result = (int)ms;
                success = true;
            }
            else if (DateTimeUtils.TryParseTime(value, out timeSpan))
            {
                result = (int)timeSpan.TotalMilliseconds;
                success = true;
            }

            return success;
        }

        public static bool TryParseTimespan(string value, out long result)
        {
            bool success = false;

            TimeSpan timeSpan;
            ulong ns;
            if (ulong.TryParse(value, out ns))
            {
                // A raw number is taken as nanoseconds, while parsed text is converted from its
                // ticks of 100 ns, so a fraction keeps seven digits.
                result = (long)ns;
                success = true;
            }
            else if (DateTimeUtils.TryParseTime(value, out timeSpan))
            {
                // For example, 1 ms is 10,000 ticks and yields 1,000,000 ns.
                result = timeSpan.Ticks * 100L;
                success = true;
            }
            else
            {
                result = 0;
            }

            return success;
        }

        public static bool TryParseTimeOfDay(string value, out long result)
        {
            bool success = false;

            TimeSpan timeOfDay;
            ulong ns;
            if (ulong.TryParse(value, out ns))
            {
                result = (long)ns;
                success = true;
            }
            else if (DateTimeUtils.TryParseTimeOfDay(value, out timeOfDay))
            {
                // Parsed text yields the TimeSpan's ticks with no scaling, so a one-second time of
                // day gives 10,000,000. A bare number is returned unchanged.
                result = timeOfDay.Ticks;
                success = true;
            }
            else
            {
                result = 0;
            }

            return success;
        }

        public static bool TryParseDate(string value, out long result)
        {
            DateTime dateTime;
            bool success = false;
            ulong ns;
            if (ulong.TryParse(value, out ns))
            {
                result = (long)ns;
                success = true;
            }
            else
            {
                // Success comes from this call, and result takes the ticks of whatever DateTime it
                // returned, counted in steps of 100 ns.
                success = DateTimeUtils.TryParseDateTime(value, out dateTime);
                result = dateTime.Ticks;
            }

            return success;
        }

        public static bool TryParseDateTime(string value, out long result)
        {
            DateTime dateTime;
            bool success = false;
            ulong ns;
            if (ulong.TryParse(value, out ns))
            {
                result = (long)ns;
                success = true;
            }
            else if (DateTimeUtils.TryParseDateTime(value, out dateTime))
            {
                success = DateTimeUtils.TryParseDateTime(value, out dateTime);
                result = dateTime.Ticks;
            }
            else
            {
                // Unlike TryParseDate, the result is set to 0 when the text does not parse.
                result = 0;
            }

            return success;
        }
    }
}

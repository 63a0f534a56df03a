using System;
using System.Globalization;

namespace PLCnextBase.Commons.Util
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// Built with DateTimeKind.Unspecified, so no time zone is attached to this value.
        /// </summary>
        private static DateTime mStartOfUnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

        public static DateTime StartOfUnixEpoch
        {
            get { return mStartOfUnixEpoch; }
            private set { mStartOfUnixEpoch = value; }
        }

        private static string[] DateFormats = new string[]
        {
            "yyyy-MM-dd",       // ISO date format
            "dd.MM.yyyy"        // Dotted date format
        };

        private static string[] TimeFormats = new string[]
        {
            "HH:mm:ss.ffffff",
            "HH:mm:ss.ffffff",
            "HH:mm:ss.fffff",
            "HH:mm:ss.fffff",
            "HH:mm:ss.ffff",
            "HH:mm:ss.ffff",
            "HH:mm:ss.fff",
            "HH:mm:ss.fff",
            "HH:mm:ss.ff",
            "HH:mm:ss.ff",
            "HH:mm:ss.f",
            "HH:mm:ss.f",
            "HH:mm:ss"
        };

        /// <summary>
        /// Longer fraction formats come first; TryParseExact tries each pattern until one matches
        /// the whole string.
        /// </summary>
        private static string[] DateTimeFormats = new string[]
        {
            "yyyy-MM-dd HH:mm:ss.ffffff",
            "dd.MM.yyyy HH:mm:ss.ffffff",
            "yyyy-MM-dd HH:mm:ss.fffff",
            "dd.MM.yyyy HH:mm:ss.fffff",
            "yyyy-MM-dd HH:mm:ss.ffff",
            "dd.MM.yyyy HH:mm:ss.ffff",
            "yyyy-MM-dd HH:mm:ss.fff",
            "dd.MM.yyyy HH:mm:ss.fff",
            "yyyy-MM-dd HH:mm:ss.ff",
            "dd.MM.yyyy HH:mm:ss.ff",
            "yyyy-MM-dd HH:mm:ss.f",
            "dd.MM.yyyy HH:mm:ss.f",
            "yyyy-MM-dd HH:mm:ss",
            "dd.MM.yyyy HH:mm:ss"
        };

        /// <summary>
        /// Try to convert a string 
        /// </summary>
        /// "1"
        /// "1:2:3"
        /// "1.2:3:4"
        /// "1:2:3.4"
        /// "1.2:3:4.5"
        /// 
        /// <param name="value">textuel input value to parse</param>
        /// <param name="result">parsed value</param>
        /// 
        /// <returns>Boolean indicating if the conversion was successfull</returns>
        public static bool TryParseTime(string value, out TimeSpan result)
        {
            // Up to five numeric fields, one per segment between separators; a sixth segment is
            // rejected.
            long[] numbers = new long[5];
            int[] digits = new int[5];
            char[] tokens = new char[5];
            int index = 0;
            bool readFraction = false;
            bool readHours = false;

            // An empty string fails here; a null value throws instead of returning false.
            if (0 == value.Length)
            {
                result = new TimeSpan();
                return false;
            }

            // Runs one step past the end and feeds '\0', which is treated like whitespace and ends
            // the last field.
            for (int i = 0; i <= value.Length; ++i)
            {
                char c = (i < value.Length) ? value[i] : '\0';
                if ('0' <= c && c <= '9')
                {
                    // Digits accumulate into the current field without a bound, so very long digit
                    // runs can overflow the long.
                    numbers[index] *= 10;
                    numbers[index] += c - '0';
                    digits[index]++;
                }
                else if ('.' == c ||
                    ':' == c)
                {
                    tokens[index] = c;
                    // Each '.' or ':' closes the current field, so "1:2:3" yields index 2 with
                    // tokens ':' ':'.
                    index++;
                    if (index >= numbers.Length)
                    {
                        // There are too many token
                        result = new TimeSpan();
                        return false;
                    }
                }
                else if ('\0' == c ||
                    ' ' == c ||
                    '\t' == c)
                {
                    // Ignore empty space
                }
                else
                {
                    result = new TimeSpan();
                    return false;
                }
            }

            switch (index)
            {
                case 0:
                    // A single number is taken as days...
                    readHours = true;
                    break;
                case 1:
                    // We got 2 parts after the decimal separator...
                    // - Minutes.Seconds
                    // - Hours.Minutes
                    readHours = false;
                    break;
                case 2:
                    if (':' == tokens[0] &&
                        ':' == tokens[1])
                    {
                        // We got 3 parts after the decimal separator...
                        // - Hours:Minutes:Seconds
                        readHours = false;
                    }
                    else if ('.' == tokens[0] &&
                        ':' == tokens[1])
                    {
                        // - Days.Hours:Minutes
                        readHours = true;
                    }
                    else
                    {
                        // Otherwise this is no valid input...
                        result = new TimeSpan();
                        return false;
                    }
                    break;
                case 3:
                    if (':' == tokens[0] &&
                        ':' == tokens[1] &&
                        ':' == tokens[2])
                    {
                        // We got 4 parts after the decimal separator...
                        // - Days:Hours:Minutes:Seconds
                        readHours = true;
                    }
                    else if (':' == tokens[0] &&
                        ':' == tokens[1] &&
                        '.' == tokens[2])
                    {
                        // - Hours:Minutes:Seconds.Fraction
                        readHours = false;
                    }
                    else if ('.' == tokens[0] &&
                        ':' == tokens[1] &&
                        ':' == tokens[2])
                    {
                        // - Days.Hours:Minutes:Seconds
                        readHours = true;
                    }
                    else
                    {
                        // Otherwise this is no valid input...
                        result = new TimeSpan();
                        return false;
                    }
                    break;
                case 4:
                    // - Days.Hours:Minutes:Seconds.Fraction
                    readHours = true;
                    break;
                default:
                    readHours = false;
                    break;
            }

            try
            {
                // When the first field is not days, the fields move right one slot so numbers[0]
                // holds days and numbers[4] the fraction.
                if (!readHours)
                {
                    // Shift Minutes, Hours, Days by one postion, so that the rigth value appears in the rigth place
                    numbers[4] = numbers[3];
                    numbers[3] = numbers[2];
                    numbers[2] = numbers[1];
                    numbers[1] = numbers[0];
                    numbers[0] = 0;

                    digits[4] = digits[3];
                    digits[3] = digits[2];
                    digits[2] = digits[1];
                    digits[1] = digits[0];
                    digits[0] = 0;
                }

                // Counts the digits of 10000000, giving 8, so the fraction is scaled to seven
                // digits, the tick resolution.
                int maxDigits = 0;
                for (long d = 10000000; d > 0; d /= 10) 
                {
                    maxDigits++;
                }

                // Pads the fraction to seven digits, e.g. ".5" becomes 5000000 ticks, which is
                // half a second.
                while (digits[4] < maxDigits - 1)
                {
                    numbers[4] *= 10;
                    digits[4]++;
                }

                // Day, hour, minute and second are cast to int and must fit TimeSpan's ranges,
                // otherwise the catch below runs.
                result = new TimeSpan((int)numbers[0], (int)numbers[1], (int)numbers[2], (int)numbers[3]) + TimeSpan.FromTicks(numbers[4]);
            }
            catch (ArgumentOutOfRangeException)
            {
                // On a range error the first field alone is taken as a tick count, and the method
                // still returns true.
                result = TimeSpan.FromTicks(numbers[0]);
            }

            return true;
        }

        /// <summary>
        /// Try to convert a string like
        /// 12:30
        /// 11:10:20.1234
        /// etc.
        /// into TimeSpan
        /// </summary>
        /// <param name="value">value to convert as string</param>
        /// <param name="result">parsed value</param>
        /// <returns>Boolean indicating if the conversion was successfull</returns>
        public static bool TryParseTimeOfDay(string value, out TimeSpan result)
        {
            // Only a time without a day part is accepted; "1.2:3:4" parses but fails here because
            // Days is 1.
            bool success = false;
            TimeSpan value1 = TimeSpan.Zero;
            
            // Here we expect a TimeSpan of which has MaxHours 24 and MinTimes 00:00:00.0000...
            if (TryParseTime(value, out value1))
            {
                success = true;
            }

            // .. and days must not be set
            if (success)
            {
                if (value1.Days == 0)
                {
                    success = true;
                    result = value1;
                }
                else
                {
                    success = false;
                    result = TimeSpan.Zero;
                }
            }
            else
            {
                result = TimeSpan.Zero;
            }

            return success;
        }

        /// <summary>
        /// Try to convert a string like
        /// 1997-07-16
        /// 1997-07-16 19:20:30.45
        /// 16.07.1996
        /// 16.07.1996 19:20:30.45
        /// into DateTime
        /// </summary>
        /// <param name="value">value to convert as string</param>
        /// <param name="result">parsed value</param>
        /// <returns>Boolean indicating if the conversion was successfull</returns>
        public static bool TryParseDateTime(string value, out DateTime result)
        {
            bool success = false;
            // Combined formats are tried first, then date only, then time only; a time-only match
            // takes today's date.
            if (DateTime.TryParseExact(value, DateTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                success = true;
            }
            else if (DateTime.TryParseExact(value, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                success = true;
            }
            else if (DateTime.TryParseExact(value, TimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// This functions tries to convert a string like
        /// 1997-07-16 or 16.07.1996 into a DateTime format.
        /// If no Date can be matched, the function will return false.
        /// </summary>
        /// <param name="value">Date string to be converted</param>
        /// <param name="result">Output of the function</param>
        /// <returns>Boolean indicating if the conversion was successfull</returns>
        public static bool TryParseDate(string value, out DateTime result)
        {
            // Unlike TryParseDateTime, date-only formats come first and time-only strings are
            // never accepted.
            bool success = false;
            // We first try ISO Date Only as this format should be applied primarily
            //
            if (DateTime.TryParseExact(value, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                success = true;
            } 
            // Otherwise we try the default conversion with a timestamp
            //
            else if (DateTime.TryParseExact(value, DateTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                success = true;
            }

            return success;
        }
    }
}

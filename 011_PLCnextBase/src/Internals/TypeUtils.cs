/*
 * Parses IEC time strings into a TimeSpan. A prefix up to a single '#' is dropped. The rest is
 * read either as a colon form with a dot before the milliseconds or as numbers followed by the
 * units D, H, M, S and MS. GetTotalMillisecondFromTimeString wraps the parse and returns the total
 * in whole milliseconds.
 */
using System;

namespace PLCnextBase.Internals
{
    abstract class TypeUtils
    {
        public static bool GetTimeSpan(string anyTimeFormat, ref TimeSpan timeSpan)
        {
            // More than one '#' fails; with none, the whole string is parsed.
            string[] strings = anyTimeFormat.Split('#');
            if (strings.Length == 2)
            {
                anyTimeFormat = strings[1];
            }
            else if (strings.Length > 2)
            {
                return false;
            }

            anyTimeFormat = anyTimeFormat.ToUpper();

            // values holds milliseconds, seconds, minutes, hours and days at indexes 0 to 4, the
            // order used when the TimeSpan is built. units collects up to five number and suffix
            // pairs for the unit form.
            var units = new udtTime[5];
            var values = new int[5];

            TimeSpan localtimeSpan;

            // Colon form with at most four parts, days first: "1:2:3.4" gives 1 hour, 2 minutes, 3
            // seconds and 4 ms. The part after the dot is read as a whole number of milliseconds,
            // so ".5" means 5 ms, and a unit string with a dot such as "1.5S" fails here.
            if (anyTimeFormat.Split('.').Length == 2)
            {
                var strSplit = anyTimeFormat.Split('.');
                if (!int.TryParse(strSplit[1], out values[0]))
                {
                    return false;
                }
                var strSplit2 = strSplit[0].Split(':');
                if (strSplit2.Length < 5)
                {
                    // Parts are read right to left: the last part goes into the seconds slot
                    // values[1], and the parts before it into minutes, hours and days.
                    for (int i = strSplit2.Length - 1; i >= 0; i--)
                    {
                        if (!int.TryParse(strSplit2[i], out values[strSplit2.Length - i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (anyTimeFormat.Contains("MS") || anyTimeFormat.Contains("S") || anyTimeFormat.Contains("M") || anyTimeFormat.Contains("H") || anyTimeFormat.Contains("D"))
            {
                // Unit form: digits build a number, and the first non-digit after them stores it.
                // The suffix letters are stored as its unit when the next digit starts or as soon
                // as they spell MS. For "1H30M", 1 gets H and 30 gets M, with the last suffix
                // stored after the loop; "500MS" gives 500 ms.
                anyTimeFormat = anyTimeFormat.Replace("_", "");

                var strValue = "";
                var strPost = "";

                var anyTimeFormatArr = anyTimeFormat.ToCharArray();
                int i = 0;
                bool val = false;
                bool post = false;
                foreach (char anyTimeForma in anyTimeFormatArr)
                {
                    if (char.IsDigit(anyTimeForma))
                    {
                        val = true;
                        strValue += anyTimeForma;
                    }
                    else
                    {
                        post = true;
                        strPost += anyTimeForma;
                    }

                    if (!char.IsDigit(anyTimeForma) && val)
                    {
                        int.TryParse(strValue, out units[i].value);
                        strValue = "";
                        val = false;
                    }

                    if ((char.IsDigit(anyTimeForma) && post) || strPost == "MS")
                    {
                        units[i].type = strPost;
                        i++;
                        strPost = "";
                        post = false;
                    }



                }
                if (strPost != "")
                {
                    units[i].type = strPost;
                }
                // Unknown suffixes are ignored, and a unit given twice keeps the later value.
                for (i = 0; i < 5; i++)
                {
                    if (units[i].type == "D")
                    {
                        values[4] = units[i].value;
                    }
                    else if (units[i].type == "H")
                    {
                        values[3] = units[i].value;
                    }
                    else if (units[i].type == "M")
                    {
                        values[2] = units[i].value;
                    }
                    else if (units[i].type == "S")
                    {
                        values[1] = units[i].value;
                    }
                    else if (units[i].type == "MS")
                    {
                        values[0] = units[i].value;
                    }
                }
            }


            // A string with neither a dot nor a unit letter leaves every value at zero and still
            // counts as parsed.
            localtimeSpan = new TimeSpan(values[4], values[3], values[2], values[1], values[0]);

            timeSpan = localtimeSpan;
            return true;
        }

        private struct udtTime
        {
            public int value;
            public string type;
        }

        public static bool GetTotalMillisecondFromTimeString(string anyTimeFormat, out int TotalMilliseconds)
        {
            TimeSpan localtimeSpan = new TimeSpan();
            if (GetTimeSpan(anyTimeFormat, ref localtimeSpan))
            {
                // Example: "T#1S500MS" gives 1 second and 500 ms, so 1500.
                TotalMilliseconds = (int)localtimeSpan.TotalMilliseconds;
                return true;
            }
            else
            {
                TotalMilliseconds = 0;
            }


            return false;
        }

    }
}

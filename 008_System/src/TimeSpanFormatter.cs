/*
 * Turns a TimeSpan into text for the standard formats c, t, T, g and G and for custom patterns.
 * Format sends each one-character format to a fixed writer and anything longer to FormatCustom.
 * Every writer builds characters in a 160-char stack buffer and copies the filled part into a new
 * string at the end. A negative span is written as a leading '-' followed by the fields of the
 * negated span, so every field appended after the sign is nonnegative.
 */
using System;
using System.Globalization;
using Eclr;
using Eclr.Internal;

namespace System {
  internal class TimeSpanFormatter {

    internal static string Format(string format, TimeSpan timeSpan, IFormatProvider formatProvider) {
      // Only a single-character format is standard: 't' and 'T' give the same output as 'c', and
      // any other single letter throws. A format of two or more characters, such as "%h" or "hh",
      // goes to the custom parser.
      if (format.m_len == 1) {  
        char c = format[0];
        if (c == 'c') return Formatc(timeSpan);
        if (c == 'g') return Formatg(timeSpan, NumberFormatInfo.GetInstance(formatProvider).GetNumberDecimalSeparator());
        if (c == 'G') return FormatG(timeSpan, NumberFormatInfo.GetInstance(formatProvider).GetNumberDecimalSeparator());
        if (c == 't' || c == 'T') return Formatc(timeSpan);
        AppDomain.ThrowFormatException();
      }  
      return FormatCustom(format, timeSpan);
    }

    /// <summary>
    /// Writes [-][d.]hh:mm:ss[.fraction], leaving out the day part when Days is 0 and the fraction
    /// when Milliseconds is 0. The fraction is the millisecond value followed by four literal '0's,
    /// so ticks finer than a millisecond never appear.
    /// </summary>
    [SkipLocalRoot]
    internal static unsafe string Formatc(TimeSpan timeSpan) {
        NumberFormatter.CharBuffer160 charbuf = new NumberFormatter.CharBuffer160();
        char* pcharbuf = (char*)&charbuf;
        char* maxcharbuf = pcharbuf + 150;
        char* cur = pcharbuf;
        if (timeSpan.Ticks < 0) {
            *cur++ = '-';
            timeSpan = timeSpan.Negate();
        }
        int days = timeSpan.Days;
        if (days != 0) {
            cur = DateTimeFormatter.AppendNumber(cur, days, 1);
            *cur++ = '.';
        }
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Hours, 2);
        *cur++ = ':';
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Minutes, 2);
        *cur++ = ':';
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Seconds, 2);
        int frac = timeSpan.Milliseconds;
        if (frac != 0) {
            *cur++ = '.';
            cur = DateTimeFormatter.AppendNumber(cur, frac, 3);
            *cur++ = '0';
            *cur++ = '0';
            *cur++ = '0';
            *cur++ = '0';
        }
        return GCInternal.Newstr(pcharbuf, cur);
    }

    /// <summary>
    /// Short general form: days are followed by ':' rather than '.', and hours get width argument 1
    /// instead of 2. The fraction uses the culture's separator with no trailing zeros, and days and
    /// fraction are left out when zero.
    /// </summary>
    [SkipLocalRoot]
    internal static unsafe string Formatg(TimeSpan timeSpan, char sep) {
        NumberFormatter.CharBuffer160 charbuf = new NumberFormatter.CharBuffer160();
        char* pcharbuf = (char*)&charbuf;
        char* maxcharbuf = pcharbuf + 150;
        char* cur = pcharbuf;
        if (timeSpan.Ticks < 0) {
            *cur++ = '-';
            timeSpan = timeSpan.Negate();
        }
        int days = timeSpan.Days;
        if (days != 0) {
            cur = DateTimeFormatter.AppendNumber(cur, days, 1);
            *cur++ = ':';
        }
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Hours, 1);
        *cur++ = ':';
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Minutes, 2);
        *cur++ = ':';
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Seconds, 2);
        int frac = timeSpan.Milliseconds;
        if (frac != 0) {
            *cur++ = sep;
            cur = DateTimeFormatter.AppendNumber(cur, frac, 3);
        }
        return GCInternal.Newstr(pcharbuf, cur);
    }

    /// <summary>
    /// Long general form: days and the fraction are written even when zero, so a zero span still
    /// shows every field, and the fraction again gets four trailing '0's.
    /// </summary>
    [SkipLocalRoot]
    internal static unsafe string FormatG(TimeSpan timeSpan, char sep) {
        NumberFormatter.CharBuffer160 charbuf = new NumberFormatter.CharBuffer160();
        char* pcharbuf = (char*)&charbuf;
        char* maxcharbuf = pcharbuf + 150;
        char* cur = pcharbuf;
        if (timeSpan.Ticks < 0) {
            *cur++ = '-';
            timeSpan = timeSpan.Negate();
        }
        int days = timeSpan.Days;
        cur = DateTimeFormatter.AppendNumber(cur, days, 1);
        *cur++ = ':';
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Hours, 2);
        *cur++ = ':';
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Minutes, 2);
        *cur++ = ':';
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Seconds, 2);
        *cur++ = sep;
        cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Milliseconds, 3);
        *cur++ = '0';
        *cur++ = '0';
        *cur++ = '0';
        *cur++ = '0';
        return GCInternal.Newstr(pcharbuf, cur);
    }
    
    /// <summary>
    /// Reads the pattern one token at a time, where a run of the same letter forms one token whose
    /// length selects the width. Literal text must be quoted or escaped, because any character not
    /// handled in the switch, ':' and '.' included, throws a FormatException.
    /// </summary>
    [SkipLocalRoot]
    private static unsafe string FormatCustom(String format, TimeSpan timeSpan) {
        NumberFormatter.CharBuffer160 charbuf = new NumberFormatter.CharBuffer160();
        char* pcharbuf = (char*)&charbuf;
        // The limit sits 10 chars short of the 160-char buffer. It is tested before a token is
        // written, so the spare room takes the output of the token that crosses it.
        char* maxcharbuf = pcharbuf + 150;
        char* formatptr = GCInternal.charbuffer(format);
        char* formatend = formatptr + format.m_len;
        char* cur = pcharbuf;
        char* cptr = formatptr;
        if (timeSpan.Ticks < 0) {
          *cur++ = '-';
          timeSpan = timeSpan.Negate();
        }

        while (cptr < formatend) {
          char currentChar = *cptr++;
          int tokenLen = 1;
          if (cur > maxcharbuf) AppDomain.ThrowFormatException();
          switch (currentChar) {
          // Any run of two or more h's gives tokenLen 2, so "hhh" is written like "hh"; m and s
          // behave the same way.
          case 'h':
              while (cptr < formatend && *cptr == currentChar) {
                cptr++;
                tokenLen = 2;
              }
              cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Hours, tokenLen);
              break;
          case 'm':
              while (cptr < formatend && *cptr == currentChar) {
                cptr++;
                tokenLen = 2;
              }
              cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Minutes, tokenLen);
              break;
          case 's':
              while (cptr < formatend && *cptr == currentChar) {
                cptr++;
                tokenLen = 2;
              }
              cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Seconds, tokenLen);
              break;
          case 'F':
              while (cptr < formatend && *cptr == currentChar) {
                cptr++;
                tokenLen++;
              }
              if (tokenLen > 7) AppDomain.ThrowFormatException();
              // F digits are cut from the ticks within the current second. With 1,234,567 such
              // ticks and "FF", tokenLen 2 gives a divisor of 10^5 and num 12. More than seven F's
              // throws.
              int num = (int)((timeSpan.Ticks % TimeSpan.TicksPerSecond) / (long)Math.Pow(10, 7 - tokenLen));
              // A zero fraction writes nothing, and a '.' just before it is removed as well, so
              // "ss\.F" with no fraction ends at the seconds.
              if (num != 0) {
                  cur = DateTimeFormatter.AppendNumber(cur, num, tokenLen);
              } else if (cur > pcharbuf && cur[-1] == '.') {
                  cur--;
              }
              break;
          // Unlike F, f always writes digits. Up to three come from Milliseconds: for example, "f"
          // on 456 ms divides by 100 and gives 4. Each f past the third appends a literal '0',
          // checking the limit per zero.
          case 'f':
              while (cptr < formatend && *cptr == currentChar) {
                cptr++;
                tokenLen++;
              }
              int computedLen = tokenLen;
              if (computedLen > 3) computedLen = 3;
              cur = DateTimeFormatter.Append4DigitNumber(cur, timeSpan.Milliseconds / (int)Math.Pow(10, 3 - computedLen), computedLen);
              while (tokenLen > 3) {
                  if (cur > maxcharbuf) AppDomain.ThrowFormatException();
                  *cur++ = '0';
                  --tokenLen;
              }
              break;
          case 'd':
              while (cptr < formatend && *cptr == currentChar) {
                cptr++;
                tokenLen++;
              }
              // The run length of d's has no fixed maximum, so it is checked against the remaining
              // room before being used as the width for Days.
              if (tokenLen > maxcharbuf - cur) AppDomain.ThrowFormatException();
              cur = DateTimeFormatter.AppendNumber(cur, timeSpan.Days, tokenLen);
              break;
          // Copies characters literally up to the matching quote of the same kind, so a double
          // quote can appear inside single quotes. A backslash takes the next char as it is, and
          // an unclosed quote or a trailing backslash throws.
          case '\"':
          case '\'':
              bool closeq = false;
              while (cptr < formatend) {
                char metachar = *cptr++;
                if (metachar == currentChar) {
                    closeq = true;
                    break;
                }
                if (cur > maxcharbuf) AppDomain.ThrowFormatException();
                if (metachar == '\\') {
                    if (cptr == formatend) AppDomain.ThrowFormatException();
                    *cur++ = *cptr++;
                } else {
                    *cur++ = metachar;
                }
              }
              if (!closeq) AppDomain.ThrowFormatException();
              break;
          // Only checks that a character follows and that it is not another '%'. Nothing is
          // consumed, so the next loop pass handles that character as an ordinary token.
          case '%':
              if (cptr == formatend) AppDomain.ThrowFormatException();
              if (*cptr == '%') AppDomain.ThrowFormatException();
              break;
          case '\\':
              if (cptr == formatend) AppDomain.ThrowFormatException();
              *cur++ = *cptr++;
              break;
          default:
              AppDomain.ThrowFormatException();
              break;
          }
        }
        return GCInternal.Newstr(pcharbuf, cur);
    }
  }
}

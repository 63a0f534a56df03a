/*
 * Implements the managed string type over a fixed layout: a ushort capacity and a ushort length,
 * followed directly by UTF-16 characters. The code reaches those characters through begin() or by
 * stepping one ushort past a pinned m_len. The public constructors only throw, so strings are
 * built by the Create overloads and other methods. They allocate through GCInternal helpers,
 * mostly Newstr sized in characters, and fill the result with memcpy, CharInit or an Encoding,
 * usually after checking the total against MaxLength. Search, split, trim, replace and equality
 * build on IndexOfCaseSensitive and MemoryCompare, and Format parses placeholders into
 * FormatReplacement records, sums the final length, allocates once and appends literal runs and
 * formatted arguments in record order.
 */
using System;
using Eclr.Internal;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Globalization;

/* MODIFIED: Managed C# model of System.String.
 * All modifications are wrapped in an "MODIFIED" code block.
 */

namespace System
{
    // MODIFIED:
    // * Object layout must be identical to that which the VM expects, so all
    //   private field definitions must be identical to the unmanaged VM code.
    public sealed partial class String : Object, IComparable, IConvertible,
        ICloneable, IComparable<String>, IEquatable<String>, IEnumerable<char>
    {
        /// <summary>
        /// Shared zero-length instance, assigned once in the static constructor; the null-input
        /// paths of the Create overloads, Join, Trim and Substring-style helpers return it instead
        /// of allocating.
        /// </summary>
        public static readonly String Empty;

        // MODIFIED:
        // * Check the native code (StringObject.h) for the field names these
        //   values are bound to.
        // * Must be exactly the same as the unmanaged VM type definition, in
        //   terms of count, order, size and alignment.
        private ushort m_cap;
        /// <summary>
        /// Character count of this string; the characters start immediately after this field in
        /// memory, which is what the pointer arithmetic `(char*)(&amp;m_len + 1)` in the indexer,
        /// MemoryCompare and the hash methods relies on.
        /// </summary>
        internal ushort m_len;
        /// <summary>
        /// Equals ushort.MaxValue, so any length that passes a `&gt; MaxLength` check fits in
        /// m_len; allocation paths test their computed length against it before casting to uint for
        /// Newstr.
        /// </summary>
        internal const ushort MaxLength = 65535;

        // MODIFIED:
        // * Constructors are not supported, so clients must call the Create
        //   counterpart directly.
        static String()
        {
            // Runs before any static member is used, so Empty is set before Create, Join or Trim
            // can return it.
            Empty = "";
        }

        /// <summary>
        /// Like every public constructor here, this only throws NotSupportedException; the private
        /// or internal Create overload with the same parameters builds the string.
        /// </summary>
        public String(char c, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a string of count copies of c. Casting count to uint folds the negative check
        /// into the MaxLength test: -1 becomes 4294967295 and is rejected. For c = 'x' and count =
        /// 3, Newstr allocates three characters and CharInit fills them, giving "xxx"; count = 0
        /// yields a zero-length allocation.
        /// </summary>
        [SkipLocalRoot]
        unsafe static private String Create(char c, int count)
        {
            if ((uint)count > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String result = GCInternal.Newstr((uint)count);
            GCInternal.CharInit(result.begin(), count, c);

            return result;
        }

        public String(char[] c)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A null array yields Empty rather than an exception. Otherwise the whole array is copied
        /// as raw bytes, count * 2 of them, from the array's element storage into the new string.
        /// </summary>
        unsafe static private String Create(char[] c)
        {
            String result = String.Empty;
            if (c != null)
            {
                int count = c.Length;
                // An array length is never negative, so a signed comparison with MaxLength is
                // enough here.
                if (count > MaxLength)
                {
                    AppDomain.ThrowArgumentOutOfRangeException();
                }

                result = GCInternal.Newstr((uint)count);
                char* dest = result.begin();
                char* src = (char*)c.Begin();
                GCInternal.memcpy(dest, src, (uint)(count * sizeof(char)));
            }
            return result;
        }

        public String(char[] c, int startIndex, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Copies count characters starting at startIndex. The check requires startIndex + count to
        /// fit inside the array: with c.Length = 5, startIndex = 2 and count = 3, 5 &lt; 5 is
        /// false, so characters 2 through 4 are copied. A negative count is caught by the uint
        /// cast.
        /// </summary>
        unsafe static private String Create(char[] c, int startIndex, int count)
        {
            String result = String.Empty;
            if (c != null)
            {
                if ((c.Length < (count + startIndex)) || ((uint)count > MaxLength))
                {
                    AppDomain.ThrowArgumentOutOfRangeException();
                }

                result = GCInternal.Newstr((uint)count);
                char* dest = result.begin();
                // The source pointer is offset by startIndex characters before the copy, so memcpy
                // reads exactly the requested slice.
                char* src = (char*)c.Begin() + startIndex;
                GCInternal.memcpy(dest, src, (uint)(count * sizeof(char)));
            }
            
            return result;
        }

        public unsafe String(char* value, int startIndex, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A null pointer yields Empty. startIndex is added to the pointer with no range check, so
        /// the caller must provide a buffer that holds at least startIndex + count characters.
        /// </summary>
        unsafe static private String Create(char* c, int startIndex, int count)
        {
            if (c == null)
            {
                return Empty;
            }
            if ((uint)count > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String result = GCInternal.Newstr((uint)count);
            GCInternal.memcpy(result.begin(), c + startIndex,
                (uint)(count * sizeof(char)));

            return result;
        }

        public unsafe String(sbyte* value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a string from a NUL-terminated byte buffer. The loop counts bytes up to the
        /// terminator and clears isAnsi if any byte is above 0x7F. For bytes 'h','i',0 the count is
        /// 2 and NewAnsi builds "hi" directly. For 0xC3,0xA9,0 the count is still 2, but isAnsi is
        /// false, so the bytes go through UTF-8 decoding, which yields one character.
        /// </summary>
        internal unsafe static String Create(sbyte* value)
        {
            if (value == null)
            {
                // A null pointer raises NullReferenceException here, unlike the pointer overload
                // above, which returns Empty.
                AppDomain.ThrowNullReferenceException();
            }
            
            int count = 0;
            bool isAnsi = true;
            for (sbyte* pB = value; *pB != (byte)'\0'; pB++)
            {
                if ((byte)*pB > (byte)0x7F)
                {
                    isAnsi = false;
                }
                count++;
            }

            if (isAnsi)
            {
                return GCInternal.NewAnsi(value, (uint)count);
            }
            // Only the non-7-bit case pays for UTF-8 decoding; the byte count found by the scan is
            // passed as the length, so the terminator is never decoded.
            return String.Create(value, 0, count, Encoding.UTF8);
        }

        /// <summary>
        ///     Special version of 'CreateUtf8' that takes a length in bytes of the utf8 buffer. This is targeted toward
        ///     bulk calling scenarios for performance instead of looping over single strings. This is the only
        ///     way to get a known string size in bytes without relying on \0 bytes. Needed for fixed length strings... 
        /// </summary>
        /// <param name="value">Utf8 encoded buffer.</param>
        /// <param name="length">Length in bytes of the buffer.</param>
        internal unsafe static String CreateUtf8(sbyte* value, int length)
        {
            // Delegates with index 0 and UTF-8, so length counts bytes and the buffer does not
            // need a terminator; the resulting string may hold fewer characters than length.
            return String.Create(value, 0, length, Encoding.UTF8);
        }

        public unsafe String(sbyte* value, int startIndex, int length)
        {
            throw new NotSupportedException();
        }

        unsafe static private String Create(sbyte* value, int startIndex, int length)
        {
            // Passes a null encoding, which selects the strinit branch of the four-argument
            // overload rather than a decoder.
            return String.Create(value, startIndex, length, null);
        }

        public unsafe String(sbyte* input, int index, int count, Encoding encoding)
        {
            throw new NotSupportedException();
        }

        // Modified, added additional routine so that we can pass index and count to encoding routines
        internal unsafe static String Create(sbyte* input, int index, int count, Encoding encoding)
        {
            // This is the common path for all byte-based creation. The null pointer and negative
            // arguments are rejected first, and count is capped at MaxLength as a byte count
            // before the pointer is advanced by index.
            if (input == null)
            {
                AppDomain.ThrowArgumentNullException();
            }
            if (index < 0 || count < 0 || count > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            input += index;

            String result = null;
            if (encoding != null)
            {
                // With an encoding, GetCharCount sizes the string in characters, which can be
                // smaller than the byte count. For example, the three UTF-8 bytes of one euro sign
                // give realLength = 1. GetChars then decodes straight into the new string's
                // storage.
                int realLength = encoding.GetCharCount((byte*)input, count);
                result = GCInternal.Newstr((uint)realLength);
                char* dest = result.begin();
                encoding.GetChars((byte*)input, count, dest, realLength);
            }
            else
            {
                // Without an encoding the string gets exactly count characters, the same as the
                // byte count, and strinit fills them from the input bytes.
                result = GCInternal.Newstr((uint)count);
                GCInternal.strinit(result, input);
            }
            return result;
        }

        public static bool IsNullOrEmpty(String value)
        {
            // Reads m_len directly; a null reference is tested first, so the field access never
            // runs on null.
            return (value == null || value.m_len == 0);
        }

        public static unsafe String Copy(String str)
        {
            // Always allocates a new string with the same characters, so the result is equal to
            // str but is not the same instance.
            return Create(str.begin(), 0, str.Length);
        }

        public static int CompareOrdinal(String strA, String strB)
        {
            // Passing Int32.MaxValue as the length makes the Math.Min calls in the main overload
            // clamp each count to the rest of its string, so the whole of both strings is
            // compared.
            return CompareOrdinal(strA, 0, strB, 0, Int32.MaxValue);
        }

        /// <summary>
        /// Each index may equal its string's length, which gives a zero-length portion. countA is
        /// the smaller of length and the characters left after indexA. For strA = "abcd", indexA =
        /// 1 and length = 2, countA = Min(2, 3) = 2, so "bc" is compared. The final false argument
        /// asks CompareOrdinalUnchecked for a case-sensitive comparison.
        /// </summary>
        public static int CompareOrdinal(String strA, int indexA, String strB, int indexB, int length) {
            if (indexA > strA.Length || indexB > strB.Length) {
                throw new ArgumentOutOfRangeException();
            }
            if (indexA < 0 || indexB < 0) {
                throw new ArgumentOutOfRangeException();
            }
            if (length < 0) {
                throw new ArgumentOutOfRangeException();
            }

            int countA = Math.Min(length, strA.m_len - indexA);
            int countB = Math.Min(length, strB.m_len - indexB);

            return CompareOrdinalUnchecked(strA, indexA, countA, strB, indexB, countB, false);
        }
        
        // The lengths passed are the lengths of the portions being compared
        // which may go beyond the end of the string.
        public static int Compare(String strA, int indexA, String strB, int indexB,
                                  int maxLength, bool ignoreCase, CultureInfo cultureInfo) {
            if ((strA == null) && (strB == null))
                return 0;
            if (strA == null)
                return -1;
            if (strB == null)
                return 1;

            int countA = Math.Min(maxLength, strA.m_len - indexA);
            int countB = Math.Min(maxLength, strB.m_len - indexB);
            return CompareOrdinalUnchecked(strA, indexA, countA, strB, indexB, countB, ignoreCase);
        }

        /// <summary>
        /// Whole-string wrappers like this one pass index 0 and Int32.MaxValue, and the main
        /// overload's Math.Min turns that into the full length of each string.
        /// </summary>
        public static int Compare(String strA, String strB)
        {
            return Compare(strA, 0, strB, 0, Int32.MaxValue, false, CultureInfo.CurrentCulture);
        }

        // Method for comparing a substring in this object to another String
        // object.  The substring is the end of the string, as determined by
        // length and the two strings are compared using the culture info.
        public static int Compare(String strA, int indexA, String strB, int indexB,
                                  int length, bool ignoreCase)
        {
            return Compare(strA, indexA, strB, indexB, length, ignoreCase, CultureInfo.CurrentCulture);
        }

        // Method for comparing this object with another String object.
        // The strings are compared using the culture info.
        public static int Compare(String strA, String strB, bool ignoreCase)
        {
            return Compare(strA, 0, strB, 0, Int32.MaxValue, ignoreCase, CultureInfo.CurrentCulture);
        }

        // Method for comparing a substring in this object to another String
        // object.  The substring is the end of the string, as determined by
        // length and the two strings are compared using the current culture.
        public static int Compare(String strA, int indexA, String strB, int indexB, int length)
        {
            return Compare(strA, indexA, strB, indexB, length, false, CultureInfo.CurrentCulture);
        }


        // Method for comparing this object with another String object with
        // behavior controlled by parameters
        public static int Compare(String strA, String strB, bool ignoreCase, System.Globalization.CultureInfo cultureInfo)
        {
            return Compare(strA, 0, strB, 0, Int32.MaxValue, ignoreCase, cultureInfo);
        }

        /// <summary>
        /// The range test assumes the StringComparison members run from CurrentCulture to
        /// OrdinalIgnoreCase. A value outside that range throws ArgumentException before the null
        /// checks, so it throws even when both strings are null. Each valid member is mapped to the
        /// culture overload with an ignoreCase flag.
        /// </summary>
        public static int Compare(String strA, int indexA, String strB, int indexB, int length, StringComparison comparison)
        {
            if ((comparison < StringComparison.CurrentCulture) || (comparison > StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException();
            }

            if ((strA == null) && (strB == null))
                return 0;
            if (strA == null)
                return -1;
            if (strB == null)
                return 1;

            switch(comparison)
            {
                case StringComparison.CurrentCulture:
                    return Compare(strA, indexA, strB, indexB, length, false, /* ignoreCase */ CultureInfo.CurrentCulture);
                case StringComparison.InvariantCulture:
                    return Compare(strA, indexA, strB, indexB, length, false, /* ignoreCase */ CultureInfo.InvariantCulture);
                case StringComparison.Ordinal:
                    return Compare(strA, indexA, strB, indexB, length, false, /* ignoreCase */ CultureInfo.InvariantCulture);
                case StringComparison.InvariantCultureIgnoreCase:
                    return Compare(strA, indexA, strB, indexB, length, true, /* ignoreCase */ CultureInfo.InvariantCulture);
                case StringComparison.CurrentCultureIgnoreCase:
                    return Compare(strA, indexA, strB, indexB, length, true, /* ignoreCase */ CultureInfo.CurrentCulture);
                case StringComparison.OrdinalIgnoreCase:
                    return Compare(strA, indexA, strB, indexB, length, true, /* ignoreCase */ CultureInfo.InvariantCulture); 
                default:
                    throw new ArgumentException();
            }
        }
        
        /// <summary>
        /// Same validation and null ordering as the indexed overload. Ordinal goes through
        /// CompareTo, and the other members go to the culture overload; OrdinalIgnoreCase passes a
        /// null culture with ignoreCase set.
        /// </summary>
        public static int Compare(String strA, String strB, StringComparison comparison)
        {
            if ((comparison < StringComparison.CurrentCulture) || (comparison > StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException();
            }

            if ((strA == null) && (strB == null))
                return 0;
            if (strA == null)
                return -1;
            if (strB == null)
                return 1;

            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                    return Compare(strA, strB, false, /* ignoreCase */ CultureInfo.CurrentCulture);                    
                case StringComparison.InvariantCulture:
                    return Compare(strA, strB, false, /* ignoreCase */ CultureInfo.InvariantCulture);
                case StringComparison.Ordinal:
                    return strA.CompareTo(strB);
                case StringComparison.InvariantCultureIgnoreCase:
                    return Compare(strA, strB, true, /* ignoreCase */ CultureInfo.CurrentCulture);
                case StringComparison.CurrentCultureIgnoreCase:
                    return Compare(strA, strB, true, /* ignoreCase */ CultureInfo.CurrentCulture); 
                case StringComparison.OrdinalIgnoreCase:
                    return Compare(strA, strB, true, /* ignoreCase */ null); 
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Joins every element of value by passing the full range 0 to value.Length to the range
        /// overload.
        /// </summary>
        public static string Join(string separator, string[] value)
        {
            return Join(separator, value, 0, value.Length);
        }

        /// <summary>
        /// The range startIndex to startIndex + count must lie inside values. A null separator
        /// becomes Empty and null elements count as empty text. The result size is (count - 1)
        /// separators plus the element lengths. For separator ", " and values {"a", null, "bc"}
        /// that is 2 * 2 + 1 + 0 + 2 = 7, producing "a, , bc". The size is checked against
        /// MaxLength before the single allocation.
        /// </summary>
        public unsafe static string Join(String separator, String[] values, int startIndex, int count) {
            if (values == null) {
                throw new ArgumentNullException();
            }
            if ((startIndex < 0) || (count < 0)) {
                throw new ArgumentOutOfRangeException();
            }
            if (startIndex + count > values.Length) {
                throw new ArgumentOutOfRangeException();
            }
            if (separator == null) {
                separator = String.Empty;
            }
            if ((count == 0) || (values.Length == 0)) {
                return Empty;
            }

            int newSize = (count - 1) * separator.Length;
            for (int i = startIndex; i < startIndex + count; i++) {
                newSize += values[i] == null ? 0 : values[i].m_len;
            }
            if (newSize > MaxLength) {
                throw new ArgumentOutOfRangeException();
            }

            String result = null;
            result = GCInternal.Newstr((uint)newSize);
            char* dest = result.begin();
            char* sep = separator.begin();            
            int totalLength = 0;

            // totalLength is the write offset into the result. The separator is appended only when
            // i is before the last index of the range, so there is no trailing separator.
            for (int i = startIndex; i < startIndex + count; i++) {
                String value = values[i] ?? String.Empty;
                char* src = value.begin();
                GCInternal.memcpy(dest + totalLength, src, (uint)(value.m_len * sizeof(char)));
                totalLength += value.m_len;
                if (i < startIndex + count - 1) {
                    GCInternal.memcpy(dest + totalLength, sep, (uint)(separator.m_len * sizeof(char)));
                    totalLength += separator.m_len;
                }
            }

            return result;
        }

        /// <summary>
        /// Delegates to the static Equals, so == compares content, not references: two different
        /// instances holding "ab" are equal, null == null is true, and "a" == null is false.
        /// </summary>
        public static bool operator ==(String a, String b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(String a, String b)
        {
            return !Equals(a, b);
        }

        /// <summary>
        /// The character data starts straight after m_len in the object layout, so the pointer one
        /// ushort past &amp;m_len is the first char. A negative index is also rejected by this
        /// check.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Chars")]
        public unsafe Char this[int charPos]
        {
            get
            {
                if ((uint)charPos >= m_len)
                {
                    AppDomain.ThrowIndexOutOfRangeException();
                }
                // Pinning m_len keeps the object from moving while the derived character pointer
                // is read.
                fixed (ushort* startPtr = &m_len)
                {                    
                    char* m_value = (char*)(startPtr + 1);
                    return m_value[charPos];
                }
            }
        }
        public int Length
        {
            get
            {
                return m_len;
            }
        }

        /// <summary>
        /// A null argument gives "" rather than null; otherwise the object's own ToString result is
        /// returned as it is.
        /// </summary>
        public static String Concat(object arg0)
        {
            if (arg0 != null)
            {
                return arg0.ToString();
            }
            return "";
        }

        /// <summary>
        /// Null arguments are replaced by "" before their strings are concatenated by the
        /// two-string overload, so a null never contributes text.
        /// </summary>
        public static String Concat(object arg0, object arg1)
        {
            String str0 = "";
            String str1 = "";

            if (arg0 != null)
            {
                str0 = arg0.ToString();
            }
            if (arg1 != null)
            {
                str1 = arg1.ToString();
            }
            return Concat(str0, str1);
        }

        public static String Concat(object arg0, object arg1, object arg2)
        {
            String str0 = "";
            String str1 = "";
            String str2 = "";

            if (arg0 != null)
            {
                str0 = arg0.ToString();
            }
            if (arg1 != null)
            {
                str1 = arg1.ToString();
            }
            if (arg2 != null)
            {
                str2 = arg2.ToString();
            }

            return Concat(str0, str1, str2);
        }

        /// <summary>
        /// Converts each argument to a string first; null elements become "". The resulting array
        /// then goes to the string overload for one length pass and one allocation.
        /// </summary>
        [SkipBoundaryCheck]
        public static String Concat(params object[] args)
        {
            if (args == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            int totalLength = args.Length;
            String[] strArray = new String[totalLength];

            for (int i = 0; i < totalLength; ++i)
            {
                strArray[i] = "";
                if (args[i] != null)
                {
                    strArray[i] = args[i].ToString();
                }
            }
            return Concat(strArray);
        }

        /// <summary>
        /// Works in two passes over values. The first sums the lengths of non-null elements and
        /// checks the total against MaxLength; the second copies each element after the previous
        /// one. For {"ab", null, "c"} the total is 3 and the result is "abc".
        /// </summary>
        [SkipBoundaryCheck]
        unsafe public static String Concat(params String[] values)
        {
            if (values == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            int totalLength = 0;
            int cntStrings = values.Length;
            for (int i = 0; i < cntStrings; i++)
            {
                if (values[i] != null)
                {
                    totalLength += values[i].m_len;
                }
            }
            if (totalLength > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String result = GCInternal.Newstr((uint)totalLength);
            char* dest = result.begin();
            char* limit = dest + totalLength;
            for (int i = 0; i < cntStrings; i++)
            {
                if (values[i] != null)
                {
                    char* src = values[i].begin();
                    int length = values[i].m_len;
                    // limit marks the end of the allocation. Copying would pass it only if
                    // elements of values are replaced between the summing pass and this copy pass,
                    // and in that case InvalidOperationException is raised instead of writing past
                    // the string.
                    if (dest + length > limit)
                    {
                        AppDomain.ThrowInvalidOperationException();
                    }
                    GCInternal.memcpy(dest, src, (uint)(length * sizeof(char)));
                    dest += length;
                }
            }
            return result;
        }

        /// <summary>
        /// Null arguments become "". Each length is at most 65535, so the sum of four (at most
        /// 262140) cannot overflow an int before the MaxLength check. The parts are copied in
        /// argument order, with dest advanced by each length.
        /// </summary>
        unsafe public static String Concat(String str0, String str1, String str2, String str3)
        {
            if (str3 == null)
            {
                str3 = "";
            }
            if (str2 == null)
            {
                str2 = "";
            }
            if (str1 == null)
            {
                str1 = "";
            }
            if (str0 == null)
            {
                str0 = "";
            }

            int totalLength = str0.m_len + str1.m_len + str2.m_len + str3.m_len;
            if (totalLength > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String result = GCInternal.Newstr((uint)totalLength);
            char* dest = result.begin();
            GCInternal.memcpy(dest, str0.begin(), (uint)(str0.m_len * sizeof(char)));
            dest += str0.m_len;
            GCInternal.memcpy(dest, str1.begin(), (uint)(str1.m_len * sizeof(char)));
            dest += str1.m_len;
            GCInternal.memcpy(dest, str2.begin(), (uint)(str2.m_len * sizeof(char)));
            dest += str2.m_len;
            GCInternal.memcpy(dest, str3.begin(), (uint)(str3.m_len * sizeof(char)));
            return result;
        }

        /// <summary>
        /// Same scheme as the four-string overload for three parts: nulls become "", the summed
        /// length is checked against MaxLength, and the parts are copied in order.
        /// </summary>
        public unsafe static String Concat(String str0, String str1, String str2)
        {
            if (str0 == null)
            {            
                str0 = "";
            }
            if (str1 == null)
            {            
                str1 = "";
            }
            if (str2 == null)
            {            
                str2 = "";
            }

            int totalLength = str0.m_len + str1.m_len + str2.m_len;
            if (totalLength > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String result = GCInternal.Newstr((uint)totalLength);
            char* dest = result.begin();
            GCInternal.memcpy(dest, str0.begin(), (uint)(str0.m_len * sizeof(char)));
            dest += str0.m_len;
            GCInternal.memcpy(dest, str1.begin(), (uint)(str1.m_len * sizeof(char)));
            dest += str1.m_len;
            GCInternal.memcpy(dest, str2.begin(), (uint)(str2.m_len * sizeof(char)));
            return result;
        }

        /// <summary>
        /// Two-part version: nulls become "", the summed length (at most 131070) is checked against
        /// MaxLength, and str1 is copied right after str0. For example, "ab" + null gives "ab".
        /// </summary>
        public unsafe static String Concat(String str0, String str1)
        {
            if (str0 == null)
            {
                str0 = ""; 
            }
            if (str1 == null)
            {
                str1 = "";
            }

            int totalLength = str0.m_len + str1.m_len;
            if (totalLength > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String result = GCInternal.Newstr((uint)totalLength);
            char* dest = result.begin();
            GCInternal.memcpy(dest, str0.begin(), (uint)(str0.m_len * sizeof(char)));
            dest += str0.m_len;
            GCInternal.memcpy(dest, str1.begin(), (uint)(str1.m_len * sizeof(char)));
            return result;
        }

        /// <summary>
        /// Equals must return true if the lengths are the same and the contents
        /// are absolutely the same.
        /// </summary>
        unsafe private bool MemoryCompare(String other)
        {
            // Strings of different lengths are unequal without touching the characters. When both
            // pinned m_len addresses are the same, this and other are one instance and the result
            // is true with no memcmp. Otherwise m_len * 2 bytes starting right after each m_len
            // are compared: "ab" against "ac" compares 4 bytes and differs.
            bool retval = false;

            if (m_len == other.m_len)
            {
                fixed (ushort* pThis = &this.m_len)
                {
                    fixed (ushort* pOther = &other.m_len)
                    {
                        if (pThis != pOther)
                        {
                            if (GCInternal.memcmp(pThis + 1, pOther + 1, (uint)(m_len * sizeof(char))) == 0)
                            {
                                retval = true;
                            }
                        }
                        else
                        {
                            retval = true;
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Casts to object so the comparison is handled by the object overload of CompareTo.
        /// </summary>
        public int CompareTo(String strB)
        {
            return CompareTo((object)strB);
        }

        /// <summary>
        ///     Equals tests string equality.</summary>
        public bool Equals(String other)
        {
            // A null argument is unequal; any other string goes to MemoryCompare, which handles
            // both the length test and the content test.
            if (other == null)
            {
                return false;
            }
            //
            //  If the lengths are not the same, then the strings are
            //  not equal.  If they are the same, then compare the string
            //  contents.
            //
            return MemoryCompare(other);
        }

        /// <summary>
        /// Anything that is not a string, including null, is unequal; a string argument goes to
        /// MemoryCompare.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            String other = obj as String;

            if (other == null)
            {
                return false;
            }
            return MemoryCompare(other);
        }

        /// <summary>
        /// Static form used by == and !=. Two non-null strings are compared by content, two nulls
        /// are equal, and exactly one null is unequal.
        /// </summary>
        public static bool Equals(String left, String right)
        {
            if (left != null && right != null)
            {
                return left.MemoryCompare(right);
            }

            if (left != null)
            {
                return false;
            }
            if (right != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same null handling as the two-argument static Equals, but two non-null strings are
        /// compared with the instance Equals and the given comparison.
        /// </summary>
        public static bool Equals(String left, String right, StringComparison comparison)
        {
            if (left != null && right != null)
            {
                return left.Equals(right, comparison);
            }
            if (left != null)
            {
                return false;
            }
            if (right != null)
            {
                return false;
            }
            return true;
            
        }

        /// <summary>
        /// The same instance returns true and a length difference returns false before any case
        /// mapping is done. All three case-sensitive members compare raw characters. The three
        /// IgnoreCase members lower both sides through EqualsToLower. Any other value raises
        /// NotSupportedException.
        /// </summary>
        public bool Equals(String value, StringComparison comparison)
        {
            if (value == null)
                return false;
            if (((Object)this) == ((Object)value))
                return true;

            if (m_len != value.m_len)
                return false;

            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                case StringComparison.InvariantCulture:
                case StringComparison.Ordinal:
                    return MemoryCompare(value);
                case StringComparison.CurrentCultureIgnoreCase:
                case StringComparison.InvariantCultureIgnoreCase:
                case StringComparison.OrdinalIgnoreCase:
                    return EqualsToLower(value);
                default:
                    AppDomain.ThrowNotSupportedException();
                    return false;
            }
        }

        /// <summary>
        /// ToLower returns the same instance when no character changes, so a string that is already
        /// lowercase adds no allocation. For "AbC" against "aBc", both become "abc" and
        /// MemoryCompare returns true.
        /// </summary>
        private bool EqualsToLower(String value)
        {
            String left = this.ToLower();
            String right = value.ToLower();
            return left.MemoryCompare(right);
        }

        /// <summary>
        /// Searches the whole string case-sensitively. A null value raises ArgumentNullException
        /// inside IndexOfCaseSensitive.
        /// </summary>
        public bool Contains(String value)
        {
            if (this.IndexOfCaseSensitive(value, 0, this.m_len) < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ordinal and CurrentCulture both use the case-sensitive path. OrdinalIgnoreCase and
        /// CurrentCultureIgnoreCase both lower through the current culture overload. A value
        /// outside the listed members falls back to the plain case-sensitive EndsWith.
        /// </summary>
        public bool EndsWith(String value, StringComparison comparison)
        {
            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                case StringComparison.Ordinal:
                    return EndsWith(value, false, CultureInfo.CurrentCulture);
                case StringComparison.InvariantCulture:
                    return EndsWith(value, false, CultureInfo.InvariantCulture);
                case StringComparison.CurrentCultureIgnoreCase:
                case StringComparison.OrdinalIgnoreCase:
                    return EndsWith(value, true, CultureInfo.CurrentCulture);
                case StringComparison.InvariantCultureIgnoreCase:
                    return EndsWith(value, true, CultureInfo.InvariantCulture);
                default:
                    return EndsWith(value);
            }
        }

        /// <summary>
        /// A null value throws, a value longer than this string gives false, and an empty value
        /// gives true. Otherwise the last value.m_len characters are compared. For "hello" and
        /// "lo", the comparison starts at offset 5 - 2 = 3 and checks 4 bytes.
        /// </summary>
        unsafe public bool EndsWith(String value)
        {
            bool retval = false;

            if (value == null)
            {
                throw new ArgumentNullException();
            }
            else
            {
                if (m_len >= value.m_len)
                {
                    if (value.m_len > 0)
                    {
                        char* lptr1 = this.begin();
                        char* lptr2 = value.begin();

                        int cmpRetVal = GCInternal.memcmp((void*)(&lptr1[m_len - value.m_len]),
                                                            (void*)lptr2,
                                                            (uint)(value.m_len * sizeof(char)));
                        if (cmpRetVal == 0)
                        {
                            retval = true;
                        }
                    }
                    else
                    {
                        retval = true; ;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// With ignoreCase, both strings are lowered and the plain suffix test is used on the
        /// results; without it, this is the plain case-sensitive test.
        /// </summary>
        public bool EndsWith(String value, bool ignoreCase, CultureInfo culture)
        {
            if (ignoreCase == true)
            {
                return ToLower(culture).EndsWith(value.ToLower(culture));
            }
            return this.EndsWith(value);
        }

        /// <summary>
        /// Mirrors EndsWith, but compares from offset 0. A null value throws, a longer value gives
        /// false, an empty value gives true, and otherwise memcmp compares the first value.m_len
        /// characters.
        /// </summary>
        unsafe public bool StartsWith(String value)
        {
            bool retval = false;

            if (value == null)
            {
                throw new ArgumentNullException();
            }
            else
            {
                if (m_len >= value.m_len)
                {
                    if (value.m_len > 0)
                    {
                        char* lptr1 = this.begin();
                        char* lptr2 = value.begin();

                        int cmpRetVal = GCInternal.memcmp((void*)lptr1, (void*)lptr2, (uint)(value.m_len * sizeof(char)));
                        if (cmpRetVal == 0)
                        {
                            retval = true;
                        }
                    }
                    else
                    {
                        retval = true;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// The null check comes first, so a null value throws even when ignoreCase would lower it.
        /// The ignoreCase path lowers both strings before the prefix test.
        /// </summary>
        public bool StartsWith(String value, bool ignoreCase, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            if (ignoreCase == true)
            {
                return ToLower(culture).StartsWith(value.ToLower(culture));
            }
            return StartsWith(value);
        }

        /// <summary>
        /// Invalid enum values throw ArgumentException, then a null value throws. Ordinal is a
        /// plain StartsWith, and OrdinalIgnoreCase lowers both strings directly.
        /// </summary>
        public bool StartsWith(String value, StringComparison comparison)
        {
            if ((comparison < StringComparison.CurrentCulture) || (comparison > StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException();
            }

            if (value == null) {
                throw new ArgumentNullException();
            }

            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                    return StartsWith(value, false, /* ignoreCase */ CultureInfo.CurrentCulture);
                case StringComparison.CurrentCultureIgnoreCase:
                    return StartsWith(value, true, /* ignoreCase */ CultureInfo.CurrentCulture);
                case StringComparison.InvariantCulture:
                    return StartsWith(value, false, /* ignoreCase */ CultureInfo.InvariantCulture);
                case StringComparison.InvariantCultureIgnoreCase:
                    return StartsWith(value, true, /* ignoreCase */ CultureInfo.InvariantCulture);
                case StringComparison.Ordinal:
                    return StartsWith(value);
                case StringComparison.OrdinalIgnoreCase:
                    return (this.ToLower().StartsWith(value.ToLower()));
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Searches from index 0 across the whole string for the first case-sensitive match.
        /// </summary>
        public int IndexOf(String input)
        {
            return IndexOfCaseSensitive(input, 0, m_len);
        }

        public int IndexOf(String input, StringComparison comparison)
        {
            return IndexOf(input, 0, m_len, comparison);
        }

        /// <summary>
        /// The count is set to m_len - startIndex, so the search runs to the end; a startIndex
        /// above m_len makes count negative, which IndexOfCaseSensitive rejects.
        /// </summary>
        public int IndexOf(String input, int startIndex)
        {
            return IndexOfCaseSensitive(input, startIndex, m_len - startIndex);
        }

        public int IndexOf(String input, int startIndex, int count)
        {
            return IndexOfCaseSensitive(input, startIndex, count);
        }

        public int IndexOf(String input, int startIndex, StringComparison comparison)
        {
            return IndexOf(input, startIndex, m_len - startIndex, comparison);
        }

        /// <summary>
        /// For the IgnoreCase members, both strings are lowered and the search runs in the lowered
        /// copy. ToLower maps one character to one character, so an index found in the copy is also
        /// valid for this string. CurrentCulture, InvariantCulture and Ordinal fall through to a
        /// case-sensitive search.
        /// </summary>
        public int IndexOf(String input, int startIndex, int count, StringComparison comparison)
        {
            if (input == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            String str = this;
            
            switch (comparison)
            {
                case StringComparison.CurrentCultureIgnoreCase:
                    input = input.ToLower();
                    str = str.ToLower();
                    break;
                case StringComparison.InvariantCultureIgnoreCase:
                case StringComparison.OrdinalIgnoreCase:
                    input = input.ToLowerInvariant();
                    str = str.ToLowerInvariant();
                    break;
            }
            
            return str.IndexOfCaseSensitive(input, startIndex, count);
        }

        /// <summary>
        /// Validates that the range startIndex to startIndex + count lies inside this string, then
        /// slides a window one character at a time and compares the needle with memcmp. For this =
        /// "abcab", input = "ab", startIndex = 1 and count = 4, end becomes 5 - 2 = 3; positions 1,
        /// 2 and 3 are tried, and 3 matches. A needle longer than the range makes end smaller than
        /// startIndex, so the loop never runs and -1 is returned.
        /// </summary>
        unsafe private int IndexOfCaseSensitive(String input, int startIndex, int count)
        {
            if (input == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            if (startIndex < 0 || count < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            
            int end = startIndex + count;
            if (end > this.m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            
            char* src = this.begin() + startIndex;
            
            char* what = input.begin();
            int cwhat = input.m_len;

            // After this step, end is the last start position at which the whole needle still fits
            // inside the range.
            end -= cwhat; // point at the last position.

            uint sizeWhat = (uint)(cwhat * sizeof(char));
            for (int pos = startIndex; pos <= end; pos++)
            {
                if (GCInternal.memcmp(src, what, sizeWhat) == 0)
                {
                    return pos;
                }
                src++;
            }
            return -1;
        }

        /// <summary>
        /// Scans the whole string through GCInternal.IndexOf, starting at index 0 with a count of
        /// m_len.
        /// </summary>
        unsafe public int IndexOf(char c)
        {
            return GCInternal.IndexOf(this.begin(), 0, m_len, c);
        }

        public int IndexOf(char c, int startIndex)
        {
            return IndexOf(c, startIndex, m_len - startIndex);
        }

        /// <summary>
        /// Both arguments must be non-negative and startIndex + count must not exceed m_len; the
        /// scan itself is done by GCInternal.IndexOf.
        /// </summary>
        unsafe public int IndexOf(char c, int startIndex, int count)
        {
            if (startIndex < 0 || count < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (startIndex + count > m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            
            return GCInternal.IndexOf(this.begin(), startIndex, count, c);
        }

        public int IndexOfAny(char[] anyOf)
        {
            return IndexOfAny(anyOf, 0, m_len);
        }

        public int IndexOfAny(char[] anyOf, int startIndex)
        {
            return IndexOfAny(anyOf, startIndex, m_len - startIndex);
        }

        /// <summary>
        /// For each position from startIndex up to startIndex + count - 1, every character of anyOf
        /// is tested. The first position that matches any of them wins, whichever character it is.
        /// For "a,b;c" with {';', ','} from 0, the result is 1. An empty anyOf never matches, so
        /// the result is -1.
        /// </summary>
        [SkipBoundaryCheck]
        unsafe public int IndexOfAny(char[] anyOf, int startIndex, int count)
        {
            if (anyOf == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            if (startIndex < 0 || count < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            int end = startIndex + count;

            if (end > m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            int cntAnyOf = anyOf.Length;
            char* src = this.begin() + startIndex;

            for (int pos = startIndex; pos < end; pos++)
            {
                char chSrc = *src;
                for (int j = 0; j < cntAnyOf; j++)
                {
                    if (chSrc == anyOf[j])
                    {
                        return pos;
                    }
                }
                src++;
            }
            return -1;
        }

        /// <summary>
        ///     Find the last occurence of a substring within a string. 
        /// </summary>
        /// <param name="str">Substring to find.</param>
        public int LastIndexOf(String str)
        {
            // Starts at the last character and covers the whole string.
            return this.LastIndexOf(str, this.m_len - 1, this.m_len);
        }

        public int LastIndexOf(String str, int startIndex)
        {
            // The count is startIndex + 1, capped at m_len, so the search covers everything from
            // startIndex back to index 0.
            return this.LastIndexOf(str, startIndex, Math.Min(startIndex + 1, m_len));
        }

        /// <summary>
        /// pos is the last start from which str still ends at startIndex. An empty str returns
        /// startIndex, and a str longer than count returns -1.
        /// </summary>
        unsafe public int LastIndexOf(String str, int startIndex, int count)
        {
            int lastPos = -1;
            int searchPos = 0;

            if (str == null)
            {
                throw new ArgumentNullException();
            }
            int valLength = str.Length;

            int pos = startIndex + 1 - valLength;
            if (startIndex < 0 || startIndex > this.m_len ||
                count < 0 || count > this.m_len)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (valLength == 0)
            {
                return startIndex;
            }

            if (valLength > count)
            {
                return -1;
            }

            if ((startIndex + 1 - count) < 0)
            {
                return -1;
            }
            if ((startIndex == 0 && m_len == 0))
            {
                return -1;
            }

            if (count == 0)
            {
                return -1;
            }

            // The search moves backward. It first steps searchPos down to a character equal to
            // str's first character, then runs memcmp on the full length at that spot, and steps
            // back one more on a mismatch. For "abcab" and "ab" with startIndex 4 and count 5, pos
            // starts at 3; 'a' matches there and memcmp succeeds, so the result is 3.
            if (m_len > 0)
            {
                char* strPtr = this.begin();
                char* valPtr = str.begin();
                do
                {
                    searchPos = pos;

                    while (strPtr[searchPos] != *valPtr && searchPos >= (startIndex - count))
                    {
                        searchPos--;
                    }

                    pos = searchPos;
                    if (pos > (startIndex - count))
                    {
                        // Use memcmp()
                        int cmpRetVal = GCInternal.memcmp(&(strPtr[searchPos]), valPtr, (uint)(valLength * sizeof(char)));
                        if (cmpRetVal == 0)
                        {
                            lastPos = pos;
                        }
                        else
                        {
                            pos--;
                        }
                    }
                    // We're still within the area.
                } while (lastPos < 0 && pos > (startIndex - count));
            }

            return lastPos;
        }

        public int LastIndexOf(char c)
        {
            // Math.Max keeps startIndex at 0 for an empty string. The range check then passes and
            // the count of 0 returns -1 instead of throwing.
            return this.LastIndexOf(c, Math.Max(m_len - 1, 0), m_len);
        }

        public int LastIndexOf(char c, int startIndex)
        {
            // The count is startIndex + 1, so the scan runs from startIndex down to index 0.
            return this.LastIndexOf(c, startIndex, startIndex + 1);
        }

        /// <summary>
        /// The scan runs from startIndex down to startIndex - count + 1. Stopping at startIndex -
        /// count means nothing was found. For "banana" with 'n', startIndex 5 and count 6: index 5
        /// is 'a' and index 4 is 'n', so the result is 4. The check startIndex &lt; count - 1
        /// rejects a count that would reach below index 0.
        /// </summary>
        unsafe public int LastIndexOf(char c, int startIndex, int count)
        {
            int lastPos = -1;
            int searchPos = 0;
            if (startIndex < 0 ||
                startIndex > this.m_len ||
                count < 0 ||
                startIndex < count - 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (count == 0)
            {
                return -1;
            }

            if (m_len > 0)
            {
                char* ptr = this.begin();
                // Start at startIndex.
                // The last spot we will check is startIndex - count.
                searchPos = startIndex;
                for (; searchPos > (startIndex - count); searchPos--)
                {
                    if (ptr[searchPos] == c)
                    {
                        break;
                    }
                }
                if (searchPos > (startIndex - count))
                {
                    lastPos = searchPos;
                }
            }
            // Default if none found - return -1.
            return lastPos;
        }

        /// <summary>
        /// Uses Int32.MaxValue as the limit, so the number of pieces is bounded only by the
        /// string's content.
        /// </summary>
        public string[] Split(string [] separator, StringSplitOptions options)
        {
            return Split(separator, Int32.MaxValue, options);
        }

        /// <summary>
        /// Splits on the earliest occurrence of any non-empty separator, or on single whitespace
        /// characters when separators is null or empty. For "a--b-c" with {"--", "-"}, both match
        /// at 1; the strict &lt; keeps "--", giving "a" and resuming at 3. Next "-" at 4 gives "b",
        /// and the rest gives "c".
        /// </summary>
        unsafe public string[] Split(string[] separators, int count, StringSplitOptions options)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            // A limit of 1 returns this string unsplit, as a single element.
            if (count == 1)
            {
                // Don't allocate anything.
                return new String[1] { this };
            }

            bool omitEmptyStrings = (options & StringSplitOptions.RemoveEmptyEntries) == StringSplitOptions.RemoveEmptyEntries;

            if (count == 0 || ((this.m_len == 0) & omitEmptyStrings))
			{
				return new String [0];
			}
            
            // maxItems only limits the list's initial capacity, which is at most 8; the list grows
            // as needed.
            int maxItems = Math.Min(this.m_len, count);
            List<string> sa = new List<string>(Math.Min(8, maxItems));

            int numSeps = (separators == null) ? 0 : separators.Length;
            bool isSpaceSeparator = (numSeps == 0);
            char* thisPtr = this.begin();

            // The loop runs while startSearch <= m_len, so a separator at the very end still
            // produces a trailing piece. "a," split on "," gives "a" and then "", and the empty
            // piece is dropped only with RemoveEmptyEntries.
            for (int startSearch = 0; startSearch <= m_len; )
            {
                int pos = -1;
                int sepLength = 0;

                if (isSpaceSeparator)
                {
					// simple, we are looking for whitespace
                    for (int i = startSearch; i < m_len; ++i)
                    {
                        if (Char.IsWhiteSpace(thisPtr[i]))
                        {
                            pos = i;
                            sepLength = 1;
                            break;
                        }
                    }
                }
                else
                {
					// we have an array, loop through all to choose best result position
                    for (int i = 0; i < numSeps; ++i)
                    {
                        string currSep = separators[i];
                        if (!IsNullOrEmpty(currSep))
                        {
                            int newPos = IndexOf(currSep, startSearch);
                            if (newPos != -1)
                            {
                                // found a better position
                                if (newPos < pos || pos < 0)
                                {
                                    pos = newPos;
                                    sepLength = currSep.Length;
                                }
                                // if newPos == pos then we choose first that meets criteria
                            }
                        }
                    }
                }

                if (pos == -1)
                {
                    // no position found, add last bit
                    string currSubstr = Substring(startSearch, this.m_len - startSearch);
                    if (omitEmptyStrings && (currSubstr.m_len <= 0))
                        break; //we can stop as this is the last empty substring we need to omit
                    sa.Add(currSubstr);
                    break;
                }
                else if (sa.Count == count - 1)
                {
                    // no more matches allowed - take default path of adding rest and exit
                    string currSubstr = Substring(startSearch, this.m_len - startSearch);
                    if (!omitEmptyStrings || currSubstr.m_len > 0)
                    {
                        sa.Add(currSubstr);
                        break;
                    }
                }

                string tempStr = Substring(startSearch, pos - startSearch);
                
                if (!omitEmptyStrings || tempStr.m_len > 0)
                {
                    sa.Add(tempStr);
                }

                // The next search starts just past the matched separator, whose length is 1 for
                // whitespace or the chosen separator's length otherwise.
                startSearch = pos + sepLength;
            }

            return sa.ToArrayFinal();
        }

        public String[] Split(char[] separator)
        {
            return Split(separator, Int32.MaxValue, StringSplitOptions.None);
        }

        public String[] Split(char[] separator, int count)
        {
            return Split(separator, count, StringSplitOptions.None);
        }

        public String[] Split(char[] separator, StringSplitOptions options)
        {
            return Split(separator, Int32.MaxValue, options);
        }

        /// <summary>
        /// Same splitting rules as the string-array overload, but IndexOfAny finds the next
        /// separator character and each match consumes exactly one character. For "a,,b" with ','
        /// and RemoveEmptyEntries, the empty piece between the commas is dropped, giving {"a",
        /// "b"}.
        /// </summary>
        unsafe public string[] Split(char[] separators, int count, StringSplitOptions options)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (count == 1)
            {
                // Don't allocate anything.
                return new String[1] { this };
            }

            bool omitEmptyStrings = (options & StringSplitOptions.RemoveEmptyEntries) == StringSplitOptions.RemoveEmptyEntries;

            if (count == 0 || ((this.m_len == 0) & omitEmptyStrings))
            {
                return new String[0];
            }

            int maxItems = Math.Min(this.m_len, count);
            List<string> sa = new List<string>(Math.Min(8, maxItems));
            
            bool isSpaceSeparator = (separators == null || separators.Length == 0);
            char* thisPtr = this.begin();
            
            int pos;
            for (int startSearch = 0; startSearch <= this.m_len; )
            {
                pos = -1;
                if (isSpaceSeparator)
                {
					// simple, we are looking for whitespace
                    for (int i = startSearch; i < m_len; ++i)
                    {
                        if (Char.IsWhiteSpace(thisPtr[i]))
                        {
                            pos = i;
                            break;
                        }
                    }
                }
                else
                {
					// we have an array, use indexofany
                    pos = this.IndexOfAny(separators, startSearch);
                }

                if (pos == -1)
                {
                    // no association found, add last bit
                    string currSubstr = Substring(startSearch, this.m_len - startSearch);
                    if (omitEmptyStrings && currSubstr.m_len <= 0)
                        break; //we can stop as this is the last empty substring we need to omit
                    sa.Add(currSubstr);
                    break;
                }
                else if (sa.Count == count - 1)
                {
                    // no more matches allowed - take default path of adding rest and exit
                    string currSubstr = Substring(startSearch, this.m_len - startSearch);
                    if (!omitEmptyStrings || currSubstr.m_len > 0)
                    {
                        sa.Add(currSubstr);
                        break;
                    }
                }

                string tempStr = Substring(startSearch, pos - startSearch);
                if (!omitEmptyStrings || tempStr.m_len > 0)
                {
                    sa.Add(tempStr);
                }

                startSearch = pos + 1; // skip one to find next start (char is char)
            }
            return sa.ToArrayFinal();
        }

        /// <summary>
        /// startIndex 0 returns this same instance without copying. startIndex equal to m_len is
        /// allowed and gives a new zero-length string.
        /// </summary>
        public String Substring(int startIndex)
        {
            if (startIndex < 0 || startIndex > m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (startIndex == 0)
            {
                return this;
            }
            return SubstringInternal(startIndex, m_len - startIndex);
        }

        /// <summary>
        /// Both values must be non-negative and startIndex + length must not exceed m_len. Unlike
        /// the one-argument overload, the full range is still copied into a new string.
        /// </summary>
        public String Substring(int startIndex, int length)
        {
            if (startIndex < 0 || length < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (startIndex + length > m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            return SubstringInternal(startIndex, length);
        }

        /// <summary>
        /// Performs no checks, so every caller must have validated the range. It always allocates,
        /// even for a zero length, and copies length characters from startIndex.
        /// </summary>
        unsafe private String SubstringInternal(int startIndex, int length)
        {
            String result = GCInternal.Newstr((uint)length);
            char* src = begin() + startIndex;
            GCInternal.memcpy(result.begin(), src, (uint)(length * sizeof(char)));
            return result;
        }


        public Char[] ToCharArray()
        {
            return ToCharArray(0, m_len);
        }

        /// <summary>
        /// Validates that the range lies inside the string, then copies its characters as raw bytes
        /// into a new array's element storage. For "hello" with startIndex 1 and length 3, the
        /// array is {'e','l','l'}.
        /// </summary>
        unsafe public Char[] ToCharArray(int startIndex, int length)
        {
            if (startIndex < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (startIndex + length > m_len)
            {
                throw new ArgumentOutOfRangeException();
            }

            char[] arrChar = new char[length];

            char* src = begin() + startIndex;
            char* dest = (char*)((Array)arrChar).Begin();
            GCInternal.memcpy(dest, src, (uint)(length * sizeof(char)));
            return arrChar;
        }


        /// <summary>
        /// Works copy-on-write. The scan stops at the first character that Char.ToLower changes; if
        /// there is none, this instance is returned. Otherwise a string of the same length is
        /// allocated, the unchanged prefix of i characters is copied, and each remaining character
        /// is lowered. For "abC", i is 2 when 'C' is reached, so "ab" is copied and 'c' is written.
        /// </summary>
        unsafe public String ToLower()
        {
            String result = this;
            int length = this.m_len;
            if (length > 0)
            {
                char* psz = begin();
                char* end = psz + length;
                int i = 0;
                for (char* curr = psz; curr < end; curr++)
                {
                    char chPrimary = *curr;
                    if (Char.ToLower(chPrimary) != chPrimary)
                    {
                        result = GCInternal.Newstr((uint)length);

                        char* dest = result.begin();
                        GCInternal.memcpy(dest, psz, (uint)(i * sizeof(char)));
                        dest += i;
                        while (curr < end)
                        {
                            *dest = Char.ToLower(*curr);
                            curr++;
                            dest++;
                        }
                        break;
                    }
                    i++;
                }
            }
            return result;
        }

        public String ToLower(CultureInfo culture)
        {
            return ToLower();
        }

        public String ToLowerInvariant()
        {
            return ToLower();
        }

        /// <summary>
        /// Mirror of ToLower using Char.ToUpper: this instance is returned when nothing changes,
        /// and otherwise the unchanged prefix is copied and the rest is converted one character at
        /// a time.
        /// </summary>
        unsafe public String ToUpper()
        {
            String result = this;
            int length = this.m_len;
            if (length > 0)
            {
                char* psz = begin();
                char* end = psz + length;
                int i = 0;
                for (char* curr = psz; curr < end; curr++)
                {
                    char chPrimary = *curr;
                    if (Char.ToUpper(chPrimary) != chPrimary)
                    {
                        result = GCInternal.Newstr((uint)length);

                        char* dest = result.begin();
                        GCInternal.memcpy(dest, psz, (uint)(i * sizeof(char)));
                        dest += i;
                        while (curr < end)
                        {
                            *dest = Char.ToUpper(*curr);
                            curr++;
                            dest++;
                        }
                        break;
                    }
                    i++;
                }
            }
            return result;
        }

        public String ToUpper(CultureInfo culture)
        {
            return ToUpper();
        }

        public String ToUpperInvariant()
        {
            return ToUpper();
        }

        /// <summary>
        /// Strings are their own text, so the same instance is returned.
        /// </summary>
        public override String ToString()
        {
            return this;
        }

        public String ToString(IFormatProvider provider)
        {
            return this;
        }

        /// <summary>
        /// Trims whitespace from both ends.
        /// </summary>
        public String Trim()
        {
            return TrimInternal(eTrimMode.Both);
        }

        /// <summary>
        /// Bit flags tested with `(mode &amp; flag) == flag`; Both sets both bits, so both ends are
        /// trimmed.
        /// </summary>
        private enum eTrimMode : byte
        {
            None = 0x00,
            FromBegin = 0x01,
            FromEnd = 0x10,
            Both = 0x01 | 0x10,
        }

        /// <summary>
        /// Trims whitespace only from the ends selected by mode, so TrimStart or TrimEnd with no
        /// trim chars trim just their own end.
        /// </summary>
        private String TrimInternal(eTrimMode mode)
        {
            // An empty string returns Empty before any scanning.
            if (Length == 0)
            {
                return String.Empty;
            }

            int begin = 0;
            if ((mode & eTrimMode.FromBegin) == eTrimMode.FromBegin)
            {
                // The forward scan returns the index of the first non-whitespace character, or
                // m_len when every character is whitespace.
                begin = FindNotWhiteSpace(0, m_len, 1);
            }
            // begin equal to m_len means the whole string is whitespace, so the result is empty.
            if (begin == m_len)
			{
				return String.Empty;
			}

            // The backward scan stops at or after begin when begin is non-whitespace; when only
            // the end is trimmed and every char is whitespace it returns begin - 1, so
            // trimLength is 0.
            int end = m_len - 1;
            if ((mode & eTrimMode.FromEnd) == eTrimMode.FromEnd)
            {
                end = FindNotWhiteSpace(m_len - 1, begin - 1, -1);
            }
            // end is inclusive, hence the + 1. For "  ab " with Both, begin = 2 and end = 3, so
            // trimLength = 2 and the result is "ab".
            int trimLength = (end - begin) + 1;
            
            // When nothing was trimmed, this instance is returned instead of a copy.
            if (trimLength == m_len)
            {
                return this;
            }
            return SubstringInternal(begin, trimLength);
        }

        /// <summary>
        /// Walks from pos toward target in steps of change, which is +1 or -1, and returns the
        /// first index that is not whitespace, or target if every character is whitespace. For the
        /// backward walk, ptr starts at pos; the forward callers pass pos = 0, so ptr starts at the
        /// string's beginning.
        /// </summary>
        unsafe private int FindNotWhiteSpace(int pos, int target, int change)
        {
            char* ptr = this.begin();
            if (change == -1)
                ptr += pos;
            while (pos != target)
            {
                // Most characters are in the fastpath.
                // whitespace chars: \t = 09, \n = 0a, \v = 0b, \f = 0c, \r = 0d, \x85 next line, \xa0 non breaking space
                //                   \u1680 ogham space mark, \u2028 line separator, \u2029 paragraph separator,
                //                   \u3000 ideographic space, \ufeff, and the spaces \u2000 to \u200b
                if (*ptr < 0x85)
                {
                    // Unsigned subtraction tests the range 9..13 in one comparison: a tab (9)
                    // gives 0, which is not above 4, so it counts as whitespace. 'A' (0x41) gives
                    // 0x38, which is above 4, so its position is returned. Characters below 9 wrap
                    // to large values and also count as non-whitespace.
                    if (*ptr != ' ' && ((uint)*ptr - 9) > (0xd - 9))
                    {
                        return pos;
                    }
                }
                else if (*ptr != 0xa0 && *ptr != 0xfeff && *ptr != 0x3000 && *ptr != 0x85 && *ptr != 0x1680 && ((uint)*ptr - 0x2028) > (0x2029 - 0x2028)) 
                {
                    // Among the higher characters, those not in the explicit whitespace list are
                    // non-whitespace only when they also fall outside 0x2000..0x200B, again tested
                    // with one unsigned comparison.
                    if (((uint)*ptr - 0x2000) > (0x200b - 0x2000)) 
                    {
                        return pos;
                    }
                }
                pos = pos + change;
                ptr = ptr + change;
            }
            return pos;
        }

        /// <summary>
        /// Trims any of the given characters from both ends; a null or empty array trims whitespace
        /// instead.
        /// </summary>
        public String Trim(char[] trimChars)
        {
            return TrimInternal(trimChars, eTrimMode.Both);
        }

        /// <summary>
        /// A null or empty trimChars switches to whitespace trimming with the same mode. end is an
        /// exclusive index here. For "xxabx" trimming {'x'}, begin = 2; the backward scan from 4
        /// skips the 'x' and stops at 3, so end = 4 and the result is "ab".
        /// </summary>
        private String TrimInternal(char[] trimChars, eTrimMode mode)
        {
            int begin = 0;
            int end = this.m_len;

            if (trimChars == null || (trimChars.Length == 0))
            {
                // Don't have any Trim chars.  Trim whitespace.
                return TrimInternal(mode);
            }

            if (Length == 0)
            {
                return Empty;
            }

            // Find target region that is between begin and end for trim chars
            if ((mode & eTrimMode.FromBegin) == eTrimMode.FromBegin)
            {
                begin = FindNotInTable(0, m_len, 1, trimChars);
            }
            // When every character is in the table, begin reaches m_len and the result is empty.
            if (begin == m_len)
            {
                return Empty;
            }
            if ((mode & eTrimMode.FromEnd) == eTrimMode.FromEnd)
            {
                end = FindNotInTable(m_len - 1, begin, -1, trimChars) + 1;
            }

            int trimLength = end - begin;

            if (trimLength == m_len)
            {
                return this;
            }
            return SubstringInternal(begin, trimLength);
        }

        /// <summary>
        /// Trims the given characters from the end only; a null or empty array trims whitespace
        /// from the end.
        /// </summary>
        public String TrimEnd(params char[] trimChars)
        {
            return TrimInternal(trimChars, eTrimMode.FromEnd);
        }

        /// <summary>
        /// Trims the given characters from the start only; a null or empty array trims whitespace
        /// from the start.
        /// </summary>
        public String TrimStart(params char[] trimChars)
        {
            return TrimInternal(trimChars, eTrimMode.FromBegin);
        }

        /// <summary>
        /// Returns the first index, walking from pos in steps of change, whose character is not in
        /// table; each character is tested with a linear pass over table. For a backward walk,
        /// target is lowered by one so that index target itself is checked. With only the end
        /// trimmed and every character in the table, the result is -1, so end becomes 0 and an
        /// empty string is returned.
        /// </summary>
        unsafe private int FindNotInTable(int pos, int target, int change, char[] table)
        {
            char* ptr = this.begin();
            if (change == -1)
            {
                ptr += pos;
                target--; // always compare with target in bounds.
            }
            while (pos != target)
            {
                int cTableMax = table.Length;
                int indTable = 0;
                for (; indTable < cTableMax; indTable++)
                {
                    if (*ptr == table[indTable])
                    {
                        break;
                    }
                }
                if (indTable == cTableMax) // no match found 
                {
                    return pos;
                }
                pos = pos + change;
                ptr = ptr + change;
            }
            return pos;
        }

        /// <summary>
        /// Two passes: the first counts matches to get the exact result length, and the second
        /// copies. Matches never overlap, because each search resumes just after the previous
        /// match. An oldValue longer than this string returns this same instance.
        /// </summary>
        unsafe public String Replace(String oldValue, String newValue)
        {
            // A null oldValue throws ArgumentNullException, an empty one throws ArgumentException,
            // and a null newValue is treated as "".
            if (oldValue == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            int cOldValue = oldValue.m_len;

            if (cOldValue == 0)
            {
                AppDomain.ThrowArgumentException();
            }
            if (cOldValue > m_len)
            {
                return this;
            }

            if (newValue == null)
            {
                newValue = "";
            }

            int cRest = m_len;  // remaining length of this string to look at

            int cStartMatch = IndexOfCaseSensitive(oldValue, 0, cRest);
            
            if (cStartMatch < 0)
            {
                return this;
            }

            int cchSuffix = cStartMatch;

            int cNew     = newValue.m_len;

            // newLength already includes the first replacement, and each further match found by
            // the loop below adds cNew - cOldValue. For "aXbXc" with "X" replaced by "YY", the
            // first match gives 5 - 1 + 2 = 6 and the second gives 7.
            int newLength = m_len - cOldValue + cNew;

            // pointer to in-place of the found substring
            cStartMatch += cOldValue;
            
            while (cStartMatch < cRest)
            {
                int cSrc = IndexOfCaseSensitive(oldValue, cStartMatch, cRest-cStartMatch);

                if (cSrc < 0)
                {
                    // no more occurrences so copy over them all.
                    break;
                }

                // A match was found at cSrc. Bump it past the previous match.
                cStartMatch = cSrc + cOldValue;

                newLength -= cOldValue;
                newLength += cNew;
            }
            
            // create the result's string
            if (newLength > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // The copy phase reuses the first match position, saved in cchSuffix, to copy the
            // untouched prefix in one memcpy.
            String result = GCInternal.Newstr((uint)newLength);
            char* dst = result.begin();
            char* src = this.begin();
            char* rpl = newValue.begin();
            
            // memcpy the substring prior from first occurrence            
            cStartMatch = cchSuffix;

            if (cStartMatch > 0)
            {
                GCInternal.memcpy(dst, src, (uint)(cStartMatch * sizeof(char)));
                dst += cStartMatch;
                src += cStartMatch;
                newLength -= cStartMatch;
                cRest = cRest - cStartMatch;
            }
            
            // memcpy the rest replacing the target substring
            while (true)
            {
                int cSrc = IndexOfCaseSensitive(oldValue, cStartMatch, cRest);

                int tempLength = cSrc - cStartMatch;
                if (cSrc < 0)
                {
                    tempLength = this.m_len - cStartMatch;
                }

                // Copy till cSrc (start of next old value)
                GCInternal.memcpy(dst, src, (uint)(tempLength * sizeof(char)));
                dst += tempLength;
                src += tempLength;
                cRest      -= tempLength;

                // If no more occurrences we're done...
                if (cSrc < 0)
                {
                    // After the final literal copy, every source character must have been
                    // consumed; any leftover count raises InvalidOperationException.
                    if (cRest != 0)
                    {
                        AppDomain.ThrowInvalidOperationException();
                    }
                    break;
                }
                
                // ... otherwise copy in the replace value...
                if (cNew > 0)
                {
                    GCInternal.memcpy(dst, rpl, (uint)(cNew * sizeof(char)));
                    dst  += cNew;
                }

                // ... and skip over the old value
                src  += cOldValue;
                cRest -= cOldValue;
                cStartMatch = cSrc + cOldValue;
            }
            return result;
        }

        /// <summary>
        /// Copy-on-write like ToLower: if oldChar never occurs, this instance is returned.
        /// Otherwise the prefix before the first occurrence is copied and the rest is written one
        /// character at a time with substitution. For "a.b.c" with '.' replaced by '/', "a" is
        /// copied and the result is "a/b/c".
        /// </summary>
        unsafe public String Replace(char oldChar, char newChar)
        {
            String result = this;
            int length = m_len;
            if (length > 0)
            {
                char* psz = begin();
                char* end = psz + length;
                int i = 0;
                for (char* curr = psz; curr < end; curr++)
                {
                    if (*curr == oldChar)
                    {
                        result = GCInternal.Newstr((uint)length);
                        char* dest = result.begin();
                        GCInternal.memcpy(dest, psz, (uint)(i * sizeof(char)));
                        dest += i;
                        while (curr < end)
                        {
                            if (*curr == oldChar)
                            {
                                *dest = newChar;
                            }
                            else
                            {
                                *dest = *curr;
                            }
                            curr++; dest++;
                        }
                        break;
                    }
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// Removes everything from startIndex to the end by passing m_len - startIndex as the
        /// count.
        /// </summary>
        public String Remove(int startIndex)
        {
            return Remove(startIndex, m_len - startIndex);
        }

        /// <summary>
        /// Validates that the range startIndex to startIndex + count lies inside the string, and a
        /// count of 0 returns this. Otherwise the prefix and suffix around the removed range are
        /// copied into a string of m_len - count characters. For "abcdef" with Remove(2, 3), the
        /// result is "ab" + "f".
        /// </summary>
        unsafe public String Remove(int startIndex, int count)
        {
            if (count < 0 || startIndex < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            int endIndex = startIndex + count;
            if (endIndex > m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (count == 0)
            {
                return this;
            }

            String result = GCInternal.Newstr((uint)(m_len - count));
            char* dest = result.begin();
            char* src = begin();
            if (startIndex > 0)
            {
                GCInternal.memcpy(dest, src, (uint)(startIndex * sizeof(char)));
                dest += startIndex;

            }
            if (endIndex < m_len)
            {
                GCInternal.memcpy(dest, src + endIndex, (uint)((m_len - endIndex) * sizeof(char)));
            }
            return result;
        }

        // To be stored in the cached args
        internal struct FormatReplacement
        {
            /// <summary>
            /// One record per placeholder. m_index selects the argument and m_align holds the
            /// signed width, 0 for none. m_pos is the offset, in the format copy with braces and
            /// indexes removed, where this item's format text after ':' begins, and m_formatlength
            /// counts that text, which is 0 when there is none.
            /// </summary>
            public UInt16 m_index;          // INDEX of format arg
            public UInt16 m_pos;            // OFFSET of START of formatstring
            public UInt16 m_formatlength;   // LENGTH of formatstring
            public Int16 m_align;           // Alignment requirement
        };

        /// <summary>
        /// Fixed-arity overloads pass a null args array and their own argument count, with the
        /// current culture as provider; FormatInternal then reads arguments only from arg0 through
        /// arg2.
        /// </summary>
        public static String Format(String format, object arg0)
        {
            if (format == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            return FormatInternal(CultureInfo.CurrentCulture, format, null, arg0, null, null, 1);
        }

        /// <summary>
        /// The params overloads pass args and 0; FormatInternal takes the real count from
        /// args.Length and copies the first three elements into its locals.
        /// </summary>
        public static String Format(String format, params object[] args)
        {
            if (format == null || args == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            return FormatInternal(CultureInfo.CurrentCulture, format, args, null, null, null, 0);
        }

        public static String Format(String format, object arg0, object arg1, object arg2)
        {
            if (format == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            return FormatInternal(CultureInfo.CurrentCulture, format, null, arg0, arg1, arg2, 3);
        }

        public static String Format(String format, object arg0, object arg1)
        {
            if (format == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            return FormatInternal(CultureInfo.CurrentCulture, format, null, arg0, arg1, null, 2);
        }

        /// <summary>
        /// Same as the overloads above, but the caller's provider is passed through to
        /// ReplacementToString in place of the current culture.
        /// </summary>
        public static String Format(IFormatProvider provider, String format, object arg0)
        {
            if (format == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            return FormatInternal(provider, format, null, arg0, null, null, 1);
        }

        public static String Format(IFormatProvider provider, String format, object arg0, object arg1)
        {
            if (format == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            return FormatInternal(provider, format, null, arg0, arg1, null, 2);
        }

        public static String Format(IFormatProvider provider, String format, object arg0, object arg1, object arg2)
        {
            if (format == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            return FormatInternal(provider, format, null, arg0, arg1, arg2, 3);
        }

        public static String Format(IFormatProvider provider, String format, params object[] args)
        {
            if (format == null || args == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            return FormatInternal(provider, format, args, null, null, null, 0);
        }

        [SkipBoundaryCheck]
        unsafe internal static string FormatInternal(IFormatProvider provider, string format, object[] args, object arg0 = null, object arg1 = null, object arg2 = null, int nFormatArgs = 0)
        {
            // allocate a stack buffer such that we avoid having to allocate an extra array on the heap.
            UShortBuffer256 pFormat2 = new UShortBuffer256();
            UShortBuffer256 pReplacement = new UShortBuffer256(); 

            // The brace-free copy of the format and the replacement records start in two stack
            // buffers, so short formats need no heap allocation for them.
            char* pSrc = (char*)(&pFormat2);
            FormatReplacement* pReplacements = (FormatReplacement*)(&pReplacement);
            FormatReplacement[] rgReplacements = null;
            String strFormat2 = null;

            // search the string for potential replacements.
            int format2Length = format.m_len;
            // Formats longer than 125 characters use a heap string of the format's length for the
            // copy instead. The copy never needs more room than that, because each input character
            // produces at most one output character.
            if (format2Length > 125)
            {
                strFormat2 = GCInternal.Newstr((uint)format2Length);
                pSrc = strFormat2.begin();
            }
            
            int nFormatArgsActual = nFormatArgs;
            // With an args array, the argument count comes from its length, and the first three
            // elements are copied into arg0 through arg2 so the lookups below can use locals.
            if (args != null)
            {
                nFormatArgsActual = args.Length;
                if (nFormatArgsActual > 0)
                {
                    arg0 = args[0];
                }
                if (nFormatArgsActual > 1)
                {
                    arg1 = args[1];
                }
                if (nFormatArgsActual > 2)
                {
                    arg2 = args[2];
                }
            }

            int format2LengthMax = format2Length;
            // The first parse has room for 30 records and returns the total number of
            // placeholders. Past 30 it stops advancing the record pointer, so later records
            // overwrite the last slot. A larger total leads to a heap array and a second parse
            // that stores every record.
            int nReplacements = ParseReplacements2(format, pSrc, pReplacements, 30, (uint)nFormatArgsActual, ref format2LengthMax);
            
            // check if we encountered replacements in the format string
            if (nReplacements > 30)
            {
                rgReplacements = new FormatReplacement[nReplacements];
                pReplacements = (FormatReplacement*)(rgReplacements.Begin());
                // reparse with this new buffer
                ParseReplacements2(format, pSrc, pReplacements, nReplacements, (uint)nFormatArgsActual, ref format2Length);
            }

            // replacements preparsed
            // now jump to specialized routine if only a few replacements.
            if (nReplacements <= 3)
            {
                // Up to three placeholders take the unrolled FormatReplace3 paths: the locals
                // version when there are at most three arguments, and the args-array version
                // otherwise.
                if (nFormatArgsActual <= 3)
                {
                    return FormatReplace3(provider, arg0, arg1, arg2, pSrc, pReplacements, nReplacements, format2LengthMax);
                }
                return FormatReplace3(provider, args, pSrc, pReplacements, nReplacements, format2LengthMax);
            }

            // The final length starts from the copy's length; each placeholder adds its formatted
            // length and subtracts its format text, which sits in the copy but not in the output.
            // For "Hi {0:X}!" with 255, the copy is "Hi X!" (5), "FF" adds 2 and the spec removes
            // 1, giving 6: "Hi FF!".
            int calclength = format2LengthMax;

            // Format each argument, remember how long the resulting string
            // is, and calc the length for the allocated string

            FormatReplacement* pReplacementOriginal = pReplacements;

            string[] replacements = new String[nReplacements];

            for (int i = 0; i < nReplacements; ++pReplacements, ++i)
            {
                object indexObject = arg0;
                int index = pReplacements->m_index;
                // Indexes 0 to 2 use the locals, and 3 or more read args directly. The parser
                // rejects any index at or beyond the argument count, and fixed-arity calls have at
                // most three arguments, so an index of 3 or more only occurs when args is present.
                if (index > 0)
                {
                    if (index == 1)
                    {
                        indexObject = arg1;
                    }
                    else if (index == 2)
                    {
                        indexObject = arg2;
                    }
                    else // index >= 3
                    {
                        indexObject = args[index];
                    }
                }

                string r = ReplacementToString(pReplacements, pSrc, indexObject, provider);
                
                calclength += r.m_len;
                calclength -= pReplacements->m_formatlength;

                replacements[i] = r;
            }

            // A result longer than MaxLength raises FormatException before the allocation.
            if (calclength > MaxLength)
            {
                AppDomain.ThrowFormatException();
            }

            // Allocate final target string and loop again to build it.
            string newStr = GCInternal.Newstr((uint)calclength);

            char* pResult = newStr.begin();
            char* pResultLimit = pResult + calclength;

            int lastFormat2Pos = 0;
            pReplacements = pReplacementOriginal;
            // The second pass walks the records in order; ReplacementAppend moves lastFormat2Pos
            // forward, so the literal text and formatted values come out in order.
            for (int i = 0; i < nReplacements; ++pReplacements, ++i)
            {
                string r = replacements[i];
                pResult = ReplacementAppend(pReplacements, r, pResult, pSrc, ref lastFormat2Pos);
            }

            // This copies the literal text after the last placeholder.
            int cRemainingChars = format2LengthMax - lastFormat2Pos;
            if (cRemainingChars > 0)
            {
                GCInternal.memcpy(pResult, pSrc + lastFormat2Pos, (uint)(cRemainingChars * sizeof(char)));
                pResult += cRemainingChars;
            }

            // The write pointer must land exactly at the computed end; any difference raises
            // ExecutionEngineException.
            if (pResult != pResultLimit)
            {
                AppDomain.ThrowExecutionEngineException();
            }

            if (cRemainingChars < 0)
            {
                AppDomain.ThrowExecutionEngineException();
            }
            
            return newStr;
        }

        /// <summary>
        /// Same two-phase algorithm as FormatInternal, unrolled for at most three placeholders
        /// whose arguments are in arg0 through arg2, so the formatted values live in r1 through r3
        /// instead of an array. With zero placeholders only the copy is emitted, so "{{x}}" becomes
        /// "{x}".
        /// </summary>
        unsafe private static string FormatReplace3(IFormatProvider provider, object arg0, object arg1, object arg2, char* pFormat2, FormatReplacement* pReplacements, int nReplacements, int format2Length)
        {
            string r1 = null;
            string r2 = null;
            string r3 = null;

            int calclength = format2Length;

            FormatReplacement* pReplacementOriginal = pReplacements;

            for (int i = 0; i < nReplacements; ++pReplacements, ++i)
            {
                object indexObject = arg0;
                int index = pReplacements->m_index;
                if (index > 0)
                {
                    if (index == 1)
                    {
                        indexObject = arg1;
                    }
                    else // index == 2
                    {
                        indexObject = arg2;
                    }
                }
                string r = ReplacementToString(pReplacements, pFormat2, indexObject, provider);

                calclength += r.m_len;
                calclength -= pReplacements->m_formatlength;

                if (i == 0)
                {
                    r1 = r;
                }
                else if (i == 1)
                {
                    r2 = r;
                }
                else
                {
                    r3 = r;
                }
            }

            if (calclength > MaxLength)
            {
                AppDomain.ThrowFormatException();
            }

            string newStr = GCInternal.Newstr((uint)calclength);

            char* pResult = newStr.begin();
            char* pResultLimit = pResult + calclength;

            int lastFormat2Pos = 0;

            if (nReplacements ==1)
            {
                pResult = ReplacementAppend(pReplacementOriginal, r1, pResult, pFormat2, ref lastFormat2Pos);
            }
            else if (nReplacements == 2)
            {
                pResult = ReplacementAppend(pReplacementOriginal, r1, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacementOriginal+1, r2, pResult, pFormat2, ref lastFormat2Pos);
            }
            else if (nReplacements == 3)
            {
                pResult = ReplacementAppend(pReplacementOriginal, r1, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacementOriginal+1, r2, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacementOriginal+2, r3, pResult, pFormat2, ref lastFormat2Pos);
            }

            int cRemainingChars = format2Length - lastFormat2Pos;
            if (cRemainingChars > 0)
            {
                GCInternal.memcpy(pResult, pFormat2 + lastFormat2Pos, (uint)(cRemainingChars * sizeof(char)));
                pResult += cRemainingChars;
            }

            if (pResult != pResultLimit)
            {
                AppDomain.ThrowExecutionEngineException();
            }

            if (cRemainingChars < 0)
            {
                AppDomain.ThrowExecutionEngineException();
            }
            
            return newStr;
        }

        /// <summary>
        /// Variant for at most three placeholders when the arguments exceed three: each placeholder
        /// reads args[m_index] directly. The length accounting and the final pointer checks are the
        /// same as in the locals version.
        /// </summary>
        unsafe private static string FormatReplace3(IFormatProvider provider, object[] args, char* pFormat2, FormatReplacement* pReplacements, int nReplacements, int format2Length)
        {
            string r1 = "";
            string r2 = "";
            string r3 = "";

            int calclength = format2Length;

            FormatReplacement* pReplacementOriginal = pReplacements;

            for (int i = 0; i < nReplacements; ++pReplacements, ++i)
            {
                int index = pReplacements->m_index;
                object indexObject = args[index];
                
                string r = ReplacementToString(pReplacements, pFormat2, indexObject, provider);

                calclength += r.m_len;
                calclength -= pReplacements->m_formatlength;

                if (i == 0)
                {
                    r1 = r;
                }
                else if (i == 1)
                {
                    r2 = r;
                }
                else
                {
                    r3 = r;
                }
            }

            if (calclength > MaxLength)
            {
                AppDomain.ThrowFormatException();
            }

            string newStr = GCInternal.Newstr((uint)calclength);

            char* pResult = newStr.begin();
            char* pResultLimit = pResult + calclength;

            int lastFormat2Pos = 0;

            if (nReplacements == 1)
            {
                pResult = ReplacementAppend(pReplacementOriginal, r1, pResult, pFormat2, ref lastFormat2Pos);
            }
            else if (nReplacements == 2)
            {
                pResult = ReplacementAppend(pReplacementOriginal, r1, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacementOriginal + 1, r2, pResult, pFormat2, ref lastFormat2Pos);
            }
            else if (nReplacements == 3)
            {
                pResult = ReplacementAppend(pReplacementOriginal, r1, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacementOriginal + 1, r2, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacementOriginal + 2, r3, pResult, pFormat2, ref lastFormat2Pos);
            }

            int cRemainingChars = format2Length - lastFormat2Pos;
            if (cRemainingChars > 0)
            {
                GCInternal.memcpy(pResult, pFormat2 + lastFormat2Pos, (uint)(cRemainingChars * sizeof(char)));
                pResult += cRemainingChars;
            }

            if (pResult != pResultLimit)
            {
                AppDomain.ThrowExecutionEngineException();
            }

            if (cRemainingChars < 0)
            {
                AppDomain.ThrowExecutionEngineException();
            }
            
            return newStr;
        }

        /// <summary>
        /// Raises FormatException; the position argument passed by callers does not appear in the
        /// exception.
        /// </summary>
        private static void ParseFormatException(int formatpos)
        {
            AppDomain.ThrowFormatException();
        }

        /// <summary>
        /// Copies format into pFormat2 without braces or item headers, and records each item. A
        /// doubled brace emits a single brace. '{' starts an item: the decimal index must be below
        /// argsLength, and ',' adds an alignment that must lie strictly inside the Int16 range. For
        /// "A{0,5:D2}B", the copy is "AD2B" and the record has m_pos 1 and m_formatlength 2.
        /// </summary>
        unsafe static int ParseReplacements2(String format1, char* pFormat2, FormatReplacement* pReplacements,
                               int replacementsLength, uint argsLength, ref int format2Length)
        {
            char* pInFmt = format1.begin();
            char* pFmtLimit = pInFmt + format1.m_len;
            
            char* pOutFmt = pFormat2;
            FormatReplacement* pRep = pReplacements;

            bool fOpenReplacement = false;
            int replacements = 0;
            for (char* pScan = pInFmt; pScan < pFmtLimit; pScan++)
            {
                char c = *pScan;
                
                if (c == '{')
                {
			        if (pScan[1] == '{' && pScan+1 < pFmtLimit) {
				        *pOutFmt++ = '{';
				        pScan += 1;
			        }
			        else {
				        // must be start of indexed format string
				        if (fOpenReplacement)
					        ParseFormatException((int)(pScan - pInFmt));
				        replacements++;

				        // skip the '{'
				        pScan += 1;
				        fOpenReplacement = true;

				        // format the index (even if format is wrong the index may be used)
				        uint index = argsLength;
				        int align = 0;
				        pScan = NumberFormatter.ParseDecimal(pScan, ref index);
				        if (index >= argsLength)
					        ParseFormatException((int)(pScan - pInFmt));		    
			            
			            while (*pScan == ' ') pScan++;    // skip spaces
			            
				        if (*pScan == ',') {
					        // alignment information
					        pScan = pScan + 1;
					        while (*pScan == ' ') pScan++;

					        align = Int16.MaxValue;
					        pScan = NumberFormatter.ParseDecimal(pScan, ref align);
					        if (align <= Int16.MinValue || align >= Int16.MaxValue)
						        ParseFormatException((int)(pScan - pInFmt));		    
				            while (*pScan == ' ') pScan++;    // skip spaces
			            }

                        // record position of replacement in output string
                        pRep->m_pos = (UInt16)(pOutFmt - pFormat2);
                        pRep->m_index = (UInt16)index;
                        pRep->m_align = (Int16)align;
                        pRep->m_formatlength = 0;

				        // At ':', the loop's increment steps past the colon, and the format text
				        // is then copied into the output by the plain character branch until the
				        // closing brace records its length.
				        if (*pScan == ':') {
					        // format string present	
					        continue;	// leaves pScan at the ':'
				        }
				        else if (*pScan != '}') {
					        ParseFormatException((int)(pScan - pInFmt));
				        }
				        
				        // no format string, just leave pScan on the '}' and fall thru to:    
				        fOpenReplacement = false;			        

                        // Without format text, the '}' is consumed here: the record keeps a length
                        // of 0 and the loop's increment skips the brace.
                        if (replacements < replacementsLength) 
					        pRep++;						
			        }
		        }
		        else if (c == '}') {
			        if (pScan[1] == '}' && pScan+1 < pFmtLimit) {
				        *pOutFmt++ = '}';
				        pScan += 1;
			        }
			        else {
				        // matches a '}' (or might be becoming one)
				        if (!fOpenReplacement) ParseFormatException((int)(pScan - pInFmt));
				        // leave pScan pointing at '}'
				        fOpenReplacement = false;
				        int format2Len = (int)(pOutFmt - pFormat2);
				        pRep->m_formatlength = (UInt16)(format2Len - pRep->m_pos);

                        // only count them up to our replacement storage.
                        if (replacements < replacementsLength)
                        {
					        // we can only replace up to a max of storage in our cache arguments.
					        pRep++;													
				        }
			        }
		        }
		        else {
			        *pOutFmt++ = (char)c;
		        }
	        }
	        // An item still open when the input ends raises FormatException.
	        if (fOpenReplacement)
		        ParseFormatException(format1.Length);
	        format2Length = (int)(pOutFmt - pFormat2);
	        return replacements;
        }

        /// <summary>
        /// Produces the same copy and records as ParseReplacements2, but checks that a next
        /// character exists before testing for doubled braces. An error records its position and
        /// stops the scan, with one FormatException raised at the end. A stray single brace outside
        /// an item is also an error.
        /// </summary>
        unsafe private static int ParseReplacements1(String format1, char* pFormat2, FormatReplacement* pReplacements,
                               int replacementsLength, uint argsLength, ref int format2Length)
        {
            char* pInFmt = format1.begin();
            int cchInFmt = format1.m_len;

            char* pFmtLimit = pInFmt + cchInFmt;
            
            char* pOutFmt = pFormat2;
            FormatReplacement* pRep = pReplacements;

            bool fOpenReplacement = false;
            int fErrorAt = -1;
            int replacements = 0;

            for (char* pScan = pInFmt; pScan < pFmtLimit; pScan++)
            {
                if (pScan + 1 < pFmtLimit) 
                {
                    char cNext = *(pScan + 1);                    
                    if (*pScan == '{' && cNext == '{')
                    {
                        *pOutFmt++ = '{';
                        pScan += 1;
                        continue;
                    }
                    if (*pScan == '}' && cNext == '}')
                    {
                        *pOutFmt++ = '}';
                        pScan += 1;
                        continue;
                    }
                }

                if (!fOpenReplacement && *pScan == '{') 
                {
                    replacements++;

                    // skip the '{'
                    pScan += 1;
                    fOpenReplacement = true;

                    // format the index (even if format is wrong the index may be used)
                    uint index = argsLength;
                    int align = 0;

                    pScan = NumberFormatter.ParseDecimal(pScan, ref index);
                    if (index >= argsLength) {
                        fErrorAt = (int)(pScan - pInFmt);
                        break;
                    }

                    while (*pScan == ' ') pScan++;    // skip spaces

                    if (*pScan == ',') {
                        // alignment information
                        pScan = pScan + 1;
                        while (*pScan == ' ') pScan++;

                        align = Int16.MaxValue;
                        pScan = NumberFormatter.ParseDecimal(pScan, ref align);
                        if (align <= Int16.MinValue || align >= Int16.MaxValue) {
                            fErrorAt = (int)(pScan - pInFmt);
                            break;
                        }

                        while (*pScan == ' ') pScan++;    // skip spaces
                    }

                    pRep->m_pos = (UInt16)(pOutFmt - pFormat2);
                    pRep->m_index = (UInt16)index;
                    pRep->m_align = (Int16)align;
                    pRep->m_formatlength = 0;
                    
                    if (*pScan == ':')
                        continue; // the format string follows the ':'
                    
                    if (*pScan != '}')
                    {
                        fErrorAt = (int)(pScan - pInFmt);
                        break;
                    }

                    // no format string, just extra '}' and fall thru to:                    
                }

                if (fOpenReplacement && *pScan == '}')
                {
                    fOpenReplacement = false;
                    int format2Len = (int)(pOutFmt - pFormat2);
                    pRep->m_formatlength = (UInt16)(format2Len - pRep->m_pos);

                    if (replacements < replacementsLength)
                    {
                        pRep++;
                    }
                    continue;
                }

                if (*pScan == '{' || *pScan == '}')
                {
                    fErrorAt = (int)(pScan - pInFmt);
                    break;
                }

                *pOutFmt++ = *pScan;
            }

            // The non-short-circuit | evaluates both flags; either a recorded error position or an
            // item left open raises FormatException.
            if (fErrorAt >= 0 | fOpenReplacement)
            {
                AppDomain.ThrowFormatException();
            }

            format2Length = (int)(pOutFmt - pFormat2);
            return replacements;
        }

        /// <summary>
        /// The format text is taken from the copy at m_pos. Single-character specs D, X, x, G, E
        /// and e reuse literals, and other text is copied into a new string. A null argument
        /// formats as "", but alignment still applies. An ICustomFormatter provider takes
        /// precedence, then IFormattable with the spec and provider, and otherwise plain ToString
        /// is used.
        /// </summary>
        unsafe private static string ReplacementToString(FormatReplacement* pReplacement, char* pFormat2, object indexObject, IFormatProvider provider)
        {
            string format = null;
            string result = null;

            // Format the argument. 
            if (pReplacement->m_formatlength > 0)
            {
                pFormat2 += pReplacement->m_pos;
                if (pReplacement->m_formatlength == 1)
                {
                    char c = (char)pFormat2[0];
                    
                    if (c == 'D') format = "D";
                    else if (c == 'X') format = "X";
                    else if (c == 'x') format = "x";
                    else if (c == 'G') format = "G";
                    else if (c == 'E') format = "E";
                    else if (c == 'e') format = "e";
                    else
                    {
                        format = GCInternal.Newstr(1);
                        *(char*)format.begin() = c;
                    }
                }
                else
                {
                    format = GCInternal.Newstr((uint)pReplacement->m_formatlength);
                    GCInternal.memcpy(format.begin(), pFormat2, (uint)(pReplacement->m_formatlength * sizeof(char)));
                }
            }
            
            
            if (indexObject != null) {
                ICustomFormatter custFormatter = provider as ICustomFormatter;
                if (custFormatter != null)
                {
                    result = custFormatter.Format(format, indexObject, provider);
                }
                else
                {
                    IFormattable formatObj = indexObject as IFormattable;
                    if (formatObj != null)
                    {
                        result = formatObj.ToString(format, provider);
                    }
                    else
                    {
                        // The object does not implement IFormattable.  Just call its ToString()
                        result = indexObject.ToString();
                    }
                }
            } else {
                result = "";
            }

            if (pReplacement->m_align != 0)
            {
                // Alignment was requested. Pad the result
                result = AlignString(result, pReplacement->m_align);
            }

            return result;
        }

        /// <summary>
        /// Copies the literal text between lastFormat2Pos and this item's m_pos, skips the item's
        /// format text, then appends the formatted value. For copy "AD2B" with m_pos 1, length 2
        /// and value "   07", "A" is copied, lastFormat2Pos becomes 3, and "   07" follows. The
        /// caller later appends "B".
        /// </summary>
        unsafe static private char* ReplacementAppend(FormatReplacement* pReplacement, string append, char* pResult, char* pFormat2, ref int lastFormat2Pos)
        {
            int cLiteralChars = pReplacement->m_pos - lastFormat2Pos;

            if (cLiteralChars > 0)
            {
                GCInternal.memcpy(pResult, (pFormat2 + lastFormat2Pos), (uint)(cLiteralChars * sizeof(char)));
                pResult += cLiteralChars;
                lastFormat2Pos = lastFormat2Pos + cLiteralChars;
            }
            lastFormat2Pos = lastFormat2Pos + pReplacement->m_formatlength;

            {
                char* src = append.begin();
                GCInternal.memcpy(pResult, src, (uint)(append.m_len * sizeof(char)));
                pResult += append.m_len;
            }

            return pResult;
        }

        /// <summary>
        /// A negative align means left alignment with padding on the right. A width no larger than
        /// the text returns src unchanged. Otherwise the result starts as align spaces and the text
        /// is copied to the front or the end. For "ab", 5 gives "   ab" and -5 gives "ab   ".
        /// </summary>
        unsafe private static String AlignString(String src, int align)
        {
            int strLen = src.m_len;
            bool leftAlign = false;

            if (align < 0)
            {
                align = -align;
                leftAlign = true;
            }
            if (align <= strLen)
            {
                return src;
            }

            String newStr = new String(' ', align);
            char* srcPtr = src.begin();
            char* dstPtr = newStr.begin();
            if (leftAlign)
            {
                GCInternal.memcpy(dstPtr, srcPtr, (uint)(strLen * sizeof(char)));
            }
            else
            {
                int destIndex = align - strLen;
                GCInternal.memcpy(dstPtr + destIndex, srcPtr, (uint)(strLen * sizeof(char)));
            }
            return newStr;
        }

        /// <summary>
        /// Checks that the source range sourceIndex to sourceIndex + count lies inside this string
        /// and that the destination slot fits the array, then copies raw bytes into the pinned
        /// array. For "hello" with sourceIndex 1, destinationIndex 0 and count 3, the array
        /// receives "ell".
        /// </summary>
        unsafe public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count)
        {
            if (destination == null)
            {
                throw new ArgumentNullException();
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (sourceIndex < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (count > (Length - sourceIndex))
            {
                throw new ArgumentOutOfRangeException();
            }
            if (destinationIndex > (destination.Length - count) || (destinationIndex < 0))
            {
                throw new ArgumentOutOfRangeException();
            }
            
            fixed (char* dst = destination)
            {
                char* src = this.begin();
                GCInternal.memcpy(dst + destinationIndex, src + sourceIndex,
                    (uint)(count * sizeof(char)));
            }
        }

        /// <summary>
        /// Pads with spaces on the right up to totalWidth characters.
        /// </summary>
        public String PadRight(int totalWidth)
        {
            return PadRight(totalWidth, ' ');
        }

        /// <summary>
        /// A totalWidth no larger than the current length returns this instance. Otherwise the text
        /// is copied and the tail is filled with paddingChar: "ab".PadRight(4, '.') gives "ab..".
        /// Widths above MaxLength or below 0 throw.
        /// </summary>
        [SkipLocalRoot]
        unsafe public String PadRight(int totalWidth, Char paddingChar)
        {
            if (totalWidth < 0 || totalWidth > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (totalWidth <= m_len)
            {
                return this;
            }

            String result = GCInternal.Newstr((uint)totalWidth);
            char* dest = result.begin();
            GCInternal.memcpy(dest, begin(), (uint)(m_len * sizeof(char)));
            GCInternal.CharInit(dest+m_len, totalWidth - m_len, paddingChar);
            return result;
        }

        public String PadLeft(int totalWidth)
        {
            return PadLeft(totalWidth, ' ');
        }

        /// <summary>
        /// Same rules as PadRight, but the padding goes first: CharInit fills totalWidth - m_len
        /// characters, and the text is copied after them. "ab".PadLeft(4, '.') gives "..ab".
        /// </summary>
        [SkipLocalRoot]
        unsafe public String PadLeft(int totalWidth, Char paddingChar)
        {
            if (totalWidth < 0 || totalWidth > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (totalWidth <= m_len)
            {
                return this;
            }

            String result = GCInternal.Newstr((uint)totalWidth);
            char* dest = result.begin();

            int cPadding = totalWidth - m_len;
            GCInternal.CharInit(dest, cPadding, paddingChar);
            GCInternal.memcpy(dest+cPadding, begin(), (uint)(m_len*sizeof(char)));

            return result;
        }

        /// <summary>
        /// Starts at the last character and covers the whole string; an empty string returns -1
        /// inside the three-argument overload before any range check.
        /// </summary>
        public int LastIndexOfAny(char[] anyOf)
        {
            return LastIndexOfAny(anyOf, m_len - 1, m_len);
        }

        public int LastIndexOfAny(char[] anyOf, int startIndex)
        {
            return LastIndexOfAny(anyOf, startIndex, startIndex + 1);
        }

        /// <summary>
        /// An empty string gives -1. Otherwise startIndex must be a valid index and startIndex -
        /// count + 1 must not be negative. The scan moves down from startIndex over count
        /// characters and returns the first index holding any anyOf character. For "a.b,c" with
        /// {'.', ','}, startIndex 4 and count 5, index 3 (',') is returned.
        /// </summary>
        unsafe public int LastIndexOfAny(char[] anyOf, int startIndex, int count)
        {
            if (anyOf == null)
            {
                throw new ArgumentNullException();
            }
            if (m_len == 0)
            {
                return -1;
            }
            if (count < 0 || startIndex < 0 || startIndex >= m_len)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (startIndex - count + 1 < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            char* ptr = this.begin();
            int cntAnyOf = anyOf.Length;

            // Scan downwards from startIndex over count characters.
            for (int i = startIndex - count, j = startIndex; j > i; j--)
            {
                char chRetrieve = ptr[j];
                for (int k = 0; k < cntAnyOf; k++)
                {
                    if (chRetrieve == anyOf[k])
                    {
                        return j;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// A null value throws, and startIndex may equal m_len to append. An empty value returns
        /// this. Otherwise the prefix, value and suffix are copied into one new string:
        /// "abef".Insert(2, "cd") gives "abcdef".
        /// </summary>
        unsafe public String Insert(int startIndex, String value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            if (startIndex < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (startIndex > this.m_len)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (IsNullOrEmpty(value))
            {
                return this;
            }

            int newLength = value.Length;
            int insertedLength = m_len + newLength;
            if (insertedLength > MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            String result = GCInternal.Newstr((uint)insertedLength);
            char* dest = result.begin();
            char* src = begin();
            char* valueStr = value.begin();
            if (startIndex > 0)
            {
                GCInternal.memcpy(dest, src, (uint)(startIndex * sizeof(char)));

            }
            GCInternal.memcpy(dest + startIndex, valueStr, (uint)(newLength * sizeof(char)));
            if (startIndex < m_len)
            {
                GCInternal.memcpy(dest + startIndex + newLength, src + startIndex,
                    (uint)((m_len - startIndex) * sizeof(char)));
            }
            return result;
        }

        /// <summary>
        /// Computes hash * 31 + c for each character, written as (hash &lt;&lt; 5) - hash, which
        /// wraps silently on overflow. For "ab": 97, then 97 * 31 + 98 = 3105. The empty string
        /// hashes to 0. Equal contents always produce equal hashes.
        /// </summary>
        public override unsafe int GetHashCode()
        {
            int hash = 0;
            fixed (ushort* pThis = &this.m_len)
            {
                char* src = (char*)(pThis + 1);
                char* end = src + this.m_len;
                while (src < end)
                {
                    hash = ((hash << 5) - hash) + (int)(*src);
                    src++;
                }
            }
            return hash;
        }

        /// <summary>
        /// Uses the same formula on upper-cased characters, so "ab" and "AB" both hash to 65 * 31 +
        /// 66 = 2081.
        /// </summary>
        unsafe internal int GetCaseInsensitiveHashCode()
        {
            int hash = 0;
            fixed (ushort* pThis = &this.m_len)
            {
                char* src = (char*)(pThis + 1);
                char* end = src + this.m_len;
                while (src < end)
                {
                    hash = ((hash << 5) - hash) + (int)Char.ToUpper(*src);
                    src++;
                }
            }
            return hash;
        }

        public TypeCode GetTypeCode()
        {
            return TypeCode.String;
        }

        public CharEnumerator GetEnumerator()
        {
            // Each call returns a new CharEnumerator over this string; the explicit interface
            // versions below hand out the same enumerator type.
            return new CharEnumerator(this);
        }

        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            // The numeric IConvertible members here and below pass this string and the provider on
            // to the matching Convert method.
            return Convert.ToByte(this, provider);
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            // Returns the first character; an empty string raises IndexOutOfRangeException through
            // the indexer.
            return this[0];
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            return DateTime.Parse(this);
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(this, provider);
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(this, provider);
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(this, provider);
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(this, provider);
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(this, provider);
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(this, provider);
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            return this;
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(this, provider);
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(this, provider);
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(this, provider);
        }

        public Object Clone()
        {
            // Returns a new copy through Copy, not this instance.
            return String.Copy(this);
        }

        System.Collections.Generic.IEnumerator<char> IEnumerable<char>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // MODIFIED:
        // * The following routines are not in the BCL.
        unsafe internal static string ConcatDottedAscii(byte* src1, int length1, byte* src2, int length2)
        {
            // The result has both parts plus one character for the dot. Each byte is widened to
            // one character. Byte strings "ab" and "cd" produce "ab.cd", with a length of 5.
            uint result = (uint)(length1 + length2 + 1/*dot*/);
            if (result > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String s = GCInternal.Newstr(result);
            char* dst = s.begin();
            GCInternal.charinit(dst, (sbyte*)src1, length1);
            dst += length1;

            *dst++ = '.';
            GCInternal.charinit(dst, (sbyte*)src2, length2);

            return s;
        }

        unsafe internal static string ConcatDotted(byte* src1, int length1, byte* src2, int length2, Encoding encoding)
        {
            // Each side is measured in characters with the given encoding before allocation, then
            // decoded straight into the new string on either side of the dot; the byte lengths and
            // character counts can differ.
            int charCount1 = encoding.GetCharCount(src1, length1);
            int charCount2 = encoding.GetCharCount(src2, length2);

            uint result = (uint)(charCount1 + charCount2 + 1/*dot*/);
            if (result > MaxLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String s = GCInternal.Newstr(result);
            char* dst = s.begin();
            encoding.GetChars(src1, length1, dst, charCount1);
            dst += charCount1;

            *dst++ = '.';
            encoding.GetChars(src2, length2, dst, charCount2); // append some bytes, which we can't assume are ascii.

            return s;
        }

        [SkipBoundaryCheck]
        unsafe internal byte[] ToAnsi()
        {
            // The array gets one extra slot for a NUL terminator, and each character is truncated
            // to its low byte. Afterward the array's recorded length is set to len, so "hi" gives
            // bytes 'h', 'i', 0 with a reported length of 2.
            int len = m_len;
            byte[] ansiData = new byte[len + 1];

            fixed (ushort* pThis = &this.m_len)
            {
                char* src = (char*)(pThis + 1);                
                for (int i = 0; i < len; i++)
                {
                    ansiData[i] = (byte)*src;
                    src = src + 1;
                }
                ansiData[len] = (byte)'\0';
                ansiData.m_length = (void*)len; // don't count the null terminator;
            }           
            return ansiData;
        }

        /// <summary>
        /// Returns false at the first character above 127; an empty string returns true.
        /// </summary>
        unsafe internal bool IsAnsi()
        {
            int cnt = m_len;
            char* pSrc = this.begin();
            for (int i = 0; i < cnt; i++)
            {
                int c = *pSrc++;
                if (c > 127)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the first cDelimiter that is not doubled, skipping each doubled pair by searching
        /// again two places further on. For "a}}b}" with '}', position 1 is followed by '}', so the
        /// search restarts at 3 and finds 4. 4 is the last index, so it is returned.
        /// </summary>
        private static int GetFormatDelimiter(String format, char cDelimiter, int iStartPos)
        {
            int pos = format.IndexOf(cDelimiter, iStartPos);
            // skip doubled delimiters
            for (; pos >= 0 && pos < format.Length - 1; pos = format.IndexOf(cDelimiter, pos + 2))
            {
                if (format[pos + 1] != cDelimiter)
                {
                    break;
                }
            }
            return pos;
        }

        /// <summary>
        /// Splits a placeholder body of the form index, then optional ",align", then optional
        /// ":format". For "1,-5:X2" this gives index 1, align "-5" and format "X2". With no ':',
        /// the format defaults to "G", and with no ',', strAlign is null. Indexes are parsed with
        /// the invariant culture.
        /// </summary>
        internal static void ParsePlaceholder(String strFormatItem, out int iIndex, out String strAlign, out String strFormat)
        {
            int alignPos = strFormatItem.IndexOf(',');
            int formatPos = strFormatItem.IndexOf(':');

            if (alignPos >= 0 && formatPos >= 0)
            {
                if (alignPos < formatPos)
                {
                    iIndex = Int32.Parse(strFormatItem.Substring(0, alignPos), CultureInfo.InvariantCulture);
                    strAlign = strFormatItem.Substring(alignPos + 1, formatPos - alignPos - 1);
                    strFormat = strFormatItem.Substring(formatPos + 1);
                    return;
                }
                iIndex = Int32.Parse(strFormatItem.Substring(0, formatPos), CultureInfo.InvariantCulture);
                strFormat = strFormatItem.Substring(formatPos + 1, alignPos - formatPos);
                strAlign = strFormatItem.Substring(alignPos + 1);
                return;
            }

            if (formatPos >= 0)
            {
                iIndex = Int32.Parse(strFormatItem.Substring(0, formatPos), CultureInfo.InvariantCulture);
                strAlign = null;
                strFormat = strFormatItem.Substring(formatPos + 1);
                return;
            }

            if (alignPos >= 0)
            {
                iIndex = Int32.Parse(strFormatItem.Substring(0, alignPos), CultureInfo.InvariantCulture);
                strFormat = "G";
                strAlign = strFormatItem.Substring(alignPos + 1);
                return;
            }

            iIndex = Int32.Parse(strFormatItem, CultureInfo.InvariantCulture);
            strAlign = null;
            strFormat = "G";
        }

        /// <summary>
        /// An empty item raises FormatException, and parse errors are rewrapped as FormatException
        /// with the original as the inner exception. An index outside args also throws. A null
        /// argument gives Empty and skips alignment. A positive width pads on the left and a
        /// negative one on the right, so "0,4" with 7 gives "   7".
        /// </summary>
        private static String HandleFormat(IFormatProvider provider, String strFormatItem, object[] args)
        {
            String result = null;

            if (strFormatItem == null || strFormatItem.Length == 0)
            {
                throw new FormatException();
            }

            int index = 0;
            String format = null;
            String align = null;

            try
            {
                ParsePlaceholder(strFormatItem, out index, out align, out format);
            }
            catch (Exception e)
            {
                throw new FormatException(e.Message, e);
            }

            if (index >= 0 && index < args.Length)
            {
                if (args[index] == null)
                {
                    result = Empty;
                }
                else
                {
                    ICustomFormatter custFormatter = provider as ICustomFormatter;
                    if (custFormatter != null)
                    {
                        result = custFormatter.Format(format, args[index], provider);
                    }
                    else
                    {
                        IFormattable formatObj = args[index] as IFormattable;
                        if (formatObj != null)
                        {
                            result = formatObj.ToString(format, provider);
                        }
                        else
                        {
                            result = args[index].ToString();
                        }
                    }

                    if (align != null)
                    {
                        int width = Int32.Parse(align, CultureInfo.InvariantCulture);
                        if (width >= 0)
                        {
                            if (width > result.Length)
                            {
                                result = result.PadLeft(width, ' ');
                            }
                        }
                        else
                        {
                            width = -width;
                            if (width > result.Length)
                            {
                                result = result.PadRight(width, ' ');
                            }
                        }
                    }
                }
            }
            else
            {
                throw new FormatException();
            }

            return result;
        }
    }
}

/*
 * Implements the runtime's string type as an object that stores a 16-bit length and its UTF-16
 * characters inline, starting at m_first. Creation, concatenation, padding, replacing and
 * formatting first compute the exact result length and check it against UInt16.MaxValue. They then
 * ask GCInternal.Newstr for a result of that size and fill it through begin() with memcpy or
 * per-char loops. Searching, comparing, trimming and splitting walk raw char pointers over the
 * inline data; ignore-case variants lower or upper case a copy and then reuse the ordinal code.
 * String.Format is a two-pass pipeline: ParseReplacements2 builds a brace-free copy of the format
 * plus FormatReplacement records, ReplacementToString renders each argument, and ReplacementAppend
 * stitches literal runs and rendered values into a result of precomputed length.
 */
namespace System
{
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using Eclr.Internal;

    public sealed partial class String : IComparable, IConvertible, ICloneable, IComparable<String>, IEquatable<String>, IEnumerable<char>
    {
        /// <summary>
        /// Assigned once in the static constructor from GCInternal.EmptyString, the same object
        /// several methods below return directly for null or empty input.
        /// </summary>
        public static readonly String Empty;

        private ushort m_cap;
        /// <summary>
        /// Length in UTF-16 code units. As a ushort it caps every string at 65535 chars, which is
        /// why each allocating path compares its computed length against UInt16.MaxValue before
        /// calling Newstr.
        /// </summary>
        internal ushort m_len;
        /// <summary>
        /// First char of the inline character data. The indexer and GetCaseInsensitiveHashCode take
        /// its address and index past it, so chars 1 through m_len - 1 are read from the memory
        /// directly after this field.
        /// </summary>
        internal ushort m_first;

        static String()
        {
            Empty = GCInternal.EmptyString;
        }

        /// <summary>
        /// The body only throws NotSupportedException; the static Create with the same parameter
        /// list below holds the logic that builds a string of count copies of c.
        /// </summary>
        public String(char c,
                      int  count )
        {
            throw new NotSupportedException();
        }

        [SkipLocalRoot]
        private static unsafe String Create( char c,
                                             int  count )
        {
            // Casting to uint folds negative counts into huge values, so this single test rejects
            // both a negative count and one above 65535; for example -1 becomes 4294967295 and
            // throws.
            if( (uint)count > UInt16.MaxValue )
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // The string is allocated at its final length first, then CharInit writes c into each
            // of its count slots through the raw char buffer.
            var str = GCInternal.Newstr( (uint)count );

            GCInternal.CharInit( GCInternal.charbuffer( str ), count, c );

            return str;
        }

        /// <summary>
        /// Throws NotSupportedException; the matching static Create(char[]) holds the copying
        /// logic.
        /// </summary>
        public String(char[] c)
        {
            throw new NotSupportedException();
        }

        [SkipLocalRoot]
        private static unsafe String Create(char[] c)
        {
            // A null array yields the shared empty string rather than an exception.
            if( c == null )
            {
                return GCInternal.EmptyString;
            }

            int len = c.Length;

            if( len > UInt16.MaxValue )
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Copies all len chars from the array's first element into a new string of the same
            // length.
            return GCInternal.Newstr( (char*)c.Begin(), (uint)len );
        }

        /// <summary>
        /// Throws NotSupportedException; Create(char[], int, int) below performs the bounded copy.
        /// </summary>
        public String(char[] c,
                      int startIndex,
                      int count)
        {
            throw new NotSupportedException();
        }

        [SkipLocalRoot]
        private static unsafe String Create(char[] c,
                                            int startIndex,
                                            int count)
        {
            if( c == null )
            {
                return GCInternal.EmptyString;
            }

            // Rejects a range that would end past the array, e.g. length 10, startIndex 4, count 7
            // gives 11 > 10 and throws; the uint cast also turns a negative count into a value
            // above 65535.
            if( (c.Length < (count + startIndex)) ||
                (UInt16.MaxValue < (uint)count  )  )
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Because the pointer is char*, adding startIndex advances by chars, not bytes.
            return GCInternal.Newstr( (char*)c.Begin() + startIndex, (uint)count );
        }

        /// <summary>
        /// Throws NotSupportedException; the pointer-based static Create below holds the copying
        /// logic.
        /// </summary>
        public unsafe String(char* value,
                             int   startIndex,
                             int   count)
        {
            throw new NotSupportedException();
        }

        [SkipLocalRoot]
        private static unsafe String Create(char* c,
                                            int   startIndex,
                                            int   count)
        {
            // A null pointer yields the shared empty string instead of throwing.
            if( c == null )
            {
                return GCInternal.EmptyString;
            }

            if( (uint)count > UInt16.MaxValue )
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // No length is known for the memory behind c, so the caller must guarantee count
            // readable chars starting at c + startIndex.
            return GCInternal.Newstr( c + startIndex, (uint)count );
        }

        /// <summary>
        /// Throws NotSupportedException; Create(sbyte*) holds the logic for zero-terminated byte
        /// input.
        /// </summary>
        public unsafe String(sbyte* value)
        {
            throw new NotSupportedException();
        }

        [SkipLocalRoot]
        internal static unsafe string Create( sbyte* value )
        {
            // Unlike the char* overload, a null byte pointer raises NullReferenceException instead
            // of producing an empty string.
            if( value == null ) AppDomain.ThrowNullReferenceException();

            // One scan both measures the zero-terminated input and records whether any byte has
            // its high bit set; casting to byte first makes a negative sbyte such as -56 read as
            // 200, which counts as non-ANSI.
            int  len      = 0;
            bool fAllAnsi = true;

            for( var p = value; *p != 0; p++ )
            {
                if( (byte)*p > 127 )
                {
                    fAllAnsi = false;
                }

                len++;
            }

            // With only 7-bit bytes each byte maps to exactly one char, so NewAnsi can build the
            // string from len bytes directly; otherwise the bytes are decoded as UTF-8, where a
            // multi-byte sequence yields fewer chars than bytes.
            if( fAllAnsi )
            {
                return GCInternal.NewAnsi( value, (uint)len );
            }
            else
            {
                return Create( value, 0, len, Encoding.UTF8 );
            }
        }

        /// <summary>
        /// Decodes exactly length bytes as UTF-8 from offset 0 without scanning for a terminator,
        /// so zero bytes inside the range are decoded too.
        /// </summary>
        internal static unsafe string CreateUtf8( sbyte* value ,
                                                  int    length)
        {
            return Create( value, 0, length, Encoding.UTF8 );
        }

        /// <summary>
        /// Throws NotSupportedException; the static Create with the same parameters forwards with
        /// no encoding.
        /// </summary>
        public unsafe String(sbyte* value ,
                             int    startIndex ,
                             int    length)
        {
            throw new NotSupportedException();
        }

        [SkipLocalRoot]
        private static unsafe String Create( sbyte* value      ,
                                             int    startIndex ,
                                             int    length     )
        {
            // A null encoding selects the branch of the four-argument Create that sizes the result
            // at one char per byte and fills it with strinit instead of decoding.
            return Create( value, startIndex, length, null );
        }

        /// <summary>
        /// Throws NotSupportedException; the static Create with the same parameters performs the
        /// conversion.
        /// </summary>
        public unsafe String(sbyte*   input    ,
                             int      index    ,
                             int      count    ,
                             Encoding encoding )
        {
            throw new NotSupportedException();
        }

        [SkipLocalRoot]
        internal static unsafe string Create( sbyte*   input    ,
                                              int      index    ,
                                              int      count    ,
                                              Encoding encoding )
        {
            if( input == null )
            {
                AppDomain.ThrowArgumentNullException();
            }

            // Only the byte count is bounded here; a negative index or count is rejected before
            // any pointer arithmetic happens.
            if( index < 0 || count < 0 || count > UInt16.MaxValue )
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // From here on input points at the first byte to convert, so the calls below all work
            // from offset zero.
            input += index;

            String result = null;

            if( encoding != null )
            {
                // Two passes over the bytes: GetCharCount sizes the result exactly, then GetChars
                // decodes straight into the new string's buffer, so no temporary char array is
                // needed.
                var len = encoding.GetCharCount( (byte*)input, count );

                result = GCInternal.Newstr( (uint)len );

                var dst = GCInternal.charbuffer( result );
                encoding.GetChars( (byte*)input, count, dst, len );
            }
            else
            {
                // Without an encoding the result gets one char per input byte, and strinit fills
                // it from input.
                result = GCInternal.Newstr( (uint)count );
                GCInternal.strinit( result, input );
            }

            return result;
        }

        public static bool IsNullOrEmpty(string value)
        {
            // Reads m_len directly; null counts as empty, so the method never throws.
            return value == null || value.m_len == 0;
        }

        [SkipLocalRoot]
        public static unsafe string Copy(string str)
        {
            if( str == null ) AppDomain.ThrowArgumentNullException();

            // Unlike ToString, which returns this, the result comes from Newstr copying str's
            // chars and length.
            return GCInternal.Newstr( str.begin(), str.m_len );
        }

        public static int CompareOrdinal(String strA, String strB)
        {
            // Int32.MaxValue as length means "to the end": the five-argument overload clamps it to
            // the chars remaining in each string.
            return CompareOrdinal(strA, 0, strB, 0, Int32.MaxValue);
        }

        public static int CompareOrdinal(String strA, int indexA, String strB, int indexB, int length)
        {
            // indexA equal to Length is accepted and gives an empty region. Both strings must be
            // non-null, because Length is read before anything else.
            if (indexA > strA.Length || indexB > strB.Length || indexA < 0 || indexB < 0 || length < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Each region is the smaller of length and the chars left after the index: length 10
            // on a 6-char string from index 2 compares 4 chars.
            var regionA = Math.Min(length, strA.m_len - indexA);
            var regionB = Math.Min(length, strB.m_len - indexB);

            // The final false occupies the same position where the seven-argument Compare forwards
            // its ignoreCase argument.
            return CompareOrdinalUnchecked(strA, indexA, regionA, strB, indexB, regionB, false);
        }

        /// <summary>
        /// Null sorts before any string and two nulls are equal; otherwise both regions are clamped
        /// as in CompareOrdinal and handed to CompareOrdinalUnchecked.
        /// </summary>
        public static int Compare(String strA, int indexA, String strB, int indexB, int maxLength, bool ignoreCase, CultureInfo cultureInfo)
        {
            // trivial cases, One or both is null.
            if (strA == null && strB == null)
            {
                return 0;
            }
            if (strA == null)
            {
                return -1;
            }
            if (strB == null)
            {
                return 1;
            }

            // maxLength is clamped per string the same way as in CompareOrdinal, so Int32.MaxValue
            // covers everything after the index.
            int regionA = Math.Min(maxLength, strA.m_len - indexA);
            int regionB = Math.Min(maxLength, strB.m_len - indexB);

            return CompareOrdinalUnchecked(strA, indexA, regionA, strB, indexB, regionB, ignoreCase);
        }

        /// <summary>
        /// Compares whole strings: both start indices are 0 and Int32.MaxValue is the length, which
        /// the seven-argument overload clamps to each string's length.
        /// </summary>
        public static int Compare(String strA, String strB)
        {
            return Compare(strA, 0, strB, 0, Int32.MaxValue, false, null);
        }

        public static int Compare(String strA, int indexA, String strB, int indexB, int length, bool ignoreCase)
        {
            return Compare(strA, indexA, strB, indexB, length, ignoreCase, null);
        }

        public static int Compare(String strA, String strB, bool ignoreCase)
        {
            return Compare(strA, 0, strB, 0, Int32.MaxValue, ignoreCase, null);
        }

        public static int Compare(String strA, int indexA, String strB, int indexB, int length)
        {
            return Compare(strA, indexA, strB, indexB, length, false, null);
        }

        public static int Compare(String strA, String strB, bool ignoreCase, System.Globalization.CultureInfo cultureInfo)
        {
            return Compare(strA, 0, strB, 0, Int32.MaxValue, ignoreCase, null);
        }

        public static int Compare(String strA, int indexA, String strB, int indexB, int length, StringComparison comparison)
        {
            // The enum range is validated before the null shortcuts, so an invalid comparison
            // throws even when both strings are null.
            if (comparison < StringComparison.CurrentCulture || comparison > StringComparison.OrdinalIgnoreCase)
            {
                AppDomain.ThrowArgumentException();
            }

            // trivial cases, One or both is null.
            if (strA == null && strB == null)
            {
                return 0;
            }
            if (strA == null)
            {
                return -1;
            }
            if (strB == null)
            {
                return 1;
            }

            // The six cases differ only in the ignoreCase flag handed to the seven-argument
            // Compare: the three IgnoreCase kinds pass true, the rest false.
            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                    return Compare(strA, indexA, strB, indexB, length, false, null);
                case StringComparison.InvariantCulture:
                    return Compare(strA, indexA, strB, indexB, length, false, null);
                case StringComparison.Ordinal:
                    return Compare(strA, indexA, strB, indexB, length, false, null);
                case StringComparison.InvariantCultureIgnoreCase:
                    return Compare(strA, indexA, strB, indexB, length, true, null);
                case StringComparison.CurrentCultureIgnoreCase:
                    return Compare(strA, indexA, strB, indexB, length, true, null);
                case StringComparison.OrdinalIgnoreCase:
                    return Compare(strA, indexA, strB, indexB, length, true, null);
                default:
                    // Unreachable after the range check, but AppDomain.ThrowArgumentException is
                    // an ordinary method call, so C# still requires this path to return a value.
                    AppDomain.ThrowArgumentException();
                    return 0;
            }
        }

        public static int Compare(String strA, String strB, StringComparison comparison)
        {
            // Unlike the index-based overload, this one throws with throw new and routes Ordinal
            // to CompareTo.
            if (comparison < StringComparison.CurrentCulture || comparison > StringComparison.OrdinalIgnoreCase)
            {
                throw new ArgumentException();
            }

            if (strA == null && strB == null)
            {
                return 0;
            }
            if (strA == null)
            {
                return -1;
            }
            if (strB == null)
            {
                return 1;
            }

            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                    return Compare(strA, strB, false, CultureInfo.CurrentCulture);
                case StringComparison.InvariantCulture:
                    return Compare(strA, strB, false, CultureInfo.InvariantCulture);
                case StringComparison.Ordinal:
                    // CompareTo returns the numeric difference of the first differing chars, e.g.
                    // "a" against "c" gives -2, so callers should test only the sign.
                    return strA.CompareTo(strB);
                case StringComparison.InvariantCultureIgnoreCase:
                    return Compare(strA, strB, true, CultureInfo.CurrentCulture);
                case StringComparison.CurrentCultureIgnoreCase:
                    return Compare(strA, strB, true, CultureInfo.CurrentCulture);
                case StringComparison.OrdinalIgnoreCase:
                    return Compare(strA, strB, true, null);
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns s1's length when the chars at p2 equal s1 exactly and 0 otherwise, so a caller
        /// learns how many chars a match consumed. p2 must have at least s1.m_len readable chars,
        /// as no terminator or end is checked.
        /// </summary>
        internal static unsafe int Compare( string s1  ,
                                            char*  p2  )
        {
            var l1 = s1.m_len;
            var p1 = s1.begin();

            // A one-char string is compared directly instead of through memcmp. An empty s1
            // returns 0 on either outcome, since 0 is also its length.
            if( l1 == 1 )
            {
                if( p1[0] != p2[0] ) return 0;

                return l1;
            }

            // memcmp takes a byte count, so the length is multiplied by sizeof(char): a 5-char
            // string compares 10 bytes.
            var result = GCInternal.memcmp( p1, p2, (uint)(l1 * sizeof(char)) );
            if( result != 0 )
            {
                return 0;
            }

            return l1;
        }

        /// <summary>
        /// Same contract as Compare(string, char*): returns s1's length on a match, otherwise 0,
        /// and p2 must have s1.m_len readable chars.
        /// </summary>
        internal static unsafe int CompareIgnoreCase( string s1 ,
                                                      char*  p2 )
        {
            var l1 = s1.m_len;
            var p1 = s1.begin();

            // Both pointers advance together, so p1[0] and p2[0] always address the same index
            // within the match.
            for( int index = 0;  index < l1;  index++ )
            {
                // Raw chars are compared first and lowered only when they differ, so 'A' against
                // 'a' matches through Char.ToLower while equal chars skip the conversion.
                if( p1[0] != p2[0] )
                {
                    var tmp1 = Char.ToLower( p1[0] );
                    var tmp2 = Char.ToLower( p2[0] );

                    if( tmp1 != tmp2 ) return 0;
                }

                p1++;
                p2++;
            }

            return l1;
        }

        /// <summary>
        /// Joins every element, starting at index 0.
        /// </summary>
        public static String Join(string separator, string[] value)
        {
            return Join(separator, value, 0, value.Length);
        }

        /// <summary>
        /// Null elements count as empty and a null separator is treated as empty; the result is
        /// sized once and then filled by memcpy.
        /// </summary>
        public static unsafe String Join(string separator, string[] values, int startIndex, int count)
        {
            if (values == null)
            {
                throw new ArgumentNullException();
            }
            if (startIndex < 0 || count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if ((startIndex + count) > values.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            // If the separator is null (not passed), convert it to empty so that you don't have to 
            // check for the null case later.
            if (separator == null)
            {
                separator = String.Empty;
            }

            // quick exit with empty string
            if (count == 0 || values.Length == 0)
            {
                return Empty;
            }

            // Figure out the total number of characters in the resulting string.
            int dstlen = (count - 1) * separator.Length;

            for (int i = startIndex; i < startIndex + count; i++)
            {
                // A null element adds nothing to the length, matching the empty string copied for
                // it below.
                dstlen += values[i] == null ? 0 : values[i].m_len;
            }

            // The joined length must fit the ushort length field.
            if (dstlen > UInt16.MaxValue)
            {
                throw new ArgumentOutOfRangeException();
            }

            string dst = GCInternal.Newstr((uint)dstlen);

            var dst2 = dst.begin();
            var src  = separator.begin();

            // pos counts chars already written into dst, so every copy lands directly after the
            // previous one.
            var pos = 0;
            for( int k = startIndex; k < startIndex + count; k++ )
            {
                var value  = values[k] ?? String.Empty;
                var value2 = value.begin();

                // memcpy counts bytes, so char lengths are doubled; the 2u keeps the product
                // unsigned.
                GCInternal.memcpy( dst2 + pos, value2, value.m_len * 2u );
                pos += value.m_len;

                // The separator follows every element except the last, which matches the count - 1
                // separators reserved above.
                if( k < startIndex + count - 1 )
                {
                    GCInternal.memcpy( dst2 + pos, src, separator.m_len * 2u );
                    pos += separator.m_len;
                }
            }

            return dst;
        }

        /// <summary>
        /// Delegates to the static Equals, so comparing with null never calls an instance member on
        /// a null reference.
        /// </summary>
        public static bool operator ==(String a, String b)
        {
            return String.Equals(a, b);
        }

        public static bool operator !=(String a, String b)
        {
            return !String.Equals(a, b);
        }

        [IndexerName("Chars")]
        public unsafe char this[int charPos]
        {
            get
            {
                // The uint cast folds negative positions into huge values, so one comparison
                // rejects both charPos < 0 and charPos >= m_len.
                if( (uint)charPos >= m_len ) AppDomain.ThrowIndexOutOfRangeException();
                // fixed pins this object while p points into it; indexing from m_first reaches
                // later chars because they follow that field in memory.
                fixed( ushort* p = &this.m_first )
                {
                    return (char)p[charPos];
                }
            }
        }

        /// <summary>
        /// Same read as the indexer but without the bounds test; callers must keep charPos within 0
        /// to m_len - 1.
        /// </summary>
        internal unsafe char GetCharUnchecked(int charPos)
        {
            fixed (ushort* p = &this.m_first)
            {
                return (char)p[charPos];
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
        /// A null argument yields the shared empty string; otherwise the object's ToString result
        /// is returned as is.
        /// </summary>
        public static String Concat(Object arg0)
        {
            if (arg0 != null)
            {
                return arg0.ToString();
            }
            else
            {
                return GCInternal.EmptyString;
            }
        }

        public static String Concat(Object arg0, Object arg1)
        {
            // Null arguments stay as the empty string and the others are turned into strings with
            // ToString, then the two-string Concat builds one result.
            string str0 = GCInternal.EmptyString;
            string str1 = GCInternal.EmptyString;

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

        public static String Concat(Object arg0, Object arg1, Object arg2)
        {
            // Same scheme as the two-argument version, finishing with the three-string Concat.
            string str0 = GCInternal.EmptyString;
            string str1 = GCInternal.EmptyString;
            string str2 = GCInternal.EmptyString;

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

        [SkipBoundaryCheck]
        public static String Concat(params Object[] args)
        {
            if (args == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            // Each argument becomes a string in a parallel array, null becoming empty, so the
            // string[] overload can size and fill the result in one allocation.
            int alen = args.Length;
            string[] strs = new string[alen];

            for (int i = 0; i < alen; ++i)
            {
                strs[i] = GCInternal.EmptyString;
                if (args[i] != null)
                {
                    strs[i] = args[i].ToString();
                }
            }

            return Concat(strs);
        }


        // Only allow 16 bits here since we don't have much string space available.
        [SkipBoundaryCheck]
        public static unsafe String Concat(params string[] values)
        {
            if (values == null) AppDomain.ThrowArgumentNullException();

            int totalLength = 0;
            int alen        = values.Length;

            // The first pass sums the lengths, skipping nulls, so the result is allocated once at
            // its final size.
            for( int i = 0; i < alen; ++i )
            {
                if( values[i] != null )
                {
                    totalLength += values[i].m_len;
                }
            }

            // Checking as uint also catches a sum that wrapped past Int32.MaxValue into a negative
            // value.
            if( (uint)totalLength > UInt16.MaxValue) AppDomain.ThrowArgumentOutOfRangeException();

            var result = GCInternal.Newstr( (uint)totalLength );
            var p      = result.begin();
            var end    = p + totalLength;

            for( int i = 0; i < alen; ++i )
            {
                if( values[i] != null )
                {
                    var src    = values[i].begin();
                    var srclen = values[i].m_len;

                    // Every copy is checked against end, so the second pass cannot write beyond
                    // the size measured in the first; a mismatch throws InvalidOperationException.
                    if( (p + srclen) > end ) AppDomain.ThrowInvalidOperationException();

                    GCInternal.memcpy( p, src, (uint)(srclen * 2) );

                    p += srclen;
                }
            }

            return result;
        }

        public static unsafe String Concat(String str0, String str1, String str2, String str3)
        {
            // Replacing nulls with the empty string up front lets the summing and copying below
            // run without null checks.
            if (str3 == null) str3 = GCInternal.EmptyString;
            if (str2 == null) str2 = GCInternal.EmptyString;
            if (str1 == null) str1 = GCInternal.EmptyString;
            if (str0 == null) str0 = GCInternal.EmptyString;

            // Four lengths of at most 65535 sum to at most 262140, which fits in an int, so only
            // the 65535 limit needs checking.
            int totalLength = str0.m_len + str1.m_len + str2.m_len + str3.m_len;
            if (UInt16.MaxValue < (uint)totalLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            string result = GCInternal.Newstr((uint)totalLength);
            var    p      = result.begin();

            // Each copy advances p by the chars just written so the next string lands right after
            // it; the last copy needs no advance.
            GCInternal.memcpy( p, str0.begin(), str0.m_len * 2u ); p += str0.m_len;
            GCInternal.memcpy( p, str1.begin(), str1.m_len * 2u ); p += str1.m_len;
            GCInternal.memcpy( p, str2.begin(), str2.m_len * 2u ); p += str2.m_len;
            GCInternal.memcpy( p, str3.begin(), str3.m_len * 2u );

            return result;
        }

        /// <summary>
        /// Null inputs become empty, the three lengths are summed and checked, then the parts are
        /// copied back to back into one new string.
        /// </summary>
        public static unsafe String Concat(String str0, String str1, String str2)
        {
            if( str0 == null ) str0 = GCInternal.EmptyString;
            if( str1 == null ) str1 = GCInternal.EmptyString;
            if( str2 == null ) str2 = GCInternal.EmptyString;

            int totalLength = str0.m_len + str1.m_len + str2.m_len;
            if( UInt16.MaxValue < (uint)totalLength )
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            string result = GCInternal.Newstr((uint)totalLength);
            var    p      = result.begin();

            GCInternal.memcpy( p, str0.begin(), str0.m_len * 2u ); p += str0.m_len;
            GCInternal.memcpy( p, str1.begin(), str1.m_len * 2u ); p += str1.m_len;
            GCInternal.memcpy( p, str2.begin(), str2.m_len * 2u );

            return result;
        }

        /// <summary>
        /// Two-part version of the same scheme: null becomes empty, the sum must fit 65535, and
        /// each part is copied with memcpy.
        /// </summary>
        public static unsafe String Concat(String str0, String str1)
        {
            if (str0 == null) str0 = GCInternal.EmptyString;
            if (str1 == null) str1 = GCInternal.EmptyString;

            int totalLength = str0.m_len + str1.m_len;
            if (UInt16.MaxValue < (uint)totalLength)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            string result = GCInternal.Newstr((uint)totalLength);
            var    p      = result.begin();

            GCInternal.memcpy( p, str0.begin(), str0.m_len * 2u ); p += str0.m_len;
            GCInternal.memcpy( p, str1.begin(), str1.m_len * 2u );

            return result;
        }

        private unsafe bool MemoryCompare( String other )
        {
            bool result = false;

            // The same reference is equal without reading memory; otherwise the lengths must match
            // before memcmp, so the comparison never reads past the shorter string. The result is
            // an ordinal, case-sensitive test of the raw UTF-16 bytes.
            if( (object)this == other )
            {
                result = true;
            }
            else if ((object)other != null && m_len == other.m_len &&
                     (GCInternal.memcmp(this.begin() , other.begin(), this.m_len * 2u) == 0) )
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// A null other compares unequal inside MemoryCompare.
        /// </summary>
        public bool Equals(String other)
        {
            return this.MemoryCompare (other);
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // A non-string obj gives false rather than throwing, because as yields null for it.
            String other = obj as String;

            if (other == null)
            {
                return false;
            }

            return this.MemoryCompare(other);
        }

        /// <summary>
        /// Only when both are non-null does the comparison reach MemoryCompare; exactly one null
        /// gives false and two nulls give true.
        /// </summary>
        public static bool Equals(String left, String right)
        {
            if (left != null && right != null)
            {
                return left.MemoryCompare(right);
            }
            else if (left != null)
            {
                return false;
            }
            else if (right != null)
            {
                return false;
            }
            else
            { 
                return true;
            }
        }

        public static bool Equals(String left, String right, StringComparison comparison)
        {
            // Same null handling as the two-argument Equals, with the instance Equals applying the
            // comparison kind.
            if (left != null && right != null)
            {
                return left.Equals(right, comparison);
            }
            else if (left != null)
            {
                return false;
            }
            else if (right != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool Equals(String value, StringComparison comparison)
        {
            // Same reference short-circuits to true before the comparison kind is even examined.
            if (value == null) return false;
            if ((object)this == (object)value) return true;

            // Lengths are compared before any case mapping. This also holds for the ignore-case
            // kinds because Char.ToLower maps one char to one char, so lowering never changes a
            // length.
            if (m_len != value.m_len) return false;

            // The three case-sensitive kinds all reduce to the same byte comparison, and the three
            // ignore-case kinds all lower both strings first.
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
                    // We don't support those yet
                    AppDomain.ThrowNotSupportedException();
                    return false;
            }
        }

        /// <summary>
        /// Both strings are lowered with ToLower, which returns the same instance when nothing
        /// changes, and the results are compared byte for byte; "Abc" and "aBC" both become "abc".
        /// </summary>
        private bool EqualsToLower(String value)
        {
            var lowa = ToLower();
            var lowb = value.ToLower();

            return lowa.MemoryCompare(lowb);
        }

        /// <summary>
        /// Searches the whole string case-sensitively; a null value throws ArgumentNullException
        /// from IndexOfCaseSensitive.
        /// </summary>
        public bool Contains(string value)
        {
            return this.IndexOfCaseSensitive(value, 0, this.m_len) >= 0;
        }

        public bool EndsWith(String value, StringComparison comparison)
        {
            // Ordinal shares a branch with CurrentCulture, and OrdinalIgnoreCase shares one with
            // CurrentCultureIgnoreCase; what matters to the result is the ignore-case flag.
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

                // Values outside the enum fall back to the plain ordinal EndsWith instead of
                // throwing.
                default:
                    // We don't support those yet
                    return this.EndsWith(value);
            }
        }


        //******************************
        // Determines whether a specified string is a suffix of the current instance.
        //*******************************
        public unsafe bool EndsWith(String value)
        {
            bool result = false;
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            // A value longer than this cannot be a suffix, and an empty value is a suffix of every
            // string.
            if (m_len >= value.m_len)
            {
                if (value.m_len > 0)
                {
                    var pThisPtr  = this.begin();
                    var pValuePtr = value.begin();

                    // Compares the last value.m_len chars: for "report.txt" and ".txt" the offset
                    // is 10 - 4 = 6.
                    int memCmpOffset = this.m_len - value.m_len;
                    int memCmpRet = GCInternal.memcmp(&pThisPtr[memCmpOffset], pValuePtr, value.m_len * 2u);
                    if (memCmpRet == 0)
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        public bool EndsWith(String value, bool ignoreCase, CultureInfo culture)
        {
            // With ignoreCase both sides are lowered and the ordinal suffix test runs on the
            // lowered copies.
            if (ignoreCase)
            {
                String trimedString = this;
                return trimedString.ToLower(culture).EndsWith(value.ToLower(culture));
            }
            else
            {
                return this.EndsWith(value);
            }
        }

        //******************************
        // Determines whether a specified string is a prefix of the current instance.
        //******************************
        public unsafe bool StartsWith( String value )
        {
            // Same shape as EndsWith(String): a longer value fails, an empty value succeeds, and
            // otherwise memcmp checks the leading chars.
            bool result = false;
            if (value == null) AppDomain.ThrowArgumentNullException();

            if (m_len >= value.m_len)
            {
                if (value.m_len > 0)
                {
                    // Compares the first value.m_len chars of this against value byte for byte.
                    if( GCInternal.memcmp( this.begin(), value.begin(), value.m_len * 2u ) == 0 )
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        public bool StartsWith(String value, bool ignoreCase, CultureInfo culture)
        {
            // value is checked here because the ignore-case path calls value.ToLower before the
            // ordinal StartsWith could check it.
            if (value == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            if (ignoreCase)
            {
                return this.ToLower(culture).StartsWith(value.ToLower(culture));
            }

            return this.StartsWith(value);
        }

        public bool StartsWith(String value, StringComparison comparison)
        {
            // Both the range and null checks run before dispatch, so an invalid kind throws
            // ArgumentException even with a null value.
            if (comparison < StringComparison.CurrentCulture || comparison > StringComparison.OrdinalIgnoreCase)
            {
                throw new ArgumentException();
            }

            if (value == null)
            {
                throw new ArgumentNullException();
            }

            switch (comparison)
            {
                case StringComparison.CurrentCulture:
                    return StartsWith(value, false, CultureInfo.CurrentCulture);
                case StringComparison.CurrentCultureIgnoreCase:
                    return StartsWith(value, true, CultureInfo.CurrentCulture);
                case StringComparison.InvariantCulture:
                    return StartsWith(value, false, CultureInfo.InvariantCulture);
                case StringComparison.InvariantCultureIgnoreCase:
                    return StartsWith(value, true, CultureInfo.InvariantCulture);
                case StringComparison.Ordinal:
                    return StartsWith(value);
                case StringComparison.OrdinalIgnoreCase:
                    // OrdinalIgnoreCase lowers both sides directly instead of going through the
                    // three-argument overload, with the same outcome.
                    return this.ToLower().StartsWith(value.ToLower());
            }

            // Only reached if the switch above matches nothing, which the range check already
            // excludes.
            throw new ArgumentException();
        }

        /// <summary>
        /// Case-sensitive search over the whole string; returns the first match index or -1.
        /// </summary>
        public int IndexOf(String input)
        {
            return this.IndexOfCaseSensitive(input, 0, this.m_len);
        }
        
        public int IndexOf(String input, StringComparison comparison)
        {
            return this.IndexOf(input, 0, this.m_len, comparison);
        }

        /// <summary>
        /// The count runs from startIndex to the end; a startIndex past the end makes the count
        /// negative, which IndexOfCaseSensitive rejects.
        /// </summary>
        public int IndexOf(String input, int startIndex)
        {
            return this.IndexOfCaseSensitive(input, startIndex, this.m_len - startIndex);
        }

        public int IndexOf(String input, int startIndex, int count)
        {
            return this.IndexOfCaseSensitive(input, startIndex, count);
        }

        public int IndexOf(String input, int startIndex, StringComparison comparison)
        {
            return this.IndexOf(input, startIndex, this.m_len - startIndex, comparison);
        }

        public int IndexOf(String input, int startIndex, int count, StringComparison comparison)
        {
            if (input == null) AppDomain.ThrowArgumentNullException();

            String localThis = this;
            // Ignore-case kinds lower both the pattern and a copy of this, then search
            // case-sensitively. Because lowering keeps lengths, an index found in the lowered copy
            // is also the index in the original. Other kinds search this unchanged.
            switch (comparison)
            {
                case StringComparison.CurrentCultureIgnoreCase:
                    input = input.ToLower();
                    localThis = localThis.ToLower();
                    break;
                case StringComparison.OrdinalIgnoreCase:
                case StringComparison.InvariantCultureIgnoreCase:
                    input = input.ToLowerInvariant();
                    localThis = localThis.ToLowerInvariant();
                    break;
            }
            // The search runs on localThis, which is either this or its lowered copy.
            return localThis.IndexOfCaseSensitive(input, startIndex, count);
        }

        private unsafe int IndexOfCaseSensitive(string input, int startIndex, int count)
        {
            if (input == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            if (startIndex < 0 || count < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // startIndex + count must stay within the string: length 8, startIndex 5 and count 4
            // give 9 > 8 and throw.
            int last = startIndex + count;
            if (last > this.m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            int res = -1;
            var pThisPtr = (this.begin()) + startIndex;
            // The raw search returns an offset relative to pThisPtr, so startIndex is added back
            // below to give a position in the whole string.
            res = IndexOf(pThisPtr, count, input);

            if (res >= 0)
            {
                res += startIndex;
            }

            return res;
        }

        /// <summary>
        /// Straightforward search: tries every start from p0 up to the last one where input still
        /// fits and runs memcmp over input.m_len chars at each. For p0length 5 and a 2-char input,
        /// starts 0 through 3 are tried.
        /// </summary>
        internal static unsafe int IndexOf( char*  p0, int p0length, string input )
        {
            char* p1   = input.begin();
            char* pos  = p0;
            // If input is longer than the range, last lies before p0 and the loop never runs, so
            // the result is -1.
            char* last = p0 + p0length - input.m_len;
            uint  size = input.m_len * 2u;

            for( ; pos <= last; pos++ )
            {
                if( GCInternal.memcmp( pos, p1, size ) == 0 )
                {
                    return (int)(pos - p0);
                }
            }

            return -1;
        }

        /// <summary>
        /// Searches all m_len chars from index 0.
        /// </summary>
        public unsafe int IndexOf(Char c)
        {
            return GCInternal.IndexOf(this.begin(), 0, m_len, c);
        }

        public int IndexOf(Char c, int startIndex)
        {
            return this.IndexOf(c, startIndex, this.m_len - startIndex);
        }

        public unsafe int IndexOf(Char c, int startIndex, int count)
        {
            if (startIndex < 0 || count < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (startIndex + count > this.m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Unlike the string search, startIndex is passed to GCInternal.IndexOf alongside the
            // base pointer rather than added to it, so no offset is added to the result here.
            return GCInternal.IndexOf(this.begin(), startIndex, count, c );
        }

        public int IndexOfAny(Char[] anyOf)
        {
            return this.IndexOfAny(anyOf, 0, this.m_len);
        }

        public int IndexOfAny(Char[] anyOf, int startIndex)
        {
            // The count covers everything from startIndex to the end.
            return this.IndexOfAny(anyOf, startIndex, this.m_len - startIndex);
        }

        public unsafe int IndexOfAny(Char[] anyOf, int startIndex, int count)
        {
            if (anyOf == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            if (startIndex < 0 || count < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (startIndex + count > this.m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // The char array's buffer is passed as a raw char pointer, and the match offset is
            // relative to the start position, so startIndex is added back below.
            int res = IndexOfAny(this.begin() + startIndex, count, (char*)GCInternal.arraybuffer(anyOf), anyOf.Length);

            if (res >= 0)
            {
                res += startIndex;
            }

            return res;
        }

        /// <summary>
        /// Returns the first position in str whose char occurs in anyOf, costing up to strLen times
        /// anyOfLen comparisons. An empty anyOf never matches and gives -1.
        /// </summary>
        internal static unsafe int IndexOfAny( char* str, int strLen, char* anyOf, int anyOfLen )
        {
            for ( int i = 0; i < strLen; i++ )
            {
                char ch = *str++;
                
                for ( int j = 0; j < anyOfLen; j++ )
                {
                    char c = anyOf[j];
                    if ( ch == c )
                    {
                        return i;
                    }
                }
            }
            return -1; // there exists no such index
        }
       
        /// <summary>
        /// Scans p0 position by position and, at each one, tries the inputs in array order,
        /// returning the first that matches there and reporting its length. Earlier entries win at
        /// the same position: with {"ab", "a"} on "xab" the result is 1 with length 2. Null and
        /// empty inputs are skipped.
        /// </summary>
        internal static unsafe int IndexOfAny( char*              p0      ,
                                               int                p0length,
                                               string[]           inputs  ,
                                               out int            input_length )
        {
            // Set before the scan so the out value is 0 when nothing matches.
            input_length = 0;

            var p      = p0;
            var p0term = p0 + p0length;

            while( p < p0term )
            {
                // The inner loop over inputs sits inside the position loop, so the earliest
                // position wins over array order.
                for (int i = 0; i < inputs.Length; ++i)
                {
                    string input = inputs[i];
                    if (input == null)
                    {
                        continue;
                    }
                    if (input.m_len == 0)
                    {
                        continue;
                    }
                    else if (GCInternal.memcmp(p, input.begin(), (uint)(input.m_len * sizeof(char))) == 0)
                    {
                        input_length = input.m_len;
                        return (int)(p - p0);
                    }
                }
                p++;
            }
            return -1;
        }

        /// <summary>
        /// Starts at the last char and covers the whole string.
        /// </summary>
        public int LastIndexOf(string str)
        {
            return this.LastIndexOf(str, this.m_len - 1, this.m_len);
        }

        public int LastIndexOf(string str, int startIndex)
        {
            // Searches backward from startIndex over startIndex + 1 chars, which reaches down to
            // index 0.
            return this.LastIndexOf(str, startIndex, startIndex + 1);
        }

        public unsafe int LastIndexOf(string str, int startIndex, int count)
        {
            int ret = -1;
            int startPos = 0;

            if (str == null)
            {
                AppDomain.ThrowArgumentNullException();
            }
            int strLen = str.Length;

            // endPos is the rightmost start at which str still ends at or before startIndex: for
            // startIndex 5 and a 2-char str it is 4.
            int endPos = startIndex + 1 - strLen;
            if (startIndex < 0 || startIndex > this.m_len || count < 0 || count > this.m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // An empty str matches at startIndex itself.
            if (strLen == 0)
            {
                return startIndex;
            }

            // A pattern longer than the window can never fit, so -1 is returned without scanning.
            if (strLen > count)
            {
                return -1;
            }

            // A window that would extend before index 0 returns -1 instead of throwing.
            if ((startIndex + 1 - count) < 0)
            {
                return -1;
            }

            if (startIndex == 0 && this.m_len == 0)
            {
                return -1;
            }

            if (count == 0)
                return -1;

            if (this.m_len > 0)
            {
                // we search from end to begin, so change the start position
                var pThisPtr = this.begin();
                var pStrPtr = str.begin();

                // Each round scans left from endPos for str's first char, then confirms the full
                // match with memcmp, and on a mismatch resumes one position further left. Tracing
                // "abcabc" with "bc", startIndex 5 and count 6: the scan starts at 4, finds 'b'
                // there, memcmp confirms, and 4 is returned.
                do
                {
                    startPos = endPos;

                    while (pThisPtr[startPos] != (*pStrPtr))
                    {
                        startPos -= 1;
                        // The window covers startIndex - count + 1 through startIndex, so
                        // positions at or below startIndex - count end the scan.
                        if (startPos < (startIndex - count))
                            break;
                    }

                    // A candidate is compared in full only while it stays above startIndex -
                    // count, inside the window.
                    endPos = startPos;
                    if (endPos > (startIndex - count))
                    {
                        int memCmpRet = GCInternal.memcmp(&pThisPtr[startPos], pStrPtr, (uint)(strLen * 2));

                        if (memCmpRet == 0)
                        {
                            ret = endPos;
                        }
                        else
                        {
                            endPos -= 1;
                        }
                    }
                } while (ret < 0 && endPos > (startIndex - count));
            }

            return ret;
        }

        public int LastIndexOf(char c)
        {
            // An empty string returns -1 here, since the three-argument overload would otherwise
            // receive startIndex -1.
            if (this.m_len == 0)
                return -1;

            return this.LastIndexOf(c, this.m_len - 1, this.m_len);
        }
        
        public int LastIndexOf(char c, int startIndex)
        {
            return this.LastIndexOf(c, startIndex, startIndex + 1);
        }

        public unsafe int LastIndexOf(char c, int startIndex, int count)
        {
            int ret = -1;
            int startPos = 0;

            // startIndex < count - 1 rejects a window reaching past index 0: startIndex 2 allows
            // count up to 3.
            if (startIndex < 0 || startIndex > this.m_len || count < 0 || startIndex < (count - 1))
                AppDomain.ThrowArgumentOutOfRangeException();

            if (count == 0)
                return -1;

            if (this.m_len > 0)
            {
                // we search from end to begin, so change the start position
                var pThisPtr = begin();

                // Scans left from startIndex until c is found or the position leaves the window;
                // "banana" with 'n', startIndex 5 and count 6 checks 'a' at 5 and stops at 4.
                startPos = startIndex;
                while (pThisPtr[startPos] != c)
                {
                    startPos -= 1;
                    if (startPos <= (startIndex - count))
                        break;
                }
                // A stop at or below startIndex - count means the scan ran out of the window
                // without finding c, so ret stays -1.
                if (startPos > (startIndex - count))
                    ret = startPos;
            }

            return ret;
        }

        [SkipLocalRoot]
        public string[] Split(string[] separator, StringSplitOptions options)
        {
            return Split(separator, Int32.MaxValue, options);
        }

        /// <summary>
        /// Splits on any of several string separators. Up to 60 pieces are recorded as pointer
        /// ranges in stack buffers; when more are needed, or there are over 30 separators, the work
        /// continues in the list-based Split. Separators are tried in array order at each position
        /// and the first match wins. The count limit leaves the rest of the string in the last
        /// piece.
        /// </summary>
        public unsafe string[] Split(string[] separators, int count, StringSplitOptions options)
        {
            const int MaxSeparators = 50;

            // No separators means splitting on chars, where a null char array selects the default
            // whitespace set.
            if (separators == null || separators.Length == 0)
            {
                char[] p = null;
                return Split(p, count, options);
            }

            // count 0 gives an empty array and count 1 gives this unsplit, so the scan only runs
            // when at least two pieces are allowed.
            if (count < 2)
            {
                if (count < 0)
                {
                    AppDomain.ThrowArgumentOutOfRangeException();
                }
                else if (count == 0)
                {
                    return new string[0];
                }
                else
                {
                    return new string[1] { this };
                }
            }

            // After the decrement, count is the number of pieces that may end at a separator; the
            // piece after them takes the rest. With "a,b,,c" and count 2 the result is {"a",
            // "b,,c"}.
            count--;

            bool removeEmptyEntries = false;
            if ((options & StringSplitOptions.RemoveEmptyEntries) != 0)
            {
                removeEmptyEntries = true;
            }

            var strptr       = this.begin();
            var pstrend      = strptr + this.m_len;
            var pLastMatched = strptr;
            var rangeLength  = 0;

            // maxRangeLength caps how many ranges are stored in dummy3 before handing off to the
            // list-based Split.
            var maxRangeLength = count;

            if( maxRangeLength > 60 )
            {
                maxRangeLength = 60;
            }

            int nSeperators = separators.Length;

            // MaxSeparators - 20 is 30: with more separators than that, the stack-buffer pass is
            // skipped entirely.
            if( nSeperators > MaxSeparators - 20 )
            {
                return Split( strptr, pstrend, strptr, null, 0, separators, count, removeEmptyEntries );
            }

            // Both stack buffers are reinterpreted as SplitRange2 arrays: dummy3 holds recorded
            // pieces and dummy4 holds the non-empty separators.
            UShortBuffer500 dummy2 = default(UShortBuffer500);
            StringBuffer250 dummy1 = default(StringBuffer250);

            SplitRange2* dummy3 = (SplitRange2*)&dummy2;
            SplitRange2* dummy4 = (SplitRange2*)&dummy1;
            nSeperators = 0;

            // Null and empty separators are dropped here, so nSeperators counts only the
            // separators actually tested.
            for (int i = 0; i < separators.Length; ++i)
            {
                string sep = separators[i];
                if (sep != null && sep.m_len > 0)
                {
                    dummy4[nSeperators].pBeg = sep.begin();
                    // For separators, pEnd is reused to hold the separator's length cast to a
                    // pointer, read back as an int in the scan.
                    dummy4[nSeperators].pEnd = (char*)((uint)sep.m_len); nSeperators++;
                }
            }

            // With no count limit and no removal, "a,b,,c" split on "," gives "a", "b", "" and
            // "c"; with RemoveEmptyEntries the empty piece is dropped.
            while (strptr < pstrend)
            {
                for (int i = 0; i < nSeperators; ++i)
                {
                    char* sep_buf = dummy4[i].pBeg;
                    int sep_len = (int)dummy4[i].pEnd;

                    // Compares the separator's last char first as a cheap filter and confirms with
                    // memcmp; single-char separators skip memcmp.
                    if (strptr[sep_len - 1] == sep_buf[sep_len - 1])
                    {
                        if (sep_len == 1 || GCInternal.memcmp(strptr, sep_buf, (uint)(sep_len * 2)) == 0)
                        {
                            // An empty piece, one where strptr has not moved past pLastMatched, is
                            // recorded only when empties are kept; the separator is consumed
                            // either way.
                            if (strptr > pLastMatched || !removeEmptyEntries)
                            {
                                // At the cap, either the 60-range stack buffer is full and the
                                // list-based Split continues from here, or the count limit is
                                // reached and the scan ends so the remainder becomes the last
                                // piece.
                                if (rangeLength == maxRangeLength)
                                {
                                    if (rangeLength != count)
                                    {
                                        goto Continue;
                                    }
                                    else
                                    {
                                        strptr = pstrend;
                                        goto Continue;
                                    }
                                }

                                dummy3[rangeLength].pBeg = pLastMatched;
                                dummy3[rangeLength].pEnd = strptr;
                                ++rangeLength;
                            }

                            // The next piece starts after the separator, and strptr moves to its
                            // last char so the loop increment lands on the first char after it;
                            // matches overlapping the separator are never considered.
                            pLastMatched = strptr + sep_len;
                            strptr += (sep_len - 1);
                            // Stops testing further separators at this position, so earlier array
                            // entries win when several match.
                            break;
                        }
                    }
                }

                strptr++;
            }

// Arriving here with strptr before the end means the stack buffer filled; the recorded ranges and
// the current scan position are handed to the list-based Split.
Continue:
            if (strptr < pstrend)
            {
                return Split(strptr, pstrend, pLastMatched, dummy3, rangeLength, separators, count, removeEmptyEntries);
            }

            // The final piece runs from the last separator to the end and is kept unless it is
            // empty while empties are removed.
            dummy3[rangeLength].pBeg = pLastMatched;
            dummy3[rangeLength].pEnd = pstrend;

            // strptr equals pstrend here, so the test checks whether the trailing piece is
            // non-empty.
            if (strptr > pLastMatched || !removeEmptyEntries)
            {
                rangeLength++;
            }

            string[] results = new string[rangeLength];
            for (int i = 0; i < rangeLength; ++i)
            {
                results[i] = GCInternal.Newstr(dummy3[i].pBeg, dummy3[i].pEnd);
            }

            return results;
        }

        /// <summary>
        /// Continues a split begun on the stack: it turns the already recorded ranges into strings,
        /// then scans from pChar, collecting further pieces in a List&lt;String&gt;. Separators are
        /// tested in array order, empties and the count limit are handled as in the caller, and the
        /// rest after the last separator becomes the final piece.
        /// </summary>
        private unsafe string[] Split( char*   pChar               ,
                                       char*   pCharEnd            ,
                                       char*   pLastChar           ,
                                       SplitRange2* pRange         ,
                                       int     rangeLength         ,
                                       string[] separators         ,
                                       int     count               ,
                                       bool    removeEmptyEntries  )
        {
            List<String> strList = null;

            if (rangeLength > 0)
            {
                // A capacity of twice the recorded ranges leaves room for the pieces still to
                // come.
                strList = new List<String>(rangeLength  * 2);

                for (int i = 0; i < rangeLength; ++i)
                {
                    strList.Add(GCInternal.Newstr( pRange[i].pBeg, pRange[i].pEnd ));
                }
            }
            else
            {
                // Reached when the caller skipped the stack pass because there were too many
                // separators, so no ranges exist yet.
                strList = new List<String>(8);
            }


            while (pChar < pCharEnd)
            {
                for (int i = 0; i < separators.Length; ++i)
                {
                    string sep = separators[i];
                    if (sep != null && sep.m_len > 0)
                    {
                        var sep_buf = sep.begin();
                        var sepIndex = sep.m_len - 1;

                        // The last-char test filters candidates before memcmp compares the whole
                        // separator.
                        if (pChar[sepIndex] == sep_buf[sepIndex])
                        {
                            if (GCInternal.memcmp(pChar, sep_buf, sep.m_len * 2u) == 0)
                            {
                                if (pChar > pLastChar || !removeEmptyEntries)
                                {
                                    // rangeLength reaching count means no more separator cuts are
                                    // allowed, so scanning stops and everything from pLastChar
                                    // becomes the last piece.
                                    if (rangeLength == count)
                                    {
                                        pChar = pCharEnd;
                                        goto Continue;
                                    }

                                    strList.Add(GCInternal.Newstr( pLastChar, pChar ));
                                    ++rangeLength;
                                }

                                // The next piece starts after the separator; pChar moves to its
                                // last char so the loop increment steps past it.
                                pLastChar = pChar + sep.m_len;
                                pChar += sepIndex;

                                break;
                            }
                        }
                    }
                }

                ++pChar; 
            }

Continue:
            if (pCharEnd > pLastChar || !removeEmptyEntries)
            {
                strList.Add(GCInternal.Newstr( pLastChar, pCharEnd ));
            }

            // ToArrayFinal turns the collected list into the result array.
            return strList.ToArrayFinal();
        }

        /// <summary>
        /// Forwards Int32.MaxValue as count, which after the decrement in the four-argument
        /// overload places no practical limit on the number of pieces.
        /// </summary>
        [SkipLocalRoot]
        public String[] Split(Char[] separator)
        {
            return Split(separator, Int32.MaxValue, StringSplitOptions.None);
        }
        
        [SkipLocalRoot]
        public String[] Split(Char[] separator, int count)
        {
            return Split(separator, count, StringSplitOptions.None);
        }
        
        [SkipLocalRoot]
        public String[] Split(Char[] separator, StringSplitOptions options)
        {
            return Split(separator, Int32.MaxValue, options);
        }

        /// <summary>
        /// Splits on single chars. A null or empty separator array selects five default separator
        /// chars, and membership is tested with GCInternal.IndexOf. The count, empty-entry and
        /// 60-range stack-buffer rules are the same as in the string-separator version, with a List
        /// taking over once the buffer is full.
        /// </summary>
        public unsafe string[] Split(Char[] separators, int count, StringSplitOptions options)
        {
            if (count < 2)
            {
                if (count < 0)
                {
                    AppDomain.ThrowArgumentOutOfRangeException();
                }
                else if (count == 0)
                {
                    return new string[0];
                }
                else
                {
                    return new string[1] { this };
                }
            }

            // After the decrement, count is the number of separator cuts allowed; the piece after
            // the last cut holds the rest of the string.
            count--;

            bool removeEmptyEntries = false;
            if ((options & StringSplitOptions.RemoveEmptyEntries) != 0)
            {
                removeEmptyEntries = true;
            }

            var strptr       = this.begin();
            var pstrend      = strptr + this.m_len;
            var pLastMatched = strptr;

            // Caps how many ranges the stack buffer pRange receives before the List takes over.
            var maxRangeLength = count;

            if( maxRangeLength > 60 )
            {
                maxRangeLength = 60;
            }

            var rangeLength = 0;

            // dummy holds the recorded ranges, and dummy2 holds the default separator chars when
            // none are given.
            UShortBuffer500          dummy  = default(UShortBuffer500);
            NumberStore.CharBuffer80 dummy2 = default(NumberStore.CharBuffer80);

            char* sep    = null;
            int   seplen = 0;

            SplitRange2* pRange = (SplitRange2*)&dummy;

            // A non-empty array is searched in place through its buffer; otherwise five default
            // chars are written into the stack buffer dummy2.
            if( separators != null && separators.Length > 0 )
            {
                sep    = (char*)GCInternal.arraybuffer( separators );
                seplen = separators.Length;
            }
            else
            {
                sep    = (char*)&dummy2;
                sep[0] = ' ';
                sep[1] = '\t';
                sep[2] = '\r';
                sep[3] = (char)0x00A0;
                sep[4] = (char)0x0085;

                seplen = 5;
            }

            while (strptr < pstrend)
            {
                // The current char splits when GCInternal.IndexOf finds it among the seplen
                // separator chars.
                if( GCInternal.IndexOf(sep, 0, seplen, *strptr ) >= 0 )
                {
                    // A zero-length piece is recorded only when empties are kept; pLastMatched
                    // still moves past the separator.
                    if (strptr > pLastMatched || !removeEmptyEntries)
                    {
                        // At the cap, either the stack buffer is full and the List path below
                        // takes over, or the count limit is reached and the rest becomes the last
                        // piece.
                        if (rangeLength == maxRangeLength)
                        {
                            if (rangeLength != count)
                            {
                                goto Continue;
                            }
                            else
                            {
                                strptr = pstrend;
                                goto Continue;
                            }
                        }

                        pRange[rangeLength].pBeg = pLastMatched;
                        pRange[rangeLength].pEnd = strptr;
                        rangeLength++;
                    }

                    // Single-char separators mean the next piece starts one char after the match.
                    pLastMatched = strptr + 1;
                }

                strptr++;
            }

// strptr short of the end means the stack buffer filled before the scan finished; scanning resumes
// with a List that holds the ranges recorded so far.
Continue:
            if ( strptr != pstrend )
            {
                // Twice the recorded count leaves room for the pieces still to come.
                List<String> strList = new List<String>( rangeLength * 2 );

                for (int i = 0; i < rangeLength; ++i)
                {
                    strList.Add(GCInternal.Newstr( pRange[i].pBeg, pRange[i].pEnd ));
                }

                while (strptr < pstrend)
                {
                    if( GCInternal.IndexOf(sep, 0, seplen, *strptr ) >= 0 )
                    {
                        if (strptr > pLastMatched || !removeEmptyEntries)
                        {
                            // No more cuts are allowed, so the loop ends and the text from
                            // pLastMatched to the end becomes the last piece.
                            if (rangeLength == count)
                            {
                                strptr = pstrend;
                                break;
                            }

                            strList.Add(GCInternal.Newstr( pLastMatched, strptr ));
                            ++rangeLength;
                        }

                        pLastMatched = strptr + 1;
                    }

                    strptr++;
                }

                // The remainder after the last separator is kept unless it is empty while empties
                // are removed.
                if (pstrend > pLastMatched || !removeEmptyEntries)
                {
                    strList.Add(GCInternal.Newstr( pLastMatched, pstrend ));
                }

                return strList.ToArrayFinal();
            }

            // The final range runs from the last separator to the end. " a b" with the defaults
            // and no options gives "", "a" and "b".
            pRange[rangeLength].pBeg = pLastMatched;
            pRange[rangeLength].pEnd = pstrend;

            if (strptr > pLastMatched || !removeEmptyEntries)
            {
                ++rangeLength;
            }

            string[] results = new string[rangeLength];
            for (int i = 0; i < rangeLength; ++i)
            {
                results[i] = GCInternal.Newstr( pRange[i].pBeg, pRange[i].pEnd );
            }

            return results;
        }

        /// <summary>
        /// A char range from pBeg up to but not including pEnd, used for pending pieces. In the
        /// string-separator Split, pEnd instead carries a separator's length.
        /// </summary>
        private unsafe struct SplitRange2
        {
            public char* pBeg;
            public char* pEnd;
        }; 

        [SkipLocalRoot]
        public unsafe string Substring( int startIndex )
        {
            // We have to allow startIndex = this.m_len for Whidbey Behavior
            if( (uint)startIndex > m_len ) AppDomain.ThrowArgumentOutOfRangeException();

            // startIndex equal to m_len yields a zero-length result.
            return GCInternal.Newstr( begin() + startIndex, (uint)(m_len - startIndex));
        }

        [SkipLocalRoot]
        public unsafe string Substring(int startIndex, int length)
        {
            // Both values must be non-negative, and startIndex + length must not pass m_len;
            // "hello".Substring(1, 3) copies chars 1 to 3 and gives "ell".
            if (startIndex < 0 || length < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (startIndex + length > m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            return GCInternal.Newstr(begin() + startIndex, (uint)length);
        }

        public char[] ToCharArray()
        {
            return this.ToCharArray(0, this.m_len);
        }

        /// <summary>
        /// A length of 0 gives an empty array; otherwise the chars are copied with one memcpy of
        /// length * 2 bytes.
        /// </summary>
        public unsafe char[] ToCharArray(int startIndex, int length)
        {
            if (startIndex < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (length < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (startIndex + length > this.m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // The array is allocated at exactly length chars, so the range checks above keep the
            // memcpy inside both buffers.
            char[] chars = new char[length];
            var    src   = begin() + startIndex;
            var    dst   = (char*)chars.Begin();

            GCInternal.memcpy( dst, src, (uint)(length * 2) );

            return chars;
        }

        /// <summary>
        /// Convert string to its lower form. This is culture-insensitive method since according to Unicode 
        /// spec it is not alwys possible to conver char by char from upper to lower and other way around. 
        /// </summary>
        /// <returns>String to lower</returns>
        [SkipLocalRoot]
        public unsafe string ToLower()
        {
            // res starts as this, so a string with nothing to lower comes back as the same
            // instance without allocating.
            String res = this;
            var p = this.begin();
            var p2 = p + this.m_len;
            var pos = p;

            while (pos < p2)
            {
                char ch = *pos;
                // The first char that changes triggers one allocation, a bulk copy of the
                // unchanged prefix and per-char lowering of the rest; for "abC" the prefix "ab" is
                // copied and 'C' becomes 'c'.
                char chlow = Char.ToLower( ch ); if (ch != chlow)
                {
                    int startPos = (int)(pos - p);
                    char* pbegin2;
                    res = GCInternal.Newstr((uint)this.m_len);
                    pbegin2 = res.begin();
                    GCInternal.memcpy(pbegin2, p, (uint)(startPos * 2));
                    pbegin2 += startPos;
                    while (pos < p2)
                    {
                        *pbegin2 = Char.ToLower(*pos);
                        pos++;
                        pbegin2++;
                    }
                    break;
                }
                pos++;
            }
            return res;
        }
        
        /// <summary>
        /// Convert string to its lower form; the culture is not used.
        /// </summary>
        /// <param name="culture">Not used</param>
        /// <returns>String to lower</returns>
        public String ToLower(CultureInfo culture)
        {
            return this.ToLower();
        }

        /// <summary>
        /// Convert string to its lower form in invariant culture
        /// </summary>
        /// <returns>String to lower</returns>
        public String ToLowerInvariant()
        {
            // Produces the same result as ToLower().
            return this.ToLower();
        }

        /// <summary>
        /// Convert string to its upper form. This is culture-insensitive method since according to Unicode 
        /// spec it is not alwys possible to conver char by char from upper to lower and other way around. 
        /// </summary>
        /// <returns>String to upper</returns>
        [SkipLocalRoot]
        public unsafe string ToUpper()
        {
            // Mirrors ToLower: it returns this when no char changes, otherwise copies the
            // unchanged prefix and upper-cases the rest into one new string.
            String res = this;
            var p = this.begin();
            var p2 = p + this.m_len;
            var pos = p;

            while (pos < p2)
            {
                char ch = *pos;
                if (Char.ToUpper(ch) != ch)
                {
                    int startPos = (int)(pos - p);
                    char* pbegin2;
                    res = GCInternal.Newstr( (uint)this.m_len );
                    pbegin2 = res.begin();
                    GCInternal.memcpy(pbegin2, p, (uint)(startPos * sizeof(char)));
                    pbegin2 += startPos;
                    while (pos < p2)
                    {
                        *pbegin2 = Char.ToUpper(*pos);
                        pos++;
                        pbegin2++;
                    }
                    break;
                }
                pos++;
            }
            return res;
        }
        
        /// <summary>
        /// Convert string to its upper form; the culture is not used.
        /// </summary>
        /// <param name="culture">Not used</param>
        /// <returns>String to upper</returns>
        public String ToUpper(CultureInfo culture)
        {
            return this.ToUpper();
        }

        /// <summary>
        /// Convert string to its upper form in invariant culture
        /// </summary>
        /// <returns>String to upper</returns>
        public String ToUpperInvariant()
        {
            return this.ToUpper();
        }

        /// <summary>
        /// Returns the same instance, not a copy; Copy and Clone are the members that produce new
        /// objects.
        /// </summary>
        public override String ToString()
        {
            return this;
        }

        public String ToString(IFormatProvider provider)
        {
            return this;
        }

        public String Trim()
        {
            return TrimInternal(eTrimMode.Both);
        }

        private unsafe String TrimInternal(eTrimMode mode)
        {
            // An empty input returns Empty rather than this.
            if (Length == 0)
            {
                return String.Empty;
            }

            // This finds the first non-whitespace character when the start is trimmed. Reaching the
            // length means the string is all whitespace.
            int start = 0;
            // Each side is scanned only when its bit is set in mode, so a one-sided trim leaves
            // the other bound at the string's edge.
            if ((mode & eTrimMode.FromBegin) == eTrimMode.FromBegin)
            {
                start = this.FindNotWhiteSpace(0, this.m_len, 1);
            }
            if (start == this.m_len)
            {
                // This string is empty
                return String.Empty;
            }

            // When the end is trimmed, this scans back from the last character to start and returns
            // the last non-whitespace index, or start - 1 if there is none. For example, "  ab "
            // gives start 2, end 3, len 2.
            int end = this.m_len - 1;
            if ((mode & eTrimMode.FromEnd) == eTrimMode.FromEnd)
            {
                end = this.FindNotWhiteSpace(this.m_len - 1, start - 1, -1);
            }
            int len = end - start + 1;
            // When nothing was trimmed, the original instance is returned without allocating.
            if (len == Length)
            {
                return this;
            }
            return GCInternal.Newstr(begin() + start, (uint)len);
        }

        /// <summary>
        /// Walks from pos toward target, which is exclusive, in steps of change (+1 or -1) and
        /// returns the first index whose char is not whitespace, or target when every char scanned
        /// is whitespace.
        /// </summary>
        private unsafe int FindNotWhiteSpace(int pos, int target, int change)
        {
              char* pThisPtr = this.begin();

              // Only a backward walk moves the pointer to pos; a forward walk starts at index 0,
              // so forward callers must pass pos 0, as TrimInternal does.
              if (change == -1)
              {
                  pThisPtr += pos;
              }

              while (((change > 0) && (pos < target)) ||
                     ((change < 0) && (pos > target)))
              {
                  switch (pThisPtr[0])
                  {
                      case (char)0x0009:              //Horizontal Tab
                      case (char)0x000A:              //Line Feed
                      case (char)0x000B:              //Vertical Tab
                      case (char)0x000C:              //Form Feed
                      case (char)0x000D:              //Carriage Return
                      case (char)0x0020:              //Space
                      case (char)0x00A0:              //No break space
                      case (char)0x0085:              //Next Line
                      case (char)0xFEFF:              //BOM, ZeroWidth No Break Space
                      case (char)0x3000:              //Ideographic Space (Japanese)
                      case (char)0x1680:              //Ogham space mark
                      case (char)0x2028:              //Line Separator
                      case (char)0x2029:              //Paragraph Separator
                          break;
                      default:
                          // Beyond the listed code points, any char from 0x2000 through 0x200B is
                          // also skipped as whitespace.
                          if (!(pThisPtr[0] >= 0x2000 && pThisPtr[0] <= 0x200b))
                          return pos;  //We should have a space somewhere within the above ranges. 
                          break; 
                  }

                  // Index and pointer move together so pThisPtr[0] always reads the char at pos.
                  pos += change;
                  pThisPtr += change;
              }
            return pos;
        }

        public string Trim( char[] trimChars ) 
        {
            return TrimInternal(trimChars, eTrimMode.Both);
        }

        /// <summary>
        /// Trims chars found in trimChars from the sides mode selects; null or empty trimChars fall
        /// back to whitespace trimming.
        /// </summary>
        private unsafe String TrimInternal(char[] trimChars, eTrimMode mode)
        {
            int start = 0;
            int end   = this.m_len;

            // The fallback runs before the empty-string check, so both paths return Empty for an
            // empty string.
            if ((trimChars == null) || (trimChars.Length == 0))
            {
                return this.TrimInternal(mode);
            }
            
            if (Length == 0)
            {
                return Empty;
            }
            if ((mode & eTrimMode.FromBegin) == eTrimMode.FromBegin)
            {
                start = this.FindNotInTable(0, this.m_len, 1, trimChars);
            }
            
            // This place is never reached when Length == 0
            if (start == this.m_len)
            {
                // This string only contains trim characters
                return Empty;
            }
            
            if ((mode & eTrimMode.FromEnd) == eTrimMode.FromEnd)
            {
                // end is exclusive: FindNotInTable returns the last kept index, so 1 is added.
                // "xxabx" with {'x'} gives start 2 and end 4.
                end = this.FindNotInTable(this.m_len - 1, start, -1, trimChars) + 1;
            }
            
            // Continuing that example, len is 2 and the result is "ab".
            int len = end - start;
            if (len == Length)
            {
                return this;
            }

            return GCInternal.Newstr(begin() + start, (uint)len);
        }

        /// <summary>
        /// With no arguments, params passes an empty array, which selects whitespace trimming.
        /// </summary>
        public unsafe string TrimEnd(params char[] trimChars)
        {
            return this.TrimInternal(trimChars, eTrimMode.FromEnd);
        }

        public unsafe string TrimStart(params char[] trimChars)
        {
            return this.TrimInternal(trimChars, eTrimMode.FromBegin);
        }

        /// <summary>
        /// Steps from pos by change until a char not in table is found or target is reached, and
        /// returns that position. A forward walk starts reading at index 0, so it needs pos 0.
        /// </summary>
        private unsafe int FindNotInTable(int pos, int target, int change, char[] table)
        {
            char* pThisPtr = this.begin();

            // For backward scans, target is decremented first, so passing start lets the scan
            // examine start itself and stop at start - 1.
            if (change == -1)
            {
                pThisPtr += pos;
                target--;
            }

            // Each char is checked against the whole table; an unmatched char ends the walk via
            // the break below.
            while (pos != target)
            {
                int i = 0;
                for (; i < table.Length; i++)
                {
                    if (pThisPtr[0] == table[i])
                    {
                        break;
                    }
                }

                if (i == table.Length)
                {
                    break;
                }
                pos += change;
                pThisPtr += change;
            }
            return pos;
        }

        public unsafe string Replace(string oldValue, string newValue)
        {
            if (oldValue == null) AppDomain.ThrowArgumentNullException();

            int oldValue_len = oldValue.m_len;
            // An empty oldValue is rejected, since it would match at every position.
            if (oldValue_len == 0) AppDomain.ThrowArgumentException();

            // A null newValue removes each occurrence.
            if (newValue == null) newValue = GCInternal.EmptyString;
            
            int this_m_len = this.m_len;
            // No occurrence returns this without allocating.
            int pos = this.IndexOfCaseSensitive(oldValue, 0, this_m_len);
            if (pos < 0)
            {
                return this;
            }
            
            int startPos = pos;
            int newValue_len = newValue.m_len;
            // The first pass counts non-overlapping matches from left to right, adjusting the
            // length by newValue_len - oldValue_len for each. Replacing "aa" with "b" in "aaa"
            // finds one match at 0, searches again from 2, and gives length 2 and the result "ba".
            int newstrlen = this_m_len - oldValue_len + newValue_len;

            pos += oldValue_len;
            while (pos < this_m_len)
            {
                // Searching resumes after the previous match, which keeps the matches
                // non-overlapping.
                pos = this.IndexOfCaseSensitive(oldValue, pos, this_m_len - pos);
                if (pos < 0)
                {
                    break;
                }

                pos += oldValue_len;
                newstrlen -= oldValue_len;
                newstrlen += newValue_len;
            }

            // The grown result must still fit the ushort length field.
            if ( newstrlen > UInt16.MaxValue )
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            String result = GCInternal.Newstr((uint)newstrlen);
            var pResult = result.begin();
            var pThisPtr = this.begin();
            var pNewValue = newValue.begin();

            // Copies the prefix before the first match; from here this_m_len counts source chars
            // not yet copied.
            pos = startPos;
            if (pos > 0)
            {
                GCInternal.memcpy(pResult, pThisPtr, (uint)(pos * 2));
                pResult += pos; pThisPtr += pos;
                newstrlen -= pos; this_m_len -= pos;
            }
            
            // Each round searches from startPos over the remaining chars, copies the literal run
            // before the match, writes newValue and skips oldValue in the source. When no match
            // remains, the tail is copied; this_m_len must then be zero, or
            // InvalidOperationException signals that the two passes disagreed.
            while (true)
            {
                // this_m_len equals m_len - startPos at every search, so the count never passes
                // the end.
                pos = this.IndexOfCaseSensitive(oldValue, startPos, this_m_len);

                int tempVar = pos - startPos;
                if (pos < 0)
                {
                    tempVar = this.m_len - startPos;
                }
                GCInternal.memcpy(pResult, pThisPtr, (uint)(tempVar * 2));
                pResult += tempVar; pThisPtr += tempVar;
                this_m_len -= tempVar;

                // A failed search marks the end: the tail was just copied and the loop must stop.
                if (pos < 0)
                {
                    if (this_m_len == 0)
                    {
                        break;
                    }
                    AppDomain.ThrowInvalidOperationException();
                    break;
                }

                if (newValue_len > 0)
                {
                    GCInternal.memcpy(pResult, pNewValue, (uint)(newValue_len * 2));
                    pResult += newValue_len;
                }

                // Skips oldValue in the source and moves startPos past it, mirroring how the first
                // pass moved pos.
                pThisPtr += oldValue_len; this_m_len -= oldValue_len;
                startPos = pos + oldValue_len;
            }

            return result;
        }

        [SkipLocalRoot]
        public unsafe string Replace(char oldChar, char newChar)
        {
            // Returns this when oldChar never occurs. At the first occurrence one string is
            // allocated, the prefix is copied and the rest is mapped char by char; equal oldChar
            // and newChar still allocate when the char is present.
            string valRet = this;
            int this_m_len = this.m_len;

            if (this_m_len > 0)
            {
                var pThisPtr = this.begin();
                var p2 = pThisPtr + this_m_len;
                var pos = pThisPtr;

                for (int index = 0; pos < p2; pos++, index++)
                {
                    // index counts chars before pos, so it is the length of the prefix that can be
                    // copied unchanged.
                    if (*pos == oldChar)
                    {
                        // Allocate a same length buffer for replaced string.
                        var pbegin = GCInternal.Newstr((uint)this_m_len);
                        var pbegin2 = pbegin.begin();

                        GCInternal.memcpy(pbegin2, pThisPtr, (uint)(index * sizeof(char)));
                        pbegin2 += index;

                        for (; pos < p2; pos++)
                        {
                            if (*pos == oldChar)
                            {
                                *pbegin2 = newChar;
                            }
                            else
                            {
                                *pbegin2 = *pos;
                            }

                            pbegin2++;
                        }

                        valRet = pbegin;
                        break;
                    }
                }
            }

            return valRet;
        }

        [SkipLocalRoot]
        public string Remove(int startIndex)
        {
            // We just call Remove with a length value of (this.m_len - startIndex)
            // Remove will throw ArgumentOutOfRange if startIndex has an invalid value
            return this.Remove(startIndex, this.m_len - startIndex);
        }

        [SkipLocalRoot]
        public unsafe string Remove(int startIndex, int count)
        {
            if (count < 0 || startIndex < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            int endIndex = startIndex + count;
            if (endIndex > this.m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // The result keeps the chars before startIndex and those from startIndex + count on:
            // "abcdef".Remove(1, 2) gives "adef". A count of 0 still allocates a copy.
            int newLength = (this.m_len - count);
            var result = GCInternal.Newstr( (uint)newLength );
            var pResult = result.begin();
            var thisPtr = this.begin();

            // Copy this string without the ignored characters
            if (startIndex > 0)
            {
                GCInternal.memcpy(pResult, thisPtr, (uint)(startIndex * 2));
                pResult += startIndex;
            }
            // The tail copy is skipped when the removed range reaches the end.
            if (endIndex < this.m_len)
            {
                GCInternal.memcpy(pResult, thisPtr + endIndex, (uint)((this.m_len - endIndex) * 2));
            }

            return result;
        }

        [SkipLocalRoot]
        public static string Format(string format, object arg0)
        {
            if (format == null) AppDomain.ThrowArgumentNullException();

            // The trailing count tells FormatInternal how many of arg0 through arg2 are real
            // arguments, so "{1}" with one argument fails index validation.
            return FormatInternal(null, format, null, arg0, null, null, 1);
        }

        [SkipLocalRoot]
        public static string Format(string format, params object[] args)
        {
            // args must be non-null; its length becomes the argument count and replaces the
            // trailing 0.
            if (format == null || args == null) AppDomain.ThrowArgumentNullException();

            return FormatInternal(null, format, args, null, null, null, 0);
        }

        [SkipLocalRoot]
        public static string Format(string format, object arg0, object arg1, object arg2)
        {
            if (format == null) AppDomain.ThrowArgumentNullException();

            return FormatInternal(null, format, null, arg0, arg1, arg2, 3);
        }

        [SkipLocalRoot]
        public static string Format(string format, object arg0, object arg1)
        {
            if (format == null) AppDomain.ThrowArgumentNullException();

            return FormatInternal(null, format, null, arg0, arg1, null, 2);
        }

        [SkipLocalRoot]
        public static string Format(IFormatProvider provider, string format, object arg0)
        {
            if (format == null) AppDomain.ThrowArgumentNullException();

            // provider reaches ReplacementToString, where an ICustomFormatter it implements is
            // used before the argument's own formatting.
            return FormatInternal(provider, format, null, arg0, null, null, 1);
        }

        [SkipLocalRoot]
        public static string Format(IFormatProvider provider, string format, object arg0, object arg1)
        {
            if (format == null) AppDomain.ThrowArgumentNullException();

            return FormatInternal(provider, format, null, arg0, arg1, null, 2);
        }

        [SkipLocalRoot]
        public static string Format(IFormatProvider provider, string format, object arg0, object arg1, object arg2)
        {
            if (format == null) AppDomain.ThrowArgumentNullException();

            return FormatInternal(provider, format, null, arg0, arg1, arg2, 3);
        }

        [SkipLocalRoot]
        public static string Format(IFormatProvider provider, string format, params object[] args)
        {
            if (format == null || args == null) AppDomain.ThrowArgumentNullException();

            return FormatInternal(provider, format, args, null, null, null, 0);
        }

        public unsafe void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count)
        {
            if (destination == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            if (count < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (sourceIndex < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Written as count > Length - sourceIndex instead of adding the two, so the check
            // cannot overflow once sourceIndex is known to be non-negative.
            if (count > Length - sourceIndex)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Same subtraction form for the destination; destinationIndex must also be
            // non-negative.
            if (destinationIndex > destination.Length - count || destinationIndex < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Both pointers are offset in chars before one memcpy of count * 2 bytes.
            var dst = (char*)GCInternal.arraybuffer(destination) + destinationIndex;
            var src = this.begin() + sourceIndex;

            GCInternal.memcpy( dst, src, (uint)(count * 2) );
        }

        [SkipLocalRoot]
        public string PadRight(int totalWidth)
        {
            return this.PadRight(totalWidth, ' ');
        }

        [SkipLocalRoot]
        public unsafe string PadRight(int totalWidth, char paddingChar)
        {
            // The uint cast rejects negative widths along with widths over 65535.
            if ((uint)totalWidth > UInt16.MaxValue)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // A width at or below the length returns this unchanged; otherwise the chars are
            // copied and the rest filled, so "ab".PadRight(5, '*') gives "ab***".
            if (totalWidth <= m_len)
            {
                return this;
            }

            string result = GCInternal.Newstr((uint)totalWidth);
            var    p      = result.begin();

            GCInternal.memcpy( p, this.begin(), m_len * 2u );
            // CharInit fills the totalWidth - m_len slots after the copied text with paddingChar.
            GCInternal.CharInit( p + m_len, totalWidth - m_len, paddingChar );

            return result;
        }

        public string PadLeft(int totalWidth)
        {
            return this.PadLeft(totalWidth, ' ');
        }

        [SkipLocalRoot]
        public unsafe string PadLeft(int totalWidth, char paddingChar)
        {
            if ((uint)totalWidth > UInt16.MaxValue)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            if (totalWidth <= m_len)
            {
                return this;
            }

            string result  = GCInternal.Newstr((uint)totalWidth);
            var    p       = result.begin();
            // The padding goes first: "ab".PadLeft(5, '*') writes 3 stars and then the text,
            // giving "***ab".
            int    padding = totalWidth - m_len;

            GCInternal.CharInit( p, padding, paddingChar );
            GCInternal.memcpy( p + padding, this.begin(), m_len * 2u );

            return result;
        }

        public int LastIndexOfAny(char[] anyOf)
        {
            return this.LastIndexOfAny(anyOf, this.m_len - 1, this.m_len);
        }

        public int LastIndexOfAny(char[] anyOf, int startIndex)
        {
            return this.LastIndexOfAny(anyOf, startIndex, startIndex + 1);
        }

        public unsafe int LastIndexOfAny(char[] anyOf, int startIndex, int count)
        {
            if (anyOf == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            // An empty string returns -1 before the range checks, which would otherwise reject the
            // startIndex -1 that the one-argument overload passes.
            if (this.m_len == 0)
            {
                return -1;
            }

            if (count < 0 || startIndex < 0 || startIndex >= this.m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // A window reaching before index 0 throws rather than being clipped.
            if (startIndex - count + 1 < 0)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            char* pThisPtr = begin();
            int   anyOfLen = anyOf.Length;

            // Walks from startIndex down to startIndex - count + 1 and returns the first position
            // whose char appears in anyOf.
            for (int end = startIndex - count, pos = startIndex; pos > end; pos--)
            {
                char ch = pThisPtr[pos];

                for (int j = 0; j < anyOfLen; j++)
                {
                    if (ch == anyOf[j])
                    {
                        return pos;
                    }
                }
            }

            return -1;
        }

        [SkipLocalRoot]
        public unsafe string Insert(int startIndex, string value)
        {
            if (value == null)
            {
                AppDomain.ThrowArgumentNullException();
            }

            // The uint cast rejects negative indices; startIndex may equal m_len, which appends
            // value.
            if ((uint)startIndex > m_len)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            // Inserting an empty string returns this without allocating.
            if (value.m_len == 0)
            {
                return this;
            }

            // "abc".Insert(1, "XY") gives length 5: the prefix "a", then "XY", then "bc".
            int newLength = m_len + value.m_len;
            if (newLength > UInt16.MaxValue)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            string result   = GCInternal.Newstr((uint)newLength);
            var    pResult  = result.begin();
            var    thisPtr  = this.begin();
            var    valuePtr = value.begin();

            if (startIndex > 0)
            {
                GCInternal.memcpy(pResult, thisPtr, (uint)(startIndex * 2));
                pResult += startIndex;
            }

            GCInternal.memcpy(pResult, valuePtr, value.m_len * 2u);
            pResult += value.m_len;

            // Copies the rest of this after the inserted text; at startIndex == m_len this copies
            // zero bytes.
            GCInternal.memcpy(pResult, thisPtr + startIndex, (uint)((m_len - startIndex) * 2));

            return result;
        }

        public override unsafe int GetHashCode()
        {
            int hash = 0;
            var p    = this.begin();
            var end  = p + m_len;

            for (; p < end; p++)
            {
                // (hash << 5) - hash equals hash * 31, so each char is folded in as hash * 31 + c,
                // wrapping on overflow in the default unchecked context: "ab" gives 97 * 31 + 98 =
                // 3105.
                hash = (hash << 5) - hash + *p;
            }

            return hash;
        }

        /// <summary>
        /// Same formula over upper-cased chars, so strings that differ only in case hash alike as
        /// long as Char.ToUpper maps their chars alike. The result differs from GetHashCode: "a"
        /// gives 97 there but 65 here.
        /// </summary>
        internal unsafe int GetCaseInsensitiveHashCode()
        {
            int hash = 0;

            // Pins the object and reads from m_first directly instead of calling begin().
            fixed (ushort* first = &this.m_first)
            {
                char* p   = (char*)first;
                char* end = p + m_len;

                for (; p < end; p++)
                {
                    hash = (hash << 5) - hash + Char.ToUpper(*p);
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
            return new CharEnumerator(this);
        }

        public unsafe int CompareTo(String strB)
        {
            var pA     = this.begin();
            var pB     = strB.begin();
            int result = 0;
            int len    = m_len;

            // When the lengths differ, result is preset to the answer for an equal common prefix,
            // and len is trimmed to the shorter string so the loop never reads past it.
            if (m_len < strB.m_len)
            {
                result = -1;
            }
            else if (m_len > strB.m_len)
            {
                len    = strB.m_len;
                result = 1;
            }

            // The first differing char decides and its numeric difference is returned: "abc"
            // against "abd" gives -1. "ab" against "abc" matches for 2 chars and falls through to
            // the preset -1.
            for (int i = 0; i < len; i++)
            {
                int diff = pA[i] - pB[i];
                if (diff != 0)
                {
                    return diff;
                }
            }

            return result;
        }

        /// <summary>
        /// Null sorts before any string, so comparing with null returns 1; a non-string obj fails
        /// the cast with InvalidCastException.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj != null)
            {
                return this.CompareTo((String)obj);
            }

            return 1;
        }

        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }

        /// <summary>
        /// The numeric conversions all pass this and the provider to the matching Convert method.
        /// </summary>
        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(this, provider);
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            // Returns the first char, and an empty string throws through the indexer's range
            // check.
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

        /// <summary>
        /// Returns a new string from Newstr rather than this, unlike ToString.
        /// </summary>
        [SkipLocalRoot]
        public unsafe object Clone()
        {
            return GCInternal.Newstr( this.begin(), m_len );
        }

        IEnumerator<char> IEnumerable<char>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Builds src1, a dot and src2 from two byte runs; charinit widens each run into chars.
        /// </summary>
        internal static unsafe string ConcatDottedAscii(byte* src1, int length1, byte* src2, int length2)
        {
            // The +1 reserves the dot: runs of 3 and 4 bytes give an 8-char result.
            uint totalLength = (uint)(length1 + length2 + 1);
            if (totalLength > UInt16.MaxValue)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            string result = GCInternal.Newstr(totalLength);
            var    p      = result.begin();

            GCInternal.charinit(p, (sbyte*)src1, length1);
            p += length1;
            *p++ = '.';
            GCInternal.charinit(p, (sbyte*)src2, length2);

            return result;
        }

        /// <summary>
        /// Same layout as ConcatDottedAscii, but each part is decoded with encoding.
        /// </summary>
        internal static unsafe string ConcatDotted(byte* src1, int length1, byte* src2, int length2, Encoding encoding)
        {
            // Each part is sized in chars before decoding, so the dot lands right after the len1
            // decoded chars of the first part.
            int  len1        = encoding.GetCharCount(src1, length1);
            int  len2        = encoding.GetCharCount(src2, length2);
            uint totalLength = (uint)(len1 + len2 + 1);

            if (totalLength > UInt16.MaxValue)
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            string result = GCInternal.Newstr(totalLength);
            var    p      = result.begin();

            encoding.GetChars(src1, length1, p, len1);
            p += len1;
            *p++ = '.';
            encoding.GetChars(src2, length2, p, len2);

            return result;
        }

        /// <summary>
        /// Narrows each char to its low byte, so chars above 255 lose their high bits.
        /// </summary>
        internal unsafe byte[] ToAnsi()
        {
            int    len    = m_len;
            // One byte more than len is allocated; that last byte stays zero from array
            // initialisation when SetLengthInternal(len) is applied below.
            byte[] result = new byte[len + 1];
            var    src    = this.begin();
            byte*  dst    = GCInternal.arraybuffer(result);

            for (int i = 0; i < len; i++)
            {
                dst[i] = (byte)src[i];
            }

            result.SetLengthInternal(len);

            return result;
        }

        /// <summary>
        /// True when every char is at most 127, including for an empty string; this is the same
        /// threshold Create(sbyte*) uses before choosing NewAnsi.
        /// </summary>
        internal unsafe bool IsAnsi()
        {
            int len = m_len;
            var p   = this.begin();

            for (int i = 0; i < len; i++)
            {
                int ch = p[i];
                if (ch > 127)
                {
                    return false;
                }
            }

            return true;
        }

        [SkipBoundaryCheck]
        internal static unsafe string FormatInternal(
                                        IFormatProvider provider            , // = null
                                        string format                       ,
                                        object[] args                       , // = null
                                        object arg0          = null         ,
                                        object arg1          = null         ,
                                        object arg2          = null         ,
                                        int    nFormatArgs   = 0            )
        {
            // FastThreshold caps how many FormatReplacement records the first parse may write into
            // the stack buffer; BufThreshold caps the format length kept in the stack char buffer.
            const int FastThreshold = 30;
            const int BufThreshold = 125;
            // dummy1 holds format2, the brace-free copy of the format, and dummy2 holds the
            // replacement records while both fit.
            UShortBuffer256 dummy1 = default(UShortBuffer256);
            UShortBuffer256 dummy2 = default(UShortBuffer256);

            // the format1 string is designed to be stored stack allocated.
            char* pFormat1 = (char*)&dummy1;
            // The stack buffer is reinterpreted as an array of FormatReplacement records.
            FormatReplacement* pReplacements = (FormatReplacement*)&dummy2;
            FormatReplacement[]       formatReplBuffer = null;
            string                    formatBuf    = null;

            int format1Length = format.m_len;

            // Make sure we don't overrun the stack allocated buffer of format1
            if (format1Length > BufThreshold)
            {
                // If our format string is longer than the stack string buffer we allocate a heap
                // string buffer.
                formatBuf = GCInternal.Newstr( (uint)format1Length );
                pFormat1 = formatBuf.begin();
            }

            int nargs = nFormatArgs;
            // With an args array, its length replaces nFormatArgs and its first three items are
            // copied into arg0 through arg2, so the lookups below can try those first.
            if (args != null)
            {
                nargs = args.Length;

                if (nargs > 0)
                {
                    arg0 = args[0];
                }
                if (nargs > 1)
                {
                    arg1 = args[1];
                }
                if (nargs > 2)
                {
                    arg2 = args[2];
                }
            }

            // Generate the FormatReplacement structures, and fill in
            // most of it.    Create a buffer that is guaranteed to be big
            // enough to hold the "language 2" format string.
            int format2Length = 0;
            // The first parse writes at most FastThreshold records but still counts every
            // placeholder, so numReplacements tells whether the stack buffer was large enough.
            int numReplacements = ParseReplacements2(format, pFormat1, pReplacements, FastThreshold, nargs, ref format2Length);

            // For performance reason we create a fast path where no
            // heap allocation is used.   If the number of replacements
            // is small enough we parse the format replacements into
            // a stack allocated buffer, and jump to an optimized routine.
            if (numReplacements > FastThreshold)
            {
                // slowpath: allocate a larger buffer and reparse the arguments
                formatReplBuffer = new FormatReplacement[numReplacements];
                pReplacements = (FormatReplacement*)formatReplBuffer.Begin();
                ParseReplacements2(format, pFormat1, pReplacements, numReplacements, nargs, ref format2Length);
            }

            // Fastpath for formatting with 3 or less replacements.
            if( numReplacements <= 3) 
            {
                // With at most three arguments, the separately passed arg0 through arg2 are used;
                // with more, the array overload indexes args directly.
                if (nargs <= 3)
                {
                    return FormatReplace3(provider, arg0, arg1, arg2, pFormat1, pReplacements, numReplacements, format2Length);
                }
                else
                {
                    return FormatReplace3(provider, args, pFormat1, pReplacements, numReplacements, format2Length);
                }
            }
           

            // The length starts at format2's length; each placeholder then swaps the spec chars it
            // occupies in format2 for its rendered length. "x{0:D2}y" gives format2 "xD2y" of
            // length 4, and rendering 7 as "07" gives 4 + 2 - 2 = 4.
            int resultLength = format2Length;

            // create the array list for replacement strings
            FormatReplacement* pReplacement = pReplacements;
            string [] strings       = new string[numReplacements];
            pReplacement = pReplacements;
            Object indexObject;

            for (int i = 0; i < numReplacements; i++ )
            {
                indexObject = arg0;
                int currentIndex = pReplacement->m_index;
                // Index 0 uses arg0, and 1 and 2 use arg1 and arg2. A higher index passes parsing
                // only when nargs exceeds 3, which happens only through args.
                if (currentIndex > 0)
                {
                    if (currentIndex == 1) indexObject = arg1;
                    else if (currentIndex == 2) indexObject = arg2;
                    else indexObject = args[currentIndex];
                }

                String replStr = ReplacementToString(pReplacement, pFormat1, indexObject, provider);

                // Grows or shrinks the total by the difference between the rendered length and the
                // spec length it replaces.
                resultLength += replStr.m_len -
                                      pReplacement->m_formatlength;

                strings[i]   = replStr;
                ++pReplacement;
            }

            // limit the length of a string to 64k
            if ( resultLength > 65535 )
                AppDomain.ThrowFormatException();

            // The result is allocated once at the computed length; the loop below must fill it
            // exactly.
            String resultString = GCInternal.Newstr( (uint)resultLength );
            var pResult         = resultString.begin();
            var pResultTerm     = pResult + resultLength;

            // lastFormat2Pos tracks how far format2 has been copied, so each literal run is copied
            // once.
            int lastFormat2Pos = 0;
            pReplacement       = pReplacements;

            for (int i = 0; i < numReplacements; i++)
            {
                string replStr = strings[i];

                // ReplacementAppend copies the literal run up to each record, skips its spec chars
                // and appends the rendered string.
                pResult = ReplacementAppend(pReplacement, replStr, pResult, pFormat1, ref lastFormat2Pos);
                ++pReplacement;
            }

            // Whatever follows the last placeholder in format2 is copied as the tail.
            int copyLength = format2Length - lastFormat2Pos;
            if (copyLength > 0)
            {
                GCInternal.memcpy( pResult, pFormat1 + lastFormat2Pos, (uint)(copyLength * 2) );
                pResult += copyLength;
            }

            // The write pointer must land exactly on the precomputed end; otherwise
            // ExecutionEngineException is thrown rather than returning a malformed string.
            if (pResult != pResultTerm) AppDomain.ThrowExecutionEngineException();
            if (copyLength < 0) AppDomain.ThrowExecutionEngineException();

            return resultString;
        }

        /// <summary>
        /// Handles at most three placeholders with at most three arguments: rendered strings are
        /// held in three locals instead of an array and then appended in record order.
        /// </summary>
        private static unsafe string FormatReplace3(
                                        IFormatProvider provider        ,
                                        object arg0                     ,
                                        object arg1                     ,
                                        object arg2                     ,
                                        char* pFormat2                  ,
                                        FormatReplacement* pReplacements,
                                        int nReplacements               ,
                                        int format2Length               )
        {
          
            string str0 = null;
            string str1 = null;
            string str2 = null;

            // Same length accounting as FormatInternal: format2's length adjusted by each rendered
            // length minus its spec length.
            int resultLength = format2Length;

            // create the array list for replacement strings
            FormatReplacement* pReplacement = pReplacements;
            Object indexObject = null;

            for (int i = 0; i < nReplacements; i++)
            {
                // get object
                indexObject = arg0;
                int currentIndex = pReplacement->m_index;
                // Parsing rejects indices at or above nargs, which is 3 or less here, so any index
                // above 1 means arg2.
                if (currentIndex > 0)
                {
                    if (currentIndex == 1) indexObject = arg1;
                    else indexObject = arg2;
                }
                String replStr = ReplacementToString(pReplacement, pFormat2, indexObject, provider);

                resultLength += replStr.m_len -
                                      pReplacement->m_formatlength;

                // The i-th rendered string goes to the i-th local, matching the order in which the
                // records are appended below.
                if (i == 0)
                    str0 = replStr;
                else if (i == 1)
                    str1 = replStr;
                else
                    str2 = replStr;

                ++pReplacement;
            }

            // limit the size of string to 64k
            if ( resultLength > 65535 )
                AppDomain.ThrowFormatException();

            // allocate result
            String resultString = GCInternal.Newstr( (uint)resultLength );
            var pResult         = resultString.begin();
            var pResultTerm     = pResult + resultLength;

            int lastFormat2Pos = 0;
            // Records are appended in order because ReplacementAppend only moves lastFormat2Pos
            // forward.
            if (nReplacements == 1)
            {
                pResult = ReplacementAppend(pReplacements, str0, pResult, pFormat2, ref lastFormat2Pos);
            }
            else if (nReplacements == 2)
            {
                pResult = ReplacementAppend(pReplacements, str0, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacements + 1, str1, pResult, pFormat2, ref lastFormat2Pos);
            } 
            else if (nReplacements == 3)
            {
                pResult = ReplacementAppend(pReplacements, str0, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacements + 1, str1, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacements + 2, str2, pResult, pFormat2, ref lastFormat2Pos);
            } 

            // The format2 tail after the last placeholder is copied, and the end check below
            // confirms the precomputed length.
            int copyLength = format2Length - lastFormat2Pos;
            if (copyLength > 0)
            {
                GCInternal.memcpy( pResult, pFormat2 + lastFormat2Pos, (uint)(copyLength * 2) );
                pResult += copyLength;
            }

            if (pResult != pResultTerm) AppDomain.ThrowExecutionEngineException();
            if (copyLength < 0) AppDomain.ThrowExecutionEngineException();

            return resultString;
        }

        /// <summary>
        /// Used when there are at most three placeholders but more than three arguments, so each
        /// record's index reads args directly.
        /// </summary>
        private static unsafe string FormatReplace3(
                                        IFormatProvider provider        ,
                                        object[]  args                  ,
                                        char* pFormat2                  ,
                                        FormatReplacement* pReplacements,
                                        int nReplacements               ,
                                        int format2Length               )
        {

            string str0 = "";
            string str1 = "";
            string str2 = "";

            int resultLength = format2Length;

            // create the array list for replacement strings
            FormatReplacement* pReplacement = pReplacements;

            for (int i = 0; i < nReplacements; i++)
            {
                // get object
                int currentIndex = pReplacement->m_index;
                // Parsing already checked the index against args.Length, so this read stays in
                // range.
                Object indexObject = args[currentIndex];
                String replStr = ReplacementToString(pReplacement, pFormat2, indexObject, provider);
                resultLength += replStr.m_len - pReplacement->m_formatlength;

                if (i == 0)
                    str0 = replStr;
                else if (i == 1)
                    str1 = replStr;
                else
                    str2 = replStr;

                ++pReplacement;
            }

            // limit the size of string to 64k
            if ( resultLength > 65535 )
                AppDomain.ThrowFormatException();

            // allocate result
            String resultString = GCInternal.Newstr( (uint)resultLength );
            var pResult         = resultString.begin();
            var pResultTerm     = pResult + resultLength;

            int lastFormat2Pos = 0;
            if (nReplacements == 1)
            {
                pResult = ReplacementAppend(pReplacements, str0, pResult, pFormat2, ref lastFormat2Pos);
            } 
            else if (nReplacements == 2)
            {
                pResult = ReplacementAppend(pReplacements, str0, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacements + 1, str1, pResult, pFormat2, ref lastFormat2Pos);
            }
            else if (nReplacements == 3)
            {
                pResult = ReplacementAppend(pReplacements, str0, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacements + 1, str1, pResult, pFormat2, ref lastFormat2Pos);
                pResult = ReplacementAppend(pReplacements + 2, str2, pResult, pFormat2, ref lastFormat2Pos);
            }

            int copyLength = format2Length - lastFormat2Pos;
            if (copyLength > 0)
            {
                GCInternal.memcpy( pResult, pFormat2 + lastFormat2Pos, (uint)(copyLength * 2) );
                pResult += copyLength;
            }

            if (pResult != pResultTerm) AppDomain.ThrowExecutionEngineException();
            if (copyLength < 0) AppDomain.ThrowExecutionEngineException();

            return resultString;
        }

        /// <summary>
        /// Raises FormatException through AppDomain for every malformed format that
        /// ParseReplacements2 detects.
        /// </summary>
        private static void ParseFormatException(int formatpos)
        {
            AppDomain.ThrowFormatException();
        }

        /*
          FormatReplacement
          A structure describing the format of a format replacement in format1.
        */
        internal struct FormatReplacement
        {
            // index of the argument to be replaced
            public ushort m_index;
            // position in format2 where this replacement starts
            public ushort m_pos;
            // length of the format specifier
            public ushort m_formatlength;
            // alignment specifier
            public short m_align;
        }

        /// <summary>
        /// One pass over format1 writes the brace-free format2 into pFormat2 and one
        /// FormatReplacement per placeholder. Doubled braces become a single literal brace. A '{'
        /// starts a placeholder with an index below argsLength, an optional ',' plus signed
        /// alignment, then '}' or ':' followed by spec chars copied into format2 until the closing
        /// '}'. Records past replacementsLength - 1 overwrite the last slot, but every placeholder
        /// is still counted.
        /// </summary>
        private static unsafe int ParseReplacements2(
                                        string format1                  ,
                                        char* pFormat2                  ,
                                        FormatReplacement* pReplacements ,
                                        int replacementsLength          ,
                                        int argsLength                  ,
                                        ref int format2Length          )
        {
            var pFormat1Ptr  = format1.begin();
            var pFormat1Term = pFormat1Ptr + format1.m_len;

            // format2Ptr only moves forward, so format2 is never longer than format1 and fits a
            // buffer of format1's length.
            char* format2Ptr = pFormat2;
            FormatReplacement* pReplacement = pReplacements;

            // states
            bool inLeftBrace = false;
            // number of replacements
            int nReplacements = 0;

            // Any char that is not a brace is copied to format2 unchanged, including a
            // placeholder's spec chars after ':'.
            for (char* pFormat1 = pFormat1Ptr ; pFormat1 < pFormat1Term; ++pFormat1)
            {
                char cch1 = *pFormat1;

                if (cch1 == '{')
                {
                    // "{{" emits a single '{' into format2 and skips the second brace.
                    if (pFormat1[1] == '{' && pFormat1 + 1 < pFormat1Term)
                    {
                        *format2Ptr = '{';
                        ++format2Ptr;
                        ++pFormat1;
                    }
                    else
                    {
                        // A '{' inside an open placeholder is an error; placeholders do not nest.
                        if (inLeftBrace)
                        {
                            ParseFormatException((int)(pFormat1 - pFormat1Ptr));
                        }

                        // The count rises before the index is parsed, so even a placeholder that
                        // fails validation has been counted when the exception is raised.
                        ++nReplacements;
                        ++pFormat1; // advance to the next character
                        inLeftBrace = true;
                        int tempAlign = 0;

                        // parse the rest of the format string to get the parameter index
                        int tempIndex;
                        // parsedLen is the number of chars consumed; zero means no index was
                        // found, and an index at or beyond argsLength is also rejected.
                        int parsedLen = Int32.TryParseInteger(pFormat1, pFormat1Term, NumberStyles.AllowTrailingWhite, out tempIndex);
                        if (parsedLen == 0 || tempIndex >= argsLength)
                        {
                            ParseFormatException((int)(pFormat1 - pFormat1Ptr));
                        }

                        // advance the pointer to the next item after the index.
                        pFormat1 += parsedLen;

                        // are we on a comma?
                        if (*pFormat1 == ',')
                        {
                            ++pFormat1;
                            parsedLen = Int32.TryParseInteger(pFormat1, pFormat1Term, NumberStyles.Integer, out tempAlign);
                            // The alignment must fit a short with room at both ends: -32768 and
                            // 32767 themselves are rejected.
                            if (parsedLen == 0 || tempAlign <= -32768 || tempAlign >= 32767)
                            {
                                ParseFormatException((int)(pFormat1 - pFormat1Ptr));
                            }
                            pFormat1 += parsedLen;
                        }

                        // m_pos records where this placeholder's spec will start in format2;
                        // nothing has been written for it yet, so that is the current write
                        // position.
                        pReplacement->m_pos = (ushort)(format2Ptr - pFormat2);
                        pReplacement->m_index = (ushort)tempIndex;
                        pReplacement->m_align = (short)tempAlign;
                        pReplacement->m_formatlength = 0;

                        cch1 = *pFormat1;
                        // After the index and alignment only ':' (a spec follows) or '}' (no spec,
                        // so the length stays 0) may appear.
                        switch (cch1)
                        {
                        case ':':
                            break;      // Look for the format specifier next
                        case '}':
                            // A placeholder closed here has no spec; the record pointer advances
                            // only while the buffer has room.
                            inLeftBrace = false;
                            if (nReplacements < replacementsLength)
                            {
                                ++pReplacement;
                            }
                            break;
                        default:
                            ParseFormatException((int)(pFormat1 - pFormat1Ptr));
                            break;
                        }
                    }
                }
                else if (cch1 == '}')
                {
                    // "}}" emits a single '}' into format2.
                    if (pFormat1[1] == '}' && pFormat1 + 1 < pFormat1Term)
                    {
                        *format2Ptr = '}';
                        ++format2Ptr;
                        ++pFormat1;
                    }
                    else
                    {
                        // A lone '}' outside a placeholder is an error.
                        if (!inLeftBrace)
                        {
                            ParseFormatException((int)(pFormat1 - pFormat1Ptr));
                        }

                        inLeftBrace = false;
                        // The spec length is everything written to format2 since m_pos: "{0:D2}"
                        // records a length of 2.
                        int currentPos = (int)(format2Ptr - pFormat2);
                        pReplacement->m_formatlength = (ushort)(currentPos - pReplacement->m_pos);

                        if (nReplacements < replacementsLength)
                        {
                            ++pReplacement;
                        }
                    }
                }
                else
                {
                    // just copy the character down to the result.
                    *format2Ptr = cch1;
                    ++format2Ptr;
                }
            }

            // If we ended up in the trailing information, throw an exception
            if (inLeftBrace)
            {
                ParseFormatException(format1.Length);
            }

            // finish building the second format string, copy it into the param, total the lengths.
            // replacement array generation has been completed.
            format2Length = (int)(format2Ptr - pFormat2);
            return nReplacements;
        }

        /*
        * ReplacementToString
        * Produce the string result of executing the specified ReplacementPattern on the given object.
        * uses pFormat2 to access the format specifier.
        */
        private static unsafe String ReplacementToString(
                                       FormatReplacement* pReplacement,
                                       char* pFormat2,
                                       Object indexObject,
                                       IFormatProvider provider)
        {
            string format1Spec = null;
            string resultStr = null;

            // A zero spec length leaves format1Spec null, so no format string is passed on.
            if ((*pReplacement).m_formatlength > 0)
            {
                pFormat2 += (*pReplacement).m_pos;

                // Generate format specification for given replacement.
                if ((*pReplacement).m_formatlength == 1)
                {
                    // The one-char specs D, X, x, G, E and e reuse string literals instead of
                    // allocating a new string.
                    int ch = *pFormat2;
                    // common cases are quickly converted to a shared constant
                    if (ch == 'D')
                        format1Spec = "D";
                    else if (ch == 'X')
                        format1Spec = "X";
                    else if (ch == 'x')
                        format1Spec = "x";
                    else if (ch == 'G')
                        format1Spec = "G";
                    else if (ch == 'E')
                        format1Spec = "E";
                    else if (ch == 'e')
                        format1Spec = "e";
                    else
                        format1Spec = GCInternal.Newstr(pFormat2, 1);
                }
                else
                {
                    format1Spec = GCInternal.Newstr(pFormat2, (uint)(*pReplacement).m_formatlength);
                }
            }

            // A null argument renders as the empty string, which alignment can still pad.
            if (indexObject != null)
            {
                // If provider wants custom formatter, give the object the first chance at 
                // defining and overriding the default formatting as well
                ICustomFormatter formatter = (object)provider as ICustomFormatter;
                // A provider that implements ICustomFormatter takes precedence over the argument's
                // own IFormattable; other objects fall back to ToString, which receives no spec.
                if (formatter != null)
                {
                    resultStr = formatter.Format( format1Spec, indexObject, provider );
                }
                else
                {
                    IFormattable formattable = indexObject as IFormattable;
                    if (formattable != null)
                    {
                        resultStr = formattable.ToString(format1Spec, provider);
                    }
                    else
                    {
                        resultStr = indexObject.ToString();
                    }
                }
            }
            else
            {
                // If indexObj is null, return string empty
                resultStr = GCInternal.EmptyString;
            }

            // A nonzero alignment pads the rendered string in AlignString, and its sign chooses
            // the side.
            if ((*pReplacement).m_align != 0)
            {
                resultStr = AlignString(resultStr, (*pReplacement).m_align);
            }

            return resultStr;
        }

        /// <summary>
        /// Copies format2 from lastFormat2Pos up to the record's m_pos, skips the record's spec
        /// chars, appends the rendered string and returns the advanced write pointer. Records must
        /// be applied in increasing m_pos order, since lastFormat2Pos only moves forward. For
        /// "xD2y" the first call writes "x" and "07" and leaves lastFormat2Pos at 3.
        /// </summary>
        private static unsafe char* ReplacementAppend(
                                        FormatReplacement* pReplacement ,
                                        String             append       ,
                                        char*              pResult      ,
                                        char*              pFormat2     ,
                                        ref int lastFormat2Pos         )
        {
            // Nothing is copied when the placeholder starts right where the previous one ended.
            int copyLength = (*pReplacement).m_pos - lastFormat2Pos;
            if (copyLength > 0)
            {
                GCInternal.memcpy( pResult, pFormat2 + lastFormat2Pos, (uint)(copyLength * 2) );
                pResult += copyLength;
                lastFormat2Pos = lastFormat2Pos + copyLength;
            }

            // Skipping m_formatlength drops the spec chars from the output, because they only
            // served as the format string.
            lastFormat2Pos = lastFormat2Pos + ((*pReplacement).m_formatlength)      ;

            var pAppendTransit = append.begin();
            GCInternal.memcpy( pResult, pAppendTransit, append.m_len * 2u );
            pResult += append.m_len;

            return pResult;
        }

        /*
        * AlignString
        * align the string to the left or right, depending on sign'ness of align
        */
        private static unsafe string AlignString(string src, int align)
        {
            // Returns src when it already meets the width; otherwise it builds a string of align
            // spaces and copies src over its left or right end.
            var srcLen = src.m_len;

            // alignment is minimum width of output
            bool fLeftAlign = false;
            // A negative align means left-justify: the text comes first and spaces follow.
            if (align < 0)
            {
                align = -align;
                fLeftAlign = true;
            }

            // Alignment is a minimum width, so text already that long is returned unchanged.
            if (align <= srcLen)
                return src;

            // The result starts as align spaces, so the side the text does not cover keeps its
            // padding.
            string rep = new String(' ', align);

            var pSrcPtr = src.begin();
            var pRepPtr = rep.begin();

            // Format1 said that we want alignment left-justificed and padded on right
            if (fLeftAlign)
            {
                GCInternal.memcpy( pRepPtr, pSrcPtr, (uint)(srcLen * 2) );
            }
            // Format1 said that we want alignment right-justificed and padded on left.
            else
            {
                // temp is the number of leading spaces: width 4 with "ab" gives 2, so the result
                // is "  ab".
                int temp = align - srcLen;
                GCInternal.memcpy( pRepPtr + temp, pSrcPtr, (uint)(srcLen * 2) );
            }

            return rep;
        }

        /// <summary>
        /// Bit flags tested with &amp;: FromBegin and FromEnd are distinct bits, and Both sets both
        /// so TrimInternal runs each scan.
        /// </summary>
        enum eTrimMode : byte
        {
            None = 0x00,
            FromBegin = 0x01,
            FromEnd   = 0x10,
            Both      = FromBegin + FromEnd,
        };
    }
}

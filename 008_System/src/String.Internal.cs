namespace System
{
    public sealed partial class String
    {
        /// <summary>
        /// The address of the first character; the characters follow it contiguously.
        /// </summary>
        internal unsafe char* begin()
        {
            fixed( ushort* p = &this.m_first )
            {
                return (char*)p;
            }
        }

        /// <summary>
        /// Compares lengthA characters of strA from indexA with lengthB characters of strB from
        /// indexB, lowering both with ignoreCase. The first differing character decides,
        /// otherwise the shorter region orders first; the result is their difference.
        /// </summary>
        internal static unsafe int CompareOrdinalUnchecked( String strA, int indexA, int lengthA,
                                                            String strB, int indexB, int lengthB,
                                                            bool ignoreCase )
        {
            var p1 = strA.begin() + indexA;
            var p2 = strB.begin() + indexB;
            int len = lengthA < lengthB ? lengthA : lengthB;

            for( int index = 0;  index < len;  index++ )
            {
                char c1 = p1[index];
                char c2 = p2[index];
                if( c1 != c2 && ignoreCase )
                {
                    c1 = Char.ToLower( c1 );
                    c2 = Char.ToLower( c2 );
                }
                if( c1 != c2 ) return c1 - c2;
            }

            return lengthA - lengthB;
        }
    }
}

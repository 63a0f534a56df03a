/*
 * Reports whether a character occurs in a string by searching for it with IndexOfAny.
 */
using System;

namespace PLCnextBase.Commons.Util
{
    public abstract class StringUtils
    {
        public static bool Contains( string value, char chr )
        {
            char[] data = { chr };
            return ( -1 != value.IndexOfAny( data ) );
        }
    }
}

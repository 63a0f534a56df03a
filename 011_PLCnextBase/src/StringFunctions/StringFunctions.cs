/*
 * Provides IEC 61131 STRING functions that replace all or only the first match of a search text,
 * change letter case, and trim whitespace at the end, the start or both ends. Each __Process reads
 * IecStringEx inputs by ref and writes into the output parameter that carries the function's own
 * name. The replace and trim functions convert the IEC bytes to a .NET string, work on that, and
 * write the result back with Init. Case conversion copies the input to the output and edits those
 * bytes in place.
 */
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using System;
using System.Iec61131Lib;

namespace PLCnextBase.StringFunctions
{
    #region enum type definitions

    #endregion


    #region struct type definitions

    #endregion


    #region function block definitions

    #endregion


    #region function definitions

    [Function, DataType("STRING")]
    public unsafe static class PBCL_StringReplaceAll_1
    {
        [Execution()]
        public unsafe static void __Process([Output, DataType("STRING")]ref IecStringEx PBCL_StringReplaceAll_1, [Input, DataType("STRING")]ref IecStringEx strValue, [Input, DataType("STRING")]ref IecStringEx strSearch, [Input, DataType("STRING")]ref IecStringEx strReplace)
        {
            // An empty value or an empty search text passes the value through unchanged. The
            // empty-search check also keeps string.Replace from being called with an empty search
            // string, which would throw.
            if (strValue.currentLength != 0 && strSearch.currentLength != 0)
            {
                string strVal = new string((sbyte*)strValue.GetIecString());
                string strSrch = new string((sbyte*)strSearch.GetIecString());
                string strRepl = new string((sbyte*)strReplace.GetIecString());
                // Every non-overlapping occurrence is replaced. For example, "a-b-c" with search
                // "-" and replacement "+" gives "a+b+c".
                PBCL_StringReplaceAll_1.Init(strVal.Replace(strSrch, strRepl));
            }
            else
            {
                PBCL_StringReplaceAll_1.Init(new string((sbyte*)strValue.GetIecString()));
            }
        }
    }

    [Function, DataType("STRING")]
    public unsafe static class PBCL_StringReplace_1
    {
        [Execution()]
        public unsafe static void __Process([Output, DataType("STRING")]ref IecStringEx PBCL_StringReplace_1, [Input, DataType("STRING")]ref IecStringEx strValue, [Input, DataType("STRING")]ref IecStringEx strSearch, [Input, DataType("STRING")]ref IecStringEx strReplace)
        {
            // Same guard as in the replace-all function. Without it, an empty search would match
            // at position 0.
            if (strValue.currentLength != 0 && strSearch.currentLength != 0)
            {
                string strVal = new string((sbyte*)strValue.GetIecString());
                string strSrch = new string((sbyte*)strSearch.GetIecString());
                string strRepl = new string((sbyte*)strReplace.GetIecString());
                int pos = strVal.IndexOf(strSrch);
                if (pos >= 0)
                {
                    // Only the first match is replaced, by joining the prefix, the replacement and
                    // the rest. For example, "a-b-c" gives pos 1, so the result is "a" + "+" +
                    // "b-c" = "a+b-c".
                    PBCL_StringReplace_1.Init(strVal.Substring(0, pos) + strRepl
                      + strVal.Substring(pos + strSrch.Length));
                }
                else
                {
                     // When there is no match, the input bytes are copied straight to the output
                     // without a .NET string round trip.
                     IecStringEx.Copy(strValue.GetIecString(), ref PBCL_StringReplace_1);
                }
            }
            else
            {
                IecStringEx.Copy(strValue.GetIecString(), ref PBCL_StringReplace_1);
            }
        }
    }

    [Function, DataType("STRING")]
    public static unsafe class PBCL_StringToLower_1
    {
        [Execution()]
        public static unsafe void __Process([Output, DataType("STRING")]ref IecStringEx PBCL_StringToLower_1, [Input, DataType("STRING")]ref IecStringEx strValue)
        {
            // Copying first means the loop changes only the output buffer and leaves strValue
            // untouched.
            IecStringEx.Copy(strValue.GetIecString(), ref PBCL_StringToLower_1);

            byte* ptrOutput = PBCL_StringToLower_1.GetIecString();
            byte b;

            // The loop is bounded by the copied current length, so only bytes of the actual string
            // are visited.
            for (int i = 0; i < PBCL_StringToLower_1.currentLength; i++)
            {
                b = *ptrOutput;
                // Adding 32 moves a byte from the upper-case range to the lower-case one. For
                // example, 'A' (65) becomes 'a' (97).
                if (((b >= 'A') && (b <= 'Z')) || ((b >= 192) && (b <= 222))) // incl. Umlauts
                {
                    *ptrOutput = (byte)(b + 32);
                }
                ptrOutput++;
            }
        }
    }

    [Function, DataType("STRING")]
    public static unsafe class PBCL_StringToUpper_1
    {
        [Execution()]
        public static unsafe void __Process([Output, DataType("STRING")]ref IecStringEx PBCL_StringToUpper_1, [Input, DataType("STRING")]ref IecStringEx strValue)
        {
            IecStringEx.Copy(strValue.GetIecString(), ref PBCL_StringToUpper_1);

            byte* ptrOutput = PBCL_StringToUpper_1.GetIecString();
            byte b;

            for (int i = 0; i < PBCL_StringToUpper_1.currentLength; i++)
            {
                b = *ptrOutput;
                // Mirror of the lower-case conversion: subtracting 32 turns 'a' (97) into 'A'
                // (65).
                if (((b >= 'a') && (b <= 'z')) || ((b >= 224) && (b <= 254))) // incl. Umlauts
                {
                    *ptrOutput = (byte)(b - 32);
                }
                ptrOutput++;
            }
        }

    }

    [Function, DataType("STRING")]
    public static unsafe class PBCL_StringTrimEnd_1
    {
        /// <summary>
        /// Only space, tab, carriage return and line feed are removed. Other whitespace characters
        /// stay.
        /// </summary>
        private static char[] trimChars = new char[] { ' ', '\t', '\r', '\n' };

        [Execution()]
        public static  unsafe void __Process([Output, DataType("STRING")]ref IecStringEx PBCL_StringTrimEnd_1, [Input, DataType("STRING")]ref IecStringEx strValue)
        {
            // hint: not optimized, def.length of iec string shall be rather small

            string strVal = new string((sbyte*)strValue.GetIecString());
            PBCL_StringTrimEnd_1.Init(strVal.TrimEnd(trimChars), true); 
        }

    }

    [Function, DataType("STRING")]
    public static unsafe class PBCL_StringTrimStart_1
    {
        /// <summary>
        /// Same four characters as in the end-trim function, so the start and end trims remove the
        /// same set.
        /// </summary>
        private static char[] trimChars = new char[] { ' ', '\t', '\r', '\n' };

        [Execution()]
        public static unsafe void __Process([Output, DataType("STRING")]ref IecStringEx PBCL_StringTrimStart_1, [Input, DataType("STRING")]ref IecStringEx strValue)
        {
            // hint: not optimized, def.length of iec string shall be rather small

            string strVal = new string((sbyte*)strValue.GetIecString());
            PBCL_StringTrimStart_1.Init(strVal.TrimStart(trimChars), true);
        }
    }

    [Function, DataType("STRING")]
    public unsafe static class PBCL_StringTrim_1
    {
        [Execution()]
        public unsafe static void __Process([Output, DataType("STRING")]ref IecStringEx PBCL_StringTrim_1, [Input, DataType("STRING")]ref IecStringEx strValue)
        {
            // hint: not optimized, def.length of iec string shall be rather small
            string strVal = new string((sbyte*)strValue.GetIecString());
            // Trim() without arguments removes all Unicode whitespace, a wider set than the four
            // characters the start and end trim functions use.
            PBCL_StringTrim_1.Init(strVal.Trim(), true);
        }
    }

    #endregion
}

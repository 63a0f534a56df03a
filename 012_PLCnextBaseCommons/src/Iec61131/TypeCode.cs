/*
 * Defines numeric codes for the IEC 61131 elementary types and a lookup from IEC type names to
 * those codes. TypeInfo holds one static name table that both lookup methods read. Several names
 * share a code, so a code cannot be mapped back to the name it came from.
 */
using System;
using System.Collections.Generic;

namespace PLCnextBase.Commons.Iec61131
{
    /// <summary>
    /// The values are set explicitly and leave gaps, so they must not be renumbered or assumed to
    /// be contiguous. Empty is the default code, and Convert treats it like the plain integer
    /// codes.
    /// </summary>
    public enum TypeCode
    {
        Empty = 0,
        BOOL = 2,
        SINT = 4,
        USINT = 5,
        INT = 6,
        UINT = 7,
        DINT = 8,
        UDINT = 9,
        LINT = 10,
        ULINT = 11,
        REAL = 12,
        LREAL = 13,
        STRING = 14,
        TIME = 29,
        LTIME = 30,
        TIME_OF_DAY = 31, // aka: TOD
        LTIME_OF_DAY = 32,// aka: LTOD
        DATE = 33,
        LDATE = 34,
        DATE_AND_TIME = 35,
        LDATE_AND_TIME = 36
    }

    public static class TypeInfo
    {
        /// <summary>
        /// Keys are case-sensitive exact IEC names. A bit-string name maps to the code of the
        /// unsigned integer of its size, for example WORD maps to UINT.
        /// </summary>
        private static Dictionary<string, TypeCode> types = new Dictionary<string, TypeCode>()
        {
            {"BOOL", TypeCode.BOOL},
            {"BYTE", TypeCode.USINT},
            {"WORD", TypeCode.UINT},
            {"DWORD", TypeCode.UDINT},
            {"LWORD", TypeCode.ULINT},
            {"SINT", TypeCode.SINT},
            {"USINT", TypeCode.USINT},
            {"INT", TypeCode.INT},
            {"UINT", TypeCode.UINT},
            {"DINT", TypeCode.DINT},
            {"UDINT", TypeCode.UDINT},
            {"LINT", TypeCode.LINT},
            {"ULINT", TypeCode.ULINT},
            {"REAL", TypeCode.REAL},
            {"LREAL", TypeCode.LREAL},
            {"TIME", TypeCode.TIME},
            {"LTIME", TypeCode.LTIME},
            {"DATE", TypeCode.DATE},
            {"LDATE", TypeCode.LDATE},
            {"TOD", TypeCode.TIME_OF_DAY},
            {"TIME_OF_DAY", TypeCode.TIME_OF_DAY},
            {"LTOD", TypeCode.LTIME_OF_DAY},
            {"LTIME_OF_DAY", TypeCode.LTIME_OF_DAY},
            {"DATE_AND_TIME", TypeCode.DATE_AND_TIME},
            {"LDATE_AND_TIME", TypeCode.LDATE_AND_TIME},
            {"STRING", TypeCode.STRING}
        };
        
        /// <summary>
        /// Throws an ArgumentException that names the type when it is not in the table, so "Int" or
        /// "ARRAY" fail. A null name throws from the dictionary before that check.
        /// </summary>
        public static TypeCode GetDataType(string iecTypeName)
        {
            TypeCode iecType = TypeCode.Empty;
            if (!types.TryGetValue(iecTypeName, out iecType))
            {
                throw new ArgumentException(String.Format("Type `{0}` is not a known IEC61131 type", iecTypeName));
            }

            return iecType;
        }

        /// <summary>
        /// Non-throwing form: returns false and leaves iecType as Empty when the name is unknown.
        /// </summary>
        public static bool TryGetDataType(string iecTypeName, out TypeCode iecType)
        {
            iecType = TypeCode.Empty;
            return types.TryGetValue(iecTypeName, out iecType);
        }
    }
}

/*
 * Codes for the built-in types; the numbering skips 2, 15 and 17, so the values are not
 * contiguous.
 */
namespace System {
    public enum TypeCode {
        Empty = 0,
        Object = 1,
        Boolean = 3,
        Char = 4,
        SByte = 5,
        Byte = 6,
        Int16 = 7,
        UInt16 = 8,
        Int32 = 9,
        UInt32 = 10,
        Int64 = 11,
        UInt64 = 12,
        Single = 13,
        Double = 14,
        DateTime = 16,
        String = 18,
    }
}

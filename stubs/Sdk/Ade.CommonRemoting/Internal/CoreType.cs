// Stand-in for the remoting SDK's CoreType (Ade.CommonRemoting.Internal): the wire type code of
// a slot. The proxies spell some codes two ways (U1/Byte, U4/UInt32, I4/Int32, Boolean/Bool);
// each pair is one value.
namespace Ade.CommonRemoting.Internal
{
    /// <summary>
    /// Type code of an argument or result slot
    /// </summary>
    public enum CoreType
    {
        Void = 0,
        Boolean = 1,
        U1 = 2,
        U2 = 3,
        U4 = 4,
        I4 = 5,
        Enum = 6,
        Struct = 7,
        Array = 8,
        ComparableString = 9,
        Object = 10,
        DateTime = 11,
        Stream = 12,

        Bool = Boolean,
        Byte = U1,
        UInt32 = U4,
        Int32 = I4
    }
}

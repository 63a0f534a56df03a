// Stand-in for the embedded CLR SDK's System.Iec61131Lib.IecStringHead: the header of an IEC
// STRING as the runtime's natives see it; the characters follow it in place.
namespace System.Iec61131Lib
{
    /// <summary>
    /// Header of an IEC STRING: capacity and current length in characters
    /// </summary>
    public struct IecStringHead
    {
        public short maximumLength;
        public short currentLength;
    }
}

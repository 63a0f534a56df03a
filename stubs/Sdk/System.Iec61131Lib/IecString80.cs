// Stand-in for the embedded CLR SDK's System.Iec61131Lib.IecString80: an IEC STRING[80], the
// header and 80 characters plus terminator and padding (86 bytes).
using System.Runtime.InteropServices;

namespace System.Iec61131Lib
{
    /// <summary>
    /// IEC STRING[80]
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 86)]
    public struct IecString80
    {
        [FieldOffset(0)]
        public IecStringEx s;

        /// <summary>
        /// Pseudo-constructor the runtime calls: sets the capacity and empties the string
        /// </summary>
        public void ctor()
        {
            s.maximumLength = 80;
            s.Empty();
        }

        /// <summary>
        /// Sets the text, cut to 80 characters
        /// </summary>
        public void Init(string value)
        {
            s.maximumLength = 80;
            s.Init(value);
        }

        public override string ToString()
        {
            return s.ToString();
        }
    }
}

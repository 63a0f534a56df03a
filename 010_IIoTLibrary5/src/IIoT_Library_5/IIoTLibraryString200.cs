/*
 * Holds an IecStringEx at offset zero inside a fixed 206-byte struct tagged as a 200-character
 * string, and Init sets that string's maximum length to 200 and then empties it, so Init must run
 * before the string is used.
 */
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Diagnostics;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;

using System.Iec61131Lib;
using System.Runtime.InteropServices;

namespace IIoT_Library_5
{
    [StringAttribute(200)]
    [StructLayout(LayoutKind.Explicit, Size=200+6)]
    public struct IIoTLibraryString200
    {
        [FieldOffset(0)]
        public IecStringEx s;

        public void Init()
        {
            s.maximumLength = 200;
            s.Empty();
        }
    }
}

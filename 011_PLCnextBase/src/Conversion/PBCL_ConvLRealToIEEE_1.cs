//------------------------------------------------------------------------------
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
//------------------------------------------------------------------------------

namespace PLCnextBase.Conversion
{
/// <F>
/// Converts an IEC 61131 compliant real value to a 64 bit double IEEE 754 compliant floating point value
/// <F>
[Function]
public static class PBCL_ConvLRealToIEEE_1
{

	[Execution]
	public static unsafe void __Process(

	/// <DR>
	/// Bit string which represents an IEEE compliant double value using 64 bit
	/// <DR>
	[Output]
	[DataType("LWORD")]
	 ref ulong PBCL_ConvLRealToIEEE_1,

	/// <DR>
	/// LREAL value
	/// <DR>
	[Input]
	[DataType("LREAL")]
	 double lrValue)
	{
		// A bitwise copy of the double into the word. For example, 1.0 becomes
		// 16#3FF0000000000000.
		PBCL_ConvLRealToIEEE_1 = (ulong)*(long*)&lrValue;
	}
}
}
//------------------------------------------------------------------------------

//------------------------------------------------------------------------------
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
//------------------------------------------------------------------------------

namespace PLCnextBase.Conversion
{
/// <F>
/// Converts an IEC 61131 compliant real value to a 32 bit single IEEE 754 compliant floating point value
/// <F>
[Function]
public static class PBCL_ConvRealToIEEE_1
{

	[Execution]
	public static unsafe void __Process(

	/// <DR>
	/// Bit string which represents an IEEE compliant real value using 32 bit
	/// <DR>
	[Output]
	[DataType("DWORD")]
	 ref uint PBCL_ConvRealToIEEE_1,

	/// <DR>
	/// REAL value
	/// <DR>
	[Input]
	[DataType("REAL")]
	 float rValue)
	{
		// A bitwise copy of the float into the word. For example, 1.0 becomes 16#3F800000.
		PBCL_ConvRealToIEEE_1 = *(uint*)&rValue;
	}
}
}
//------------------------------------------------------------------------------

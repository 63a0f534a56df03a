//------------------------------------------------------------------------------
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
//------------------------------------------------------------------------------

namespace PLCnextBase.Conversion
{
/// <F>
/// Converts a 32 bit single IEEE 754 compliant floating point value to an IEC 61131 compliant real value
/// <F>
[Function]
public static class PBCL_ConvIEEEToReal_1
{

	[Execution]
	public static unsafe void __Process(

	/// <DR>
	/// REAL value
	/// <DR>
	[Output]
	 ref float PBCL_ConvIEEEToReal_1,

	/// <DR>
	/// Bit string which represents an IEEE compliant real value using 32 bit
	/// <DR>
	[Input]
	[DataType("DWORD")]
	 uint dwValue)
	{
		// Reinterprets the 32 bits as a float without any numeric conversion, so the output has
		// exactly the same bit pattern as dwValue.
		PBCL_ConvIEEEToReal_1 = *(float*)&dwValue;
	}
}
}
//------------------------------------------------------------------------------

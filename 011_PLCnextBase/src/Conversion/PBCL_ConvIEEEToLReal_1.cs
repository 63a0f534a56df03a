//------------------------------------------------------------------------------
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
//------------------------------------------------------------------------------

namespace PLCnextBase.Conversion
{
/// <F>
/// Converts a 64 bit double IEEE 754 compliant floating point value to an IEC 61131 compliant real value
/// <F>
[Function]
public static class PBCL_ConvIEEEToLReal_1
{

	[Execution]
	public static unsafe void __Process(

	/// <DR>
	/// LREAL value
	/// <DR>
	[Output]
	 ref double PBCL_ConvIEEEToLReal_1,

	/// <DR>
	/// Bit string which represents an IEEE compliant double value using 64 bit
	/// <DR>
	[Input]
	[DataType("LWORD")]
	 ulong lwValue)
	{
		// Reinterprets the 64 bits as they are without any numeric conversion, so NaN and infinity
		// bit patterns pass straight through.
		PBCL_ConvIEEEToLReal_1 = *(double*)&lwValue;
	}
}
}
//------------------------------------------------------------------------------

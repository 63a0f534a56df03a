//------------------------------------------------------------------------------
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Util;
using System.Iec61131Lib;
//------------------------------------------------------------------------------

namespace PLCnextBase.Conversion
{

/// <F>
/// Converts MAC address packed in uint64 to string
/// <F>
[Function]
public static class PBCL_ConvMacToString_1
{

	[Execution]
	public static void __Process(

	/// <DR>
	/// STRING value
	/// <DR>
	[Output]
	[DataType("STRING")]
	 ref IecStringEx PBCL_ConvMacToString_1,

	/// <DR>
	/// LWORD representation of MAC address stored in 8 least significant bytes (network byte order)
	/// <DR>
	[Input]
	[DataType("LWORD")]
	 ref ulong lwValue)
	{
		try 
		{
			// If formatting fails, the output is set to an empty string so that no partial or
			// stale MAC text remains.
			PBCL_ConvMacToString_1.Init(NetworkUtils.Uint64ToMac(lwValue));
		}
		catch 
		{
			PBCL_ConvMacToString_1.Init("");
		}
	}
}
}
//------------------------------------------------------------------------------

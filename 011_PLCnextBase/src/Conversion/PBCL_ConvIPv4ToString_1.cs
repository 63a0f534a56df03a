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
/// Converts IPv4 address packed in uint32 to string
/// <F>
[Function]
public static class PBCL_ConvIPv4ToString_1
{

	[Execution]
	public static void __Process(

	/// <DR>
	/// STRING value
	/// <DR>
	[Output]
	[DataType("STRING")]
	 ref IecStringEx PBCL_ConvIPv4ToString_1,

	/// <DR>
	/// uint32 representation of IPv4
	/// <DR>
	[Input]
	[DataType("DWORD")]
	 ref uint dwValue)
	{
		try 
		{
			// Any failure while formatting gives an empty string rather than leaving the previous
			// output in place, so a stale address is never reported.
			PBCL_ConvIPv4ToString_1.Init(NetworkUtils.Uint32ToIPv4(dwValue));
		}
		catch 
		{
			PBCL_ConvIPv4ToString_1.Init("");
		}
	}
}
}
//------------------------------------------------------------------------------

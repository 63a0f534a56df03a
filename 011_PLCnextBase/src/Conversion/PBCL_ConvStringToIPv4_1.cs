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
/// Converts STRING to IPv4 address packed in uint32 (network byte order)
/// <F>
[Function]
public static class PBCL_ConvStringToIPv4_1
{

	[Execution]
	public static void __Process(

	/// <DR>
	/// uint32 representation of IPv4
	/// <DR>
	[Output]
	[DataType("DWORD")]
	 ref uint PBCL_ConvStringToIPv4_1,

	/// <DR>
	/// STRING value
	/// <DR>
	[Input]
	[DataType("STRING")]
	 ref IecStringEx strValue)
	{
		try 
		{
			string val = strValue.ToString();
			
			// An empty string yields 0. A parse exception also yields 0, so 0 can mean either
			// invalid input or the address 0.0.0.0.
			if(val.Length != 0) 
			{
				PBCL_ConvStringToIPv4_1 = NetworkUtils.IPv4ToUint32(val);
			}
			else 
			{
				PBCL_ConvStringToIPv4_1 = 0;
			}
		}
		catch 
		{
			PBCL_ConvStringToIPv4_1 = 0;
		}
	}
}
}
//------------------------------------------------------------------------------

//------------------------------------------------------------------------------
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Util;
using System;
using System.Iec61131Lib;
//------------------------------------------------------------------------------

namespace PLCnextBase.Conversion
{

/// <F>
/// Converts STRING to MAC address packed in uint64 (network byte order)
/// <F>
[Function]
public static class PBCL_ConvStringToMac_1
{

	[Execution]
	public static unsafe void __Process(

	/// <DR>
	/// LWORD representation of MAC address stored in 8 least significant bytes (network byte order)
	/// <DR>
	[Output]
	[DataType("LWORD")]
	 ref ulong PBCL_ConvStringToMac_1,

	/// <DR>
	/// STRING value
	/// <DR>
	[Input]
	[DataType("STRING")]
	 ref IecStringEx strValue)
	{
		// An empty input yields 0. The '.' and '-' separators are normalised to ':' before
		// validation, so several MAC notations are accepted.
		if(strValue.currentLength != 0) 
		{
			string val = new string((sbyte*)strValue.GetIecString());
			
			val = val.Replace(".", ":").Replace("-", ":");
			
			try 
			{
				if(NetworkUtils.IsValidMacAddress(val)) {
					PBCL_ConvStringToMac_1 = NetworkUtils.MacToUint64(val);
				}
				else {
					// Text that fails validation gives 0, but an exception inside the try block
					// leaves the output unchanged.
					PBCL_ConvStringToMac_1 = 0;
				}
			}
			catch 
			{
			
			}
		}
		else 
		{
			PBCL_ConvStringToMac_1 = 0;
		}
	}
}
}
//------------------------------------------------------------------------------

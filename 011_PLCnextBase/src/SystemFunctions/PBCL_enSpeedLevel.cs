/*
 * Fan speed levels from Off to High, with 0 meaning no information.
 */
namespace PLCnextBase.SystemFunctions
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enSpeedLevel
	{
		
		NoInformation = 0,
		
		Off = 1,
		
		Low = 2,
		
		Mid = 3,
		
		High = 4,
	}
}

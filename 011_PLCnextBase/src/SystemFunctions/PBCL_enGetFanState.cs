/*
 * Fan request kinds: none, calibrate, get information, or get cyclic information.
 */
namespace PLCnextBase.SystemFunctions
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enGetFanState
	{
		
		None = 0,
		
		CalibrateFan = 1,
		
		GetInfo = 2,
		
		GetCyclicInfo = 3,
	}
}

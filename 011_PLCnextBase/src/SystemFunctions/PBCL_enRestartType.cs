/*
 * Restart kinds: warm reboot at 1, warm restart at 3, cold restart at 4.
 */
namespace PLCnextBase.SystemFunctions
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enRestartType
	{
		
		WarmReboot = 1,
		
		WarmRestart = 3,
		
		ColdRestart = 4,
	}
}

/*
 * Update kinds, with Default at 0 as the only value.
 */
namespace PLCnextBase.SystemFunctions
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enUpdateKind
	{
		
		Default = 0,
	}
}

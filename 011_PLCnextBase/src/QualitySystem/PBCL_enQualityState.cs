/*
 * Overall quality rating of a value, stored in one byte, with Bad at 255.
 */
namespace PLCnextBase.QualitySystem
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enQualityState : byte
	{
		
		None = 0,
		
		Good = 1,
		
		Questionable = 2,
		
		Invalid = 128,
		
		Bad = 255,
	}
}

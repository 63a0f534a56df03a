/*
 * Thread priority levels numbered upward, from Lowest at 0 to Highest at 4.
 */
namespace PLCnextBase.Commons.Types
{
	using global::Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enThreadPriority
	{
		
		Highest = 4,
		
		AboveNormal = 3,
		
		Normal = 2,
		
		BelowNormal = 1,
		
		Lowest = 0,
	}
}

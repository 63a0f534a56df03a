/*
 * Resource error categories spaced 256 apart, so they differ only above the low byte.
 */
namespace PLCnextBase.Commons.Types
{
	using global::Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enRscErrorCategory
	{
		
		AccessError = 0,
		
		FileSystemError = 256,
		
		NetloadLimiterError = 512,
	}
}

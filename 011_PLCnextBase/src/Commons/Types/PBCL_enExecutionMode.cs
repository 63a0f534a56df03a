/*
 * Access direction, where ReadWrite's value 3 equals Read 1 plus Write 2.
 */
namespace PLCnextBase.Commons.Types
{
	using global::Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enExecutionMode
	{
		
		Read = 1,
		
		Write = 2,
		
		ReadWrite = 3,
	}
}

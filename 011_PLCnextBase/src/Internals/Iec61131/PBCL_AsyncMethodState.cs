/*
 * States of an asynchronous method: inactive, active, ended in error, or done.
 */
namespace PLCnextBase.Internals.Iec61131
{
	using global::Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_AsyncMethodState
	{
		
		Inactive = 0,
		
		Active = 1,
		
		Error = 2,
		
		Done = 3,
	}
}

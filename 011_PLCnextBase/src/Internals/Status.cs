/*
 * Outcome levels ordered by severity: done at 0, warning at 1, error at 2.
 */
namespace PLCnextBase.Internals
{
	internal enum Status
	{
		
		Done = 0,
		
		Warning = 1,
		
		Error = 2,
	}
}

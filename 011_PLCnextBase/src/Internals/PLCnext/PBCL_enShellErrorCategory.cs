/*
 * Shell error categories: values 1 to 8 cover connection, timing, data and command problems, while
 * 4096 and 4097 cover command results.
 */
namespace PLCnextBase.Internals.PLCnext
{
	internal enum PBCL_enShellErrorCategory
	{
		
		None = 0,
		
		NoConnection = 1,
		
		TimeoutError = 2,
		
		NoData = 3,
		
		NoConnection2 = 4,
		
		InvalidVersion = 5,
		
		EmptyCommand = 6,
		
		CommandExecutionRunning = 7,
		
		ResponseTooLong = 8,
		
		InvalidResult = 4096,
		
		ExitStatusNotZero = 4097,
	}
}

/*
 * Priority always reads Normal and writes are dropped; GetCurrentProcess returns null.
 */
namespace System.Diagnostics
{
	class Process
	{
		public ProcessPriorityClass PriorityClass
		{
			get { return ProcessPriorityClass.Normal; }
			set { /* ignored */ }
		}

		public static Process GetCurrentProcess()
		{
			return null;
		}
	}
}

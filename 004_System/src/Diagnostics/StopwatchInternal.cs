using System.Runtime.CompilerServices;

namespace System.Diagnostics
{
	/// <summary>
	/// This class is required by "System.Diagnostics.Stopwatch"
	/// </summary>
	[Eclr.Internal.Native]
	internal static class StopwatchInternal
	{
		/// <summary>
		/// These bodies return 0; the Native attribute marks the class for the runtime.
		/// </summary>
		internal static uint GetMicroTickCount() { return 0; }

		internal static long GetTimestamp() { return 0; }

		internal static long GetFrequency() { return 0; }
	}
}

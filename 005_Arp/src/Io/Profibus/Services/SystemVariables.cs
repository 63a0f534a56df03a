using System;

namespace Arp.Io.Profibus.Services
{
	/// <summary>
	/// Global diagnosis of the master. The bools are single flags taken from the master state.
	/// BusErrorCounter is a running sum, while TimeoutCounter counts only since the previous call.
	/// Reading the variables therefore affects the next TimeoutCounter value.
	/// </summary>
	public struct SystemVariables
	{
		/// <summary>
		/// Current main status of the communication system <!-- See Table 15, Structure of the Global Diagnosis Byte, in IL PN/PB MASTER PLUS <User_manual>-->
		/// </summary>
		public byte MasterMainState;
		/// <summary>
		/// Communication error active
		/// </summary>
		public bool HasControlError;
		/// <summary>
		/// At least one slave is deactivated
		/// </summary>
		public bool HasAutoClearError;
		/// <summary>
		/// Data connection to at least one slave is faulty
		/// </summary>
		public bool HasExchangeError;
		/// <summary>
		/// Interface ready for communication
		/// </summary>
		public bool IsHostReady;
		/// <summary>
		/// Response time too short
		/// </summary>
		public bool HasTimeoutError;
		/// <summary>
		/// Sum of bus errors that occurred
		/// </summary>
		public ushort BusErrorCounter;
		/// <summary>
		/// Number of detected timeout errors since the last call
		/// </summary>
		public ushort TimeoutCounter;
	}
}

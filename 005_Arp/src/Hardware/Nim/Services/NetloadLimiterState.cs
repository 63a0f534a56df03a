namespace Arp.Hardware.Nim.Services
{
	/// <summary>
	/// State of the processing of async packets.
	/// </summary>
	public struct NetloadLimiterState
	{
		// Note: arrays are only supported in conjunction with a fixed length

		/// <summary>
		/// Defines if the async packets are currently limited according to the packet limiter settings.
		/// </summary>
		public bool PacketLimiterActive;
		/// <summary>
		/// Defines if the async packets are currently limited according to the byte limiter settings.
		/// </summary>
		public bool ByteLimiterActive;
	}
}

namespace Arp.Hardware.Nim.Services
{
	/// <summary>
	/// Settings for the netload limiter.
	/// </summary>
	public struct NetloadLimiterSettings
	{
		// Note: arrays are only supported in conjunction with a fixed length

		/// <summary>
		/// Defines if the packet limiter is currently enabled or disabled.
		/// </summary>
		public bool PacketLimiterEnabled;
		/// <summary>
		/// Defines if the byte limiter is currently enabled or disabled.
		/// </summary>
		public bool ByteLimiterEnabled;
		/// <summary>
		/// Maximum number of packets that can be transmitted asynchronously per bandwidth measuring period.
		/// </summary>
		public ushort PacketLimit;
		/// <summary>
		/// Maximum number of bytes that can be transmitted asynchronously per bandwidth measuring period.
		/// </summary>
		public uint ByteLimit;
	}
}

using Ade.CommonRemoting;

namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// Negative confirmation content
	/// </summary>
	public struct NegativeInitiateResult
	{
		/// <summary>
		/// Send buffer size (octets).
		/// </summary>
		public ushort SendBufferSize;

		/// <summary>
		/// Receive buffer size (octets).
		/// </summary>
		public ushort ReceiveBufferSize;

		/// <summary>
		/// Supported services.
		/// </summary>
		public byte[] ServiceSupported;
	}
}

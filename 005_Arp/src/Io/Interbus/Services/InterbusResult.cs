namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// Result of an InterBus service.
	/// </summary>
	public struct InterbusResult
	{
		/// <summary>
		/// Service result type.
		/// </summary>
		public ushort Result;

		/// <summary>
		/// Additional error information.
		/// </summary>
		public ushort AdditionalErrorInfo;
	}
}

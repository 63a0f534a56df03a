namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// Result of a PCP service
	/// </summary>
	public struct InitiateResult
	{
		/// <summary>
		/// Result type.
		/// <br/>0: positive confirmation
		/// <br/>1: negative confirmation
		/// </summary>
		public ushort Result;

		/// <summary>
		/// Additional error information.
		/// </summary>
		public ushort AdditionalCode;

		/// <summary>
		/// Positive confirmation contents.
		/// </summary>
		public PositiveInitiateResult PositiveConfirmation;

		/// <summary>
		/// Negative confirmation contents.
		/// </summary>
		public NegativeInitiateResult NegativeConfirmation;
	}
}

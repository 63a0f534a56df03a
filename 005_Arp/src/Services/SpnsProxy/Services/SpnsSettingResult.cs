namespace Arp.Services.SpnsProxy.Services
{
	/// <summary>
	/// Result of an SPNS setting access.
	/// </summary>
	public struct SpnsSettingResult
	{
		/// <summary>
		/// Defines if the access succeeded.
		/// </summary>
		public bool Success;
		/// <summary>
		/// Error code of a failed access.
		/// </summary>
		public int ErrorCode;
	}
}

using Arp.System.Rsc.Services;

namespace Arp.Hardware.Nim.Services
{
	/// <summary>
	/// Describes the state of the last netload limiter action.
	/// </summary>
	[Compatibility("22.0")]
	public enum NetloadLimiterErrorCode : int
	{
		/// <summary>
		/// No error occurred.
		/// </summary>
		None = 0,
		/// <summary>
		/// The specified network interface is not available.
		/// </summary>
		UnknownNetworkInterface = 1,
		/// <summary>
		/// One or more of the specified limiter settings are out of range.
		/// </summary>
		OutOfRange = 2,
		/// <summary>
		/// The respective action is not possible (e.g. enabling the packet limiter).
		/// </summary>
		NotSupported = 3,
		/// <summary>
		/// An unspecified error occurred while the limiter settings were processed.
		/// </summary>
		InternalError = 4,
	}
}

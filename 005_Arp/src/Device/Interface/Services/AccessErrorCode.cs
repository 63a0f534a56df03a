using Arp.System.Rsc.Services;

namespace Arp.Device.Interface.Services
{
	/// <summary>
	/// describes the state of the data access
	/// </summary>
	[Compatibility("22.0")]
	public enum AccessErrorCode : int
	{
		/// <summary>
		/// n/a
		/// </summary>
		None = 0,
		/// <summary>
		/// n/a
		/// </summary>
		UnknownError = 1,
		/// <summary>
		/// n/a
		/// </summary>
		UnknownSetting = 2,
		/// <summary>
		/// n/a
		/// </summary>
		AuthorizationFailure = 3,
		/// <summary>
		/// n/a
		/// </summary>
		IncompatibleType = 4,
		/// <summary>
		/// n/a
		/// </summary>
		InvalidFormat = 5,
		/// <summary>
		/// n/a
		/// </summary>
		InvalidParameter = 6,
		/// <summary>
		/// n/a
		/// </summary>
		OutOfRange = 7,
	}
}

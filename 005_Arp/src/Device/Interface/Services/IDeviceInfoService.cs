using System;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Device.Interface.Services
{
	/// <summary>
	/// IDeviceInfoService.
	/// Provides information about target device.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IDeviceInfoService
	{
		/// <summary>
		/// Return value of an item with the specified identifier.
		/// </summary>
		/// <param name="identifier">Item identifier.</param>
		/// <returns>Value of the specified item computed at the time of call or <see langword="null"/> if not available or access is denied.</returns>
		[RemotingMethod(1)]
		[return: AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		object GetItem(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string identifier
			);

		/// <summary>
		/// Return values of items with the specified identifiers.
		/// </summary>
		/// <param name="identifiers">Array of item identifiers.</param>
		/// <returns>Array of item values computed at the time of call or <see langword="null"/> if not available or access is denied.</returns>
		[RemotingMethod(2)]
		[return: AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<object>))]
		object[] GetItems(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			[GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<string>))]
			string[] identifiers
			);
	}
}

using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Device.Interface.Services
{
	/// <summary>
	/// IDeviceSettingsService.
	/// Provides functions to read and write device settings of target device.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IDeviceSettingsService
	{
		/// <summary>
		/// Reads a single device setting of target device.
		/// </summary>
		/// <param name="setting">Identifier of device setting to read.</param>
		/// <returns>A <see cref="DeviceSettingResult"/> object that describes the result of the read access.</returns>
		[RemotingMethod(1)]
		DeviceSettingResult ReadValue(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string setting
			);

		/// <summary>
		/// Reads multiple device settings of target device.
		/// </summary>
		/// <param name="settings">Identifiers of device settings to read.</param>
		/// <returns>An array of <see cref="DeviceSettingResult"/> that describes the result of the individual read accesses.</returns>
		[RemotingMethod(2)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<DeviceSettingResult>))]
		DeviceSettingResult[] ReadValues(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			[GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<string>))]
			string[] settings
			);

		/// <summary>
		/// Writes a single device setting to target device.
		/// </summary>
		/// <param name="settingItem">Requested setting to write.</param>
		/// <returns>An <see cref="AccessErrorCode"/> that describes the result of the write access.</returns>
		[RemotingMethod(3)]
		AccessErrorCode WriteValue(
			DeviceSettingItem settingItem
			);

		/// <summary>
		/// Writes multiple device settings to target device.
		/// </summary>
		/// <param name="settingItems">Requested settings to write.</param>
		/// <returns>An array of <see cref="AccessErrorCode"/> that describes the result of the individual write accesses.</returns>
		[RemotingMethod(4)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<AccessErrorCode>))]
		AccessErrorCode[] WriteValues(
			[GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<DeviceSettingItem>))]
			DeviceSettingItem[] settingItems
			);
}
}

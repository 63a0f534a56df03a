using Ade.CommonRemoting;

namespace Arp.Device.Interface.Services
{
	/// <summary>
	/// device setting and its value
	/// </summary>
	public struct DeviceSettingItem
	{
		// Note: arrays are only supported in conjunction with a fixed length

		/// <summary>
		/// identifier of device setting
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string Setting;
		/// <summary>
		/// value of device setting
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public object Value;
	}
}

using Ade.CommonRemoting;

namespace Arp.Device.Interface.Services
{
	/// <summary>
	/// read result of device setting
	/// </summary>
	public struct DeviceSettingResult
	{
		// Note: arrays are only supported in conjunction with a fixed length

		/// <summary>
		/// error code of read access
		/// </summary>
		public AccessErrorCode ErrorCode;
		/// <summary>
		/// value of device setting
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public object Value;
	}
}

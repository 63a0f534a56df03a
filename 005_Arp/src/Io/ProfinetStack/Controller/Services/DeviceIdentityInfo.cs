using System;

using Ade.CommonRemoting;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Textual description of Field device Identification. This item is used together arContextID to identifiy field devices.
	///</summary>
	public struct DeviceIdentityInfo
	{
		///<summary>
		///The field device vendor ID.
		///</summary>
		public UInt16 VendorID;

		///<summary>
		///The field device device ID.
		///</summary>
		public UInt16 DeviceID;

		///<summary>
		///Field device vendor name.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string VendorName;
		
		///<summary>
		///Field device name.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string DeviceName;

		///<summary>
		///Any additional optional information, about the field device.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string InfoText;
	}
}

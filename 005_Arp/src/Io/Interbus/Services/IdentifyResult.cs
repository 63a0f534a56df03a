using Ade.CommonRemoting;

namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// Result of a PCP identify service.
	/// </summary>
	public struct IdentifyResult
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
		/// Manufacturer name.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string ManufacturerName;

		/// <summary>
		/// Device name.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string DeviceName;

		/// <summary>
		/// Revision counter.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string Revision;
	}
}

using Ade.CommonRemoting;

namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// Result of a IbsStatus service
	/// </summary>
	public struct StatusResult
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
		/// Physical status.
		/// <br/>0: The physical layer for this VFD has not been created, i.e. there is no correction with the remote station.
		/// <br/>1: The physical layer for this VDF has been created
		/// <br/>2: Ready for operation
		/// </summary>
		public byte PhysicalStatus;

		/// <summary>
		/// Logical status.
		/// <br/>0: OK
		/// <br/>1: error
		/// <br/>2: Local state
		/// <br/>3: Remote state.
		/// </summary>
		public byte LogicalStatus;

		/// <summary>
		/// Additional status info.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string LocalDetails;
	}
}

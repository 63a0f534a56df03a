using System;

namespace Arp.Io.Profibus.Services
{
	/// <summary>
	/// Addresses one record. Length gives the bytes expected on read, or the bytes being written,
	/// and is at most 65535.
	/// </summary>
	public struct RecordParameters
	{
		/// <summary>
		/// The profibus id of the communication interface.
		/// </summary>
		public UInt16 Id;
		/// <summary>
		/// The station address of the profibus device.
		/// </summary>
		public UInt16 StationAddress;
		/// <summary>
		/// The slot index of the profibus device.
		/// </summary>
		public UInt16 Slot;
		/// <summary>
		/// The data addressing index of the profibus device.
		/// </summary>
		public UInt16 Index;
		/// <summary>
		/// The data length of the record, as read/to write in bytes.
		/// </summary>
		public UInt16 Length;
	}
}

using System;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Alarm information.
	/// </summary>
	public struct AlarmInfo
	{
		/// <summary>
		/// If a new alarm arived (load the data to the struct) or a error accourd that we shouldn't try to state.
		/// </summary>
		public Boolean NewAlarmReceived;
		/// <summary>
		/// AR ID
		/// </summary>
		public UInt32 Id;
		/// <summary>
		/// The header fields below have fixed size. Only AlarmInfoItem varies in length, and
		/// BlockLength describes the block as received.
		/// </summary>
		public UInt16 BlockType;
		public UInt16 BlockLength;
		public UInt16 BlockVersion;
		public UInt16 AlarmType;
		public UInt32 Api;
		public UInt16 Slot;
		public UInt16 Subslot;
		public UInt32 ModuleId;
		public UInt32 SubmoduleId;
		public UInt16 AlarmSpecifier;
		public UInt16 UserStructId;
		/// <summary>
		/// Variable element 56 + 1432 bytes
		/// </summary>
		public Byte[] AlarmInfoItem;
	}

}

using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Addresses one record.
	///</summary>
	public struct RecordParam
	{
		///<summary>
		///Node ID of the device.
		///</summary>
		public UInt32 NodeID;

		///<summary>
		///API of the submodule.
		///</summary>
		public UInt32 API;

		///<summary>
		///Slot of the submodule.
		///</summary>
		public UInt16 Slot;

		///<summary>
		///Subslot of the submodule.
		///</summary>
		public UInt16 Subslot;

		///<summary>
		///Record index.
		///</summary>
		public UInt16 Index;

		///<summary>
		///Data length of the record, as read/to write in bytes.
		///</summary>
		public UInt32 Length;
	}

}

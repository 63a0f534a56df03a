using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Diagnosis information source information.
	///</summary>
	public struct DiagnosisSource
	{
		///<summary>
		///AR user ID.
		///</summary>
		public UInt16 ARUserID;

		///<summary>
		///Origin device node ID.
		///</summary>
		public UInt32 NodeID;

		///<summary>
		///API of module to which the channel belongs.
		///</summary>
		public UInt32 API;

		///<summary>
		///Slot of module to which the channel belongs.
		///</summary>
		public UInt16 Slot;

		///<summary>
		///Subslot of module to which the channel belongs.
		///</summary>
		public UInt16 Subslot;

		///<summary>
		///Channel number is a consecutive number assigned to the channels within a module. It´s range is [0x0000 ... 0xFFFF].
		///</summary>
		public UInt16 ChannelNumber;

		///<summary>
		///Defines whether this is a single disgnosis or a summary diagnosis which includes all channels of this module.
		///Single diagnosis: FALSE
		///Summary diagnosis: TRUE
		///</summary>
		public Boolean Accumulative;

		///<summary>
		///Direction architecture of bit 13 & 14 in field ChannelProperties (in compliance with Chapter 5.3.22.2.13 of PN Specification 2.41*).
		///</summary>
		public DiagnosisDirection Direction;
	}

}

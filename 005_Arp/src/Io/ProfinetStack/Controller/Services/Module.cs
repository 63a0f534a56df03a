using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Module description.
	///</summary>
	public struct Module
	{
		///<summary>
		///Slot of the module.
		///</summary>
		public UInt16 Slot;

		///<summary>
		///Module ident number.
		///</summary>
		public UInt32 ModuleIdentNumber;
	}

}

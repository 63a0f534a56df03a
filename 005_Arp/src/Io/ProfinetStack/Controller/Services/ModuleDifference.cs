using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Difference regarding a specific module
	/// </summary>
	public struct ModuleDifference
	{
		/// <summary>
		/// Slot of the module.
		/// </summary>
		public UInt16 Slot;

		/// <summary>
		/// Module ident number found in the slot.
		/// </summary>
		public UInt32 ModuleIdentNumber;
	}
}

using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///API description.
	///</summary>
	public struct API
	{
		///<summary>
		///The API ID.
		///</summary>
		public UInt32 ID;

		///<summary>
		///Array of module information.
		///</summary>
		public Module[] Modules;
	}

}

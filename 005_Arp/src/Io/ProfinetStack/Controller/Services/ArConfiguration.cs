using System;

using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///AR configuration.
	///</summary>
	public struct ArConfiguration
	{
		///<summary>
		///The AR user ID.
		///</summary>
		public UInt16 ARUserID;

		///<summary>
		///Array of API description.
		///</summary>
		public API[] APIs;
	}

}

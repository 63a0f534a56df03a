using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///AR status result.
	///</summary>
	public struct ARStatusResult
	{
		///<summary>
		///AR user ID.
		///</summary>
		public UInt16 ARUserID;

		///<summary>
		///AR status.
		///</summary>
		public ARStatus Status;
	}
}

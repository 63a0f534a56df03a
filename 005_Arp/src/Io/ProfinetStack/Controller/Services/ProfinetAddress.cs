using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Address of a node.
	///</summary>
	public struct ProfinetAddress
	{
		///<summary>
		///IPv4 address of the node.
		///</summary>
		public UInt32 IPAddress;
	}

}

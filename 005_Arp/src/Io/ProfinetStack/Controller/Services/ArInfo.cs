using Ade.CommonRemoting;
using System;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/**************************************************************
	 *    Internal struct!
	 *  For Receive from Device service "GetAllARInfo"
	 **************************************************************/
	public struct ArInfo
	{
		/// <summary>
		/// A 256-length buffer leaves room above the 240-byte limit noted below.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 256)]
		//max. 240 Byte according to specification
		public String DnsName;
		/// <summary>
		/// Use this ID for the per-AR calls of the data and configuration services.
		/// </summary>
		public UInt16 ArUserId;

	}
}

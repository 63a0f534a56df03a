/*
 * One NTP configuration entry: an id, a type name, an inactive flag and its attribute/value
 * parameters.
 */
using Ade.CommonRemoting;
using System;
using Arp.System.Rsc.Services;

namespace Arp.Hardware.RealTimeClock.Services
{
	public struct NtpConfigEntry
	{
		public UInt32 Id;

		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 64)]
		public String Type;

		public Boolean Inactive;

		public NtpConfigParameter[] Parameters;
	}
}

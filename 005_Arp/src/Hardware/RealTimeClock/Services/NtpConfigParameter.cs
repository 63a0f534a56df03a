/*
 * One attribute/value pair of an NTP entry, marshalled as fixed-length strings of 64 and 256.
 */
using Ade.CommonRemoting;
using System;
using Arp.System.Rsc.Services;

namespace Arp.Hardware.RealTimeClock.Services
{
	public struct NtpConfigParameter
	{
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 64)]
		public String Attribute;

		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 256)]
		public String Value;
	}
}

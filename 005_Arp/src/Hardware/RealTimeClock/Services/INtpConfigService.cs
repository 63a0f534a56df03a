/*
 * Remote service that reads and writes the NTP configuration as entries with a version count;
 * SetEntries can also restart the daemon.
 */
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;
using System;

namespace Arp.Hardware.RealTimeClock.Services
{
	[Secure]
	[RemotingService("Arp")]
	public interface INtpConfigService
	{
		[RemotingMethod(1)]
		NtpConfigError GetEntries(out UInt32 versionCount, out NtpConfigEntry[] entries);

		/// <summary>
		/// The error set includes VersionCountMismatches for this count.
		/// </summary>
		[RemotingMethod(2)]
		NtpConfigError SetEntries(UInt32 versionCount, NtpConfigEntry[] entries, Boolean restartDaemon);
	}
}

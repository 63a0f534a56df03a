/*
 * Result codes of the NTP configuration service; None is zero, any other value names a failure.
 */
using Arp.System.Rsc.Services;

namespace Arp.Hardware.RealTimeClock.Services
{
	public enum NtpConfigError : int
	{
		None = 0,
		InvalidParameter = 1,
		OperationFailed = 2,
		ReadingConfigFileFailed = 3,
		WritingConfigFileFailed = 4,
		VersionCountMismatches = 5,
	}
}

// Stand-in for the device's netload limiter (Arp.Hardware.Nim.Services.INetloadLimiterService) and
// NTP configuration (Arp.Hardware.RealTimeClock.Services.INtpConfigService) of the RSC provider
// "Arp": a small in-memory device.
using Arp.Hardware.Nim.Services;
using Arp.Hardware.RealTimeClock.Services;

namespace Stubs.Runtime
{
    /// <summary>
    /// Byte and packet limiter per Ethernet port (1..count); an enabled limiter is active
    /// </summary>
    internal class NetloadLimiterService : INetloadLimiterService
    {
        private readonly NetloadLimiterSettings[] settings = new NetloadLimiterSettings[Machine.EthernetPorts.Count];

        private bool Known(byte networkInterface)
        {
            return networkInterface >= 1 && networkInterface <= settings.Length;
        }

        public NetloadLimiterErrorCode GetSettings(byte networkInterface, out NetloadLimiterSettings settings)
        {
            settings = default(NetloadLimiterSettings);
            if (!Known(networkInterface))
            {
                return NetloadLimiterErrorCode.UnknownNetworkInterface;
            }
            settings = this.settings[networkInterface - 1];
            return NetloadLimiterErrorCode.None;
        }

        public NetloadLimiterErrorCode SetSettings(byte networkInterface, NetloadLimiterSettings settings)
        {
            return Change(networkInterface, (ref NetloadLimiterSettings s) => s = settings);
        }

        public NetloadLimiterErrorCode SetByteLimit(byte networkInterface, uint limit)
        {
            return Change(networkInterface, (ref NetloadLimiterSettings s) => s.ByteLimit = limit);
        }

        public NetloadLimiterErrorCode SetPacketLimit(byte networkInterface, ushort limit)
        {
            return Change(networkInterface, (ref NetloadLimiterSettings s) => s.PacketLimit = limit);
        }

        public NetloadLimiterErrorCode EnableByteLimiter(byte networkInterface)
        {
            return Change(networkInterface, (ref NetloadLimiterSettings s) => s.ByteLimiterEnabled = true);
        }

        public NetloadLimiterErrorCode DisableByteLimiter(byte networkInterface)
        {
            return Change(networkInterface, (ref NetloadLimiterSettings s) => s.ByteLimiterEnabled = false);
        }

        public NetloadLimiterErrorCode EnablePacketLimiter(byte networkInterface)
        {
            return Change(networkInterface, (ref NetloadLimiterSettings s) => s.PacketLimiterEnabled = true);
        }

        public NetloadLimiterErrorCode DisablePacketLimiter(byte networkInterface)
        {
            return Change(networkInterface, (ref NetloadLimiterSettings s) => s.PacketLimiterEnabled = false);
        }

        public NetloadLimiterErrorCode GetState(byte networkInterface, out NetloadLimiterState state)
        {
            state = default(NetloadLimiterState);
            if (!Known(networkInterface))
            {
                return NetloadLimiterErrorCode.UnknownNetworkInterface;
            }
            state.ByteLimiterActive = settings[networkInterface - 1].ByteLimiterEnabled;
            state.PacketLimiterActive = settings[networkInterface - 1].PacketLimiterEnabled;
            return NetloadLimiterErrorCode.None;
        }

        private delegate void Setter(ref NetloadLimiterSettings settings);

        private NetloadLimiterErrorCode Change(byte networkInterface, Setter setter)
        {
            if (!Known(networkInterface))
            {
                return NetloadLimiterErrorCode.UnknownNetworkInterface;
            }
            setter(ref settings[networkInterface - 1]);
            return NetloadLimiterErrorCode.None;
        }
    }

    /// <summary>
    /// NTP configuration entries with a version count: SetEntries takes the count read with
    /// GetEntries and fails with VersionCountMismatches when the entries changed since
    /// </summary>
    internal class NtpConfigService : INtpConfigService
    {
        private uint versionCount;
        private NtpConfigEntry[] entries = new NtpConfigEntry[0];

        public NtpConfigError GetEntries(out uint versionCount, out NtpConfigEntry[] entries)
        {
            versionCount = this.versionCount;
            entries = this.entries;
            return NtpConfigError.None;
        }

        public NtpConfigError SetEntries(uint versionCount, NtpConfigEntry[] entries, bool restartDaemon)
        {
            if (versionCount != this.versionCount)
            {
                return NtpConfigError.VersionCountMismatches;
            }
            this.entries = entries;
            this.versionCount++;
            return NtpConfigError.None;
        }
    }
}

// Stand-in for the device's services of the RSC provider "Arp" in Arp.Device.Interface.Services
// (IDeviceInfoService, IDeviceStatusService, IDeviceSettingsService, IDeviceControlService) and
// Arp.Plc.Domain.Services (IPlcManagerService2): they answer from this machine where they can (its
// Ethernet interfaces, host name, CPU count, /proc/meminfo) and from a small in-memory device
// otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Arp.Device.Interface.Services;
using Arp.Plc.Domain.Services;

// The tests see what the in-memory device was asked to do (DeviceControlService.FirmwareUpdates)
[assembly: InternalsVisibleTo("Tests")]

namespace Stubs.Runtime
{
    /// <summary>
    /// What the device reads from this machine
    /// </summary>
    internal static class Machine
    {
        internal class EthernetPort
        {
            public string Mac;
            public string Ip;
            public string Subnet;
            public string DefaultGateway;
            public string DnsNameservers;
        }

        /// <summary>
        /// The device's Ethernet ports: this machine's Ethernet interfaces with an IPv4 address, by
        /// name, or one in-memory port on a machine without any. Port n is EthernetPorts[n - 1].
        /// </summary>
        internal static readonly List<EthernetPort> EthernetPorts = ReadEthernetPorts();

        private static List<EthernetPort> ReadEthernetPorts()
        {
            List<EthernetPort> ports = new List<EthernetPort>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces().OrderBy(n => n.Name))
            {
                IPInterfaceProperties properties = nic.GetIPProperties();
                UnicastIPAddressInformation address = properties.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Ethernet || address == null)
                {
                    continue;
                }
                GatewayIPAddressInformation gateway = properties.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork);
                ports.Add(new EthernetPort
                {
                    Mac = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))),
                    Ip = address.Address.ToString(),
                    Subnet = address.IPv4Mask.ToString(),
                    DefaultGateway = gateway == null ? "0.0.0.0" : gateway.Address.ToString(),
                    DnsNameservers = string.Join(" ", properties.DnsAddresses.Where(d => d.AddressFamily == AddressFamily.InterNetwork)),
                });
            }
            if (ports.Count == 0)
            {
                ports.Add(new EthernetPort { Mac = "00:00:00:00:00:00", Ip = "127.0.0.1", Subnet = "255.0.0.0", DefaultGateway = "0.0.0.0", DnsNameservers = "" });
            }
            return ports;
        }

        /// <summary>
        /// A /proc/meminfo value in bytes ("MemTotal", "MemAvailable"), or null where there is none
        /// </summary>
        internal static object Meminfo(string key)
        {
            if (!File.Exists("/proc/meminfo"))
            {
                return null;
            }
            foreach (string line in File.ReadLines("/proc/meminfo"))
            {
                string[] parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == key)
                {
                    return ulong.Parse(parts[1], CultureInfo.InvariantCulture) * 1024;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Device information items, boxed in their own types; null for an unknown item
    /// </summary>
    internal class DeviceInfoService : IDeviceInfoService
    {
        public object GetItem(string identifier)
        {
            switch (identifier)
            {
                case "General.ArticleNumber":
                    return "0000000";
                case "General.Firmware.VersionMajor":
                    return (byte)1;
                case "General.Firmware.VersionMinor":
                    return (byte)0;
                case "General.Hostname":
                    return Environment.MachineName;
                case "General.Cpu.Count":
                    return Environment.ProcessorCount;
                case "General.Memory.Total":
                    return Machine.Meminfo("MemTotal");
                case "Interfaces.Ethernet.Count":
                    return (byte)Machine.EthernetPorts.Count;
            }
            // Interfaces.Ethernet.{n}.0.Mac
            string[] parts = identifier.Split('.');
            int port;
            if (parts.Length == 5 && parts[0] == "Interfaces" && parts[1] == "Ethernet" && parts[3] == "0" && parts[4] == "Mac"
                && int.TryParse(parts[2], out port) && port >= 1 && port <= Machine.EthernetPorts.Count)
            {
                return Machine.EthernetPorts[port - 1].Mac;
            }
            return null;
        }

        public object[] GetItems(string[] identifiers)
        {
            return identifiers.Select(GetItem).ToArray();
        }
    }

    /// <summary>
    /// Device status items, boxed in their own types; null for an unknown item
    /// </summary>
    internal class DeviceStatusService : IDeviceStatusService
    {
        private readonly string fanTimestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

        public object GetItem(string identifier)
        {
            switch (identifier)
            {
                case "Status.Fan.Defect":
                case "Status.Fan.Maintenance":
                    return false;
                case "Status.Board.Temperature.Centigrade":
                    return (sbyte)40;
                case "Status.Fan.Speed.Level":
                    return (byte)0;
                case "Status.Fan.Timestamp":
                    return fanTimestamp;
                case "Status.Memory.Available":
                    return Machine.Meminfo("MemAvailable");
            }
            return null;
        }

        public object[] GetItems(string[] identifiers)
        {
            return identifiers.Select(GetItem).ToArray();
        }
    }

    /// <summary>
    /// Device settings as a store: a written setting reads back as written; the factory defaults
    /// are the Ethernet ports' settings (strings). Reading a setting never written gives
    /// UnknownSetting.
    /// </summary>
    internal class DeviceSettingsService : IDeviceSettingsService
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public DeviceSettingsService()
        {
            ResetToFactoryDefaults();
        }

        internal void ResetToFactoryDefaults()
        {
            values.Clear();
            for (int n = 1; n <= Machine.EthernetPorts.Count; n++)
            {
                Machine.EthernetPort port = Machine.EthernetPorts[n - 1];
                values["Interfaces.Ethernet." + n + ".Ip"] = port.Ip;
                values["Interfaces.Ethernet." + n + ".Subnet"] = port.Subnet;
                values["Interfaces.Ethernet." + n + ".DefaultGateway"] = port.DefaultGateway;
                values["Interfaces.Ethernet." + n + ".DnsNameservers"] = port.DnsNameservers;
            }
        }

        public DeviceSettingResult ReadValue(string setting)
        {
            object value;
            if (values.TryGetValue(setting, out value))
            {
                return new DeviceSettingResult { ErrorCode = AccessErrorCode.None, Value = value };
            }
            return new DeviceSettingResult { ErrorCode = AccessErrorCode.UnknownSetting };
        }

        public DeviceSettingResult[] ReadValues(string[] settings)
        {
            return settings.Select(ReadValue).ToArray();
        }

        public AccessErrorCode WriteValue(DeviceSettingItem settingItem)
        {
            values[settingItem.Setting] = settingItem.Value;
            return AccessErrorCode.None;
        }

        public AccessErrorCode[] WriteValues(DeviceSettingItem[] settingItems)
        {
            return settingItems.Select(WriteValue).ToArray();
        }
    }

    /// <summary>
    /// Control of the in-memory device: a factory reset restores the settings' defaults; restart
    /// and firmware update have nothing to act on and succeed
    /// </summary>
    internal class DeviceControlService : IDeviceControlService
    {
        private readonly DeviceSettingsService settings;

        public DeviceControlService(DeviceSettingsService settings)
        {
            this.settings = settings;
        }

        public void RestartDevice()
        {
        }

        public AccessErrorCode ResetToFactoryDefaults(ushort resetType)
        {
            settings.ResetToFactoryDefaults();
            return AccessErrorCode.None;
        }

        /// <summary>
        /// The update types of the firmware updates started, in order; nothing is installed
        /// </summary>
        internal static readonly List<ushort> FirmwareUpdates = new List<ushort>();

        public AccessErrorCode StartFirmwareUpdate(ushort updateType)
        {
            FirmwareUpdates.Add(updateType);
            return AccessErrorCode.None;
        }
    }

    /// <summary>
    /// The PLC manager; its contract has no operations
    /// </summary>
    internal class PlcManagerService : IPlcManagerService2
    {
    }
}

/*
 * Reads and writes the IPv4 settings of one Ethernet adapter through the device settings and
 * device info services, started by a rising edge of xExecute. On that edge __Process copies the
 * inputs into private setting fields, sets wDiagCode 0x8300 and queues AsyncExecute on the thread
 * pool; the executing flag ignores further edges until that worker finishes. The worker checks,
 * reads or writes according to enExecutionMode and maps any failure onto xError, wDiagCode and
 * wAddDiagCode. A falling edge while idle resets the outputs, and a static flag shared by all
 * instances reports that a write changed a stored setting.
 */
using System;
using System.Linq;
using System.Threading;
using System.Iec61131Lib;

using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;

using Arp.Device.Interface.Services;

using PLCnextBase.Commons.Types;
using PLCnextBase.Commons.Util;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Internals.PLCnext;

namespace PLCnextBase.SystemFunctions
{
    /// <summary>
    /// Stores Network Configuration.
    /// </summary>
    [Structure]
    public struct PBCL_udtNetwork_1
    {
        /// <summary>
        /// Repsonds the IP-adress of the selectred LAN-interface.
        /// </summary>
        [DataType("DWORD")]
        public uint dwIpAddress;
        /// <summary>
        /// Responds the subnetmask of the selected LAN-interface.
        /// </summary>
        [DataType("DWORD")]
        public uint dwSubnetMask;
        /// <summary>
        /// Responds the default gateway adress of the selected LAN-interface.
        /// </summary>
        [DataType("DWORD")]
        public uint dwGatewayAddress;
        /// <summary>
        /// Responds the MAC-address of the selected LAN-interface.
        /// </summary>
        [DataType("LWORD")]
        public UInt64 lwMacAddress;
        /// <summary>
        /// Responds the IP-address of the selected LAN-interface.
        /// </summary>
        public IecString80 strIpAddress;
        /// <summary>
        /// Responds the subnetmask of the selected LAN-interface.
        /// </summary>
        public IecString80 strSubnetMask;
        /// <summary>
        /// Responds the default gateway adress of the selected LAN-interface.
        /// </summary>
        public IecString80 strGatewayAddress;
        /// <summary>
        /// Responds the MAC-address of the selected LAN-interface.
        /// </summary>
        public IecString80 strMacAddress;
        /// <summary>
        /// Responds the DNS-Nameserver adress of for the selected LAN-interface.
        /// </summary>
        public IecString80 strDnsNameServers;

        /// <summary>
        /// Intialise structure elements
        /// </summary>
        public void Init()
        {
            // Each IecString80 member gets its ctor call here; __Init runs this for both the input
            // and the output structure before any cycle uses them.
            strIpAddress.ctor();
            strSubnetMask.ctor();
            strGatewayAddress.ctor();
            strMacAddress.ctor();
            strDnsNameServers.ctor();
        }
    }

    /// <summary>
    /// Internal exception.
    /// </summary>
    class NetworkAdapterSettingsException : Exception
    {
        /// <summary>
        /// Provides the additional DiagnosticCode.
        /// </summary>
        public NetworkAdapterSettingsErrors AddDiagCode { get; private set; }

        /// <summary>
        /// Initializes a new instance of the NetworkAdapterSettingsException class.
        /// </summary>
        /// <param name="addDiagCode">Indicated a specific addotional diagnostic error.</param>
        public NetworkAdapterSettingsException(NetworkAdapterSettingsErrors addDiagCode)
        {
            // AsyncExecute copies this detail code into wAddDiagCode under wDiagCode 0xC100.
            AddDiagCode = addDiagCode;
        }
    }
    /// <summary>
    /// Modifies the Network settings of the physical LAN-Controller on a PLCnext-controller.
    /// </summary>
    [FunctionBlock]
    public class PBCL_SysNetwork_1
    {
        #region DeviceSettings
        /// <summary>
        /// Standard diagnostic codes.
        /// </summary>
        enum DiagCodes
        {
            /// <summary>
            /// Internal is used for adapter lookup, value checks and unexpected exceptions;
            /// ShellClient is used only for ShellInterfaceException.
            /// </summary>
            Internal = 0xC100,
            ShellClient = 0xC331
        };

        /// <summary>
        /// DNS-parameter seperators.
        /// </summary>
        static readonly char[] dnsseparators = new char[] { ' ', ';', ',' };

        /// <summary>
        /// Adapter configuration
        /// </summary>
        uint settingAdapterNumber;
        /// <summary>
        /// The setting fields are snapshots taken on the rising edge, so the worker uses the values
        /// fixed at start even if the inputs change during execution. settingMac only records
        /// whether any MAC was supplied.
        /// </summary>
        ulong settingMac;
        /// <summary>
        /// Dotted text taken from the numeric input field when it is non-zero, otherwise from the
        /// matching string field.
        /// </summary>
        string settingIp;
        string settingSubnet;
        string settingGateway;
        string settingDns;
        #endregion

        /// <summary>
        /// Global flag indicates a restart after a new network settings.
        /// </summary>
        static bool restartRequired;

        /// <summary>
        /// Interface flag to start of function block process.
        /// </summary>
        [Input, DataType("BOOL")]
        public bool xExecute;

        /// <summary>
        /// Selects reading, writing or both.
        /// </summary>
        [Input, DataType("PBCL_enExecutionMode")]
        public PBCL_enExecutionMode enExecutionMode;

        /// <summary>
        /// Network settings to write.
        /// </summary>
        [Input, DataType("PBCL_udtNetwork_1")]
        public PBCL_udtNetwork_1 udtSetNetworkSettings;

        /// <summary>
        /// Selects the physical Ethernet-port (starts from 0).
        /// </summary>
        [Input, DataType("UINT")]
        public ushort uiAdapterNumber;

        /// <summary>
        /// Indicated succesful completion to get network settings.
        /// </summary>
        [Output, DataType("BOOL")]
        public bool xGetNetworkSettingsDone;

        /// <summary>
        /// Indicated succesful completion to set network settings.
        /// </summary>
        [Output, DataType("BOOL")]
        public bool xSetNetworkSettingsDone;

        /// <summary>
        /// Contains all necessary fields of the network adaptor.
        /// </summary>
        [Output, DataType("PBCL_udtNetwork_1")]
        public PBCL_udtNetwork_1 udtGetNetworkSettings;

        /// <summary>
        /// Indicated at require restart after a new network setttings.
        /// </summary>
        [Output, DataType("BOOL")]
        public bool xRestartRequired;

        /// <summary>
        /// Error flag.
        /// </summary>
        [Output, DataType("BOOL")]
        public bool xError;

        /// <summary>
        /// Diagnostic Code
        /// </summary>
        [Output, DataType("WORD")]
        public ushort wDiagCode;

        /// <summary>
        /// Additional Diagnostic Code
        /// </summary>
        [Output, DataType("WORD")]
        public ushort wAddDiagCode;

        /// <summary>
        /// Previous cycle's xExecute, used to detect rising and falling edges.
        /// </summary>
        private bool xExecuteLo = false;
        /// <summary>
        /// Set on the cycle thread when work is queued and cleared by AsyncExecute when it ends;
        /// while it is set, edges are not acted on and Reset does not run.
        /// </summary>
        bool executing;

        /// <summary>
        /// Initializes a new instance of the PBCL_SysNetwork_1 class.
        /// </summary>
        public PBCL_SysNetwork_1()
        {
        }

        /// <summary>
        /// Internal initialisation method - not to call by PLCnext-Control!
        /// </summary>
        [Initialization]
        public void __Init()
        {
            // Both structures must have their strings constructed before use; ReadConfig later
            // fills the output structure and Reset clears it.
            udtGetNetworkSettings.Init();
            udtSetNetworkSettings.Init();
        }

        /// <summary>
        /// Function block process invocation - not to call by PLCnext-Control!
        /// </summary>
        [Execution]
        public unsafe void __Process()
        {
            // Edge handling only runs while idle; xRestartRequired and xExecuteLo below are
            // updated every cycle regardless.
            if (!executing)
            {
                if (xExecute && !xExecuteLo)
                {
                    executing = true;

                    // The input counts from 0 while the service keys count from 1; for example,
                    // uiAdapterNumber 0 addresses Interfaces.Ethernet.1.
                    settingAdapterNumber = uiAdapterNumber + 1u;

                    // A MAC in either form makes settingMac non-zero, and AsyncExecute turns that
                    // into a MacNotConfigurable error before any read or write.
                    if (udtSetNetworkSettings.lwMacAddress != 0 || udtSetNetworkSettings.strMacAddress.s.currentLength != 0)
                    {
                        // macAddress meant as "set something" to break execution and inform user
                        settingMac = UInt32.MaxValue;
                    }
                    else
                    {
                        settingMac = 0;
                    }

                    // A non-zero numeric address takes precedence over the string; a zero value
                    // falls back to the IEC string, which is converted into a managed string
                    // through its raw byte pointer.
                    if (udtSetNetworkSettings.dwIpAddress != 0)
                    {
                        settingIp = NetworkUtils.Uint32ToIPv4(udtSetNetworkSettings.dwIpAddress);
                    }
                    else
                    {
                        settingIp = new string((sbyte*)udtSetNetworkSettings.strIpAddress.s.GetIecString());
                    }

                    if (udtSetNetworkSettings.dwSubnetMask != 0)
                    {
                        settingSubnet = NetworkUtils.Uint32ToIPv4(udtSetNetworkSettings.dwSubnetMask);
                    }
                    else
                    {
                        settingSubnet = new string((sbyte*)udtSetNetworkSettings.strSubnetMask.s.GetIecString());
                    }

                    if (udtSetNetworkSettings.dwGatewayAddress != 0)
                    {
                        settingGateway = NetworkUtils.Uint32ToIPv4(udtSetNetworkSettings.dwGatewayAddress);
                    }
                    else
                    {
                        settingGateway = new string((sbyte*)udtSetNetworkSettings.strGatewayAddress.s.GetIecString());
                        if (settingGateway.Trim() == "")
                            settingGateway = "0.0.0.0";
                    }

                    // DNS servers have no numeric field and are always taken from the string.
                    settingDns = new string((sbyte*)udtSetNetworkSettings.strDnsNameServers.s.GetIecString());

                    // register
                    Diag(0x8300, 0);

                    //start thread
                    ThreadPool.QueueUserWorkItem(AsyncExecute);
                }
                else if (!xExecute && xExecuteLo)
                {
                    // A falling edge that arrives during execution is absorbed by the xExecuteLo
                    // update below, so in that case the outputs remain until the next rising and
                    // falling edge.
                    Reset();
                }
            }
            // Mirrors the static flag, so every instance reports a restart requirement once any
            // instance's write changed a setting; nothing in this class clears it.
            xRestartRequired = restartRequired;
            xExecuteLo = xExecute;
        }

        /// <summary>
        /// Asynchronous thread to execute service call.
        /// </summary>
        /// <param name="threadInfo">Reference after creating the thread.</param>
        protected void AsyncExecute(object threadInfo)
        {
            // The steps run in order: MAC check, read, write. The first exception skips the
            // remaining steps and Done. In ReadWrite mode, a failed write therefore still leaves
            // xGetNetworkSettingsDone set together with the values that were read.
            try
            {
                if (settingMac != 0)
                {
                    throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.MacNotConfigurable);
                }

                if (enExecutionMode == PBCL_enExecutionMode.Read || enExecutionMode == PBCL_enExecutionMode.ReadWrite)
                {
                    ReadConfig(settingAdapterNumber);
                    xGetNetworkSettingsDone = true;
                }

                if (enExecutionMode == PBCL_enExecutionMode.Write || enExecutionMode == PBCL_enExecutionMode.ReadWrite)
                {
                    // The OR-assignment never clears the static flag; WriteConfig also sets it
                    // directly when something changed.
                    restartRequired |= WriteConfig(settingAdapterNumber, settingIp, settingSubnet, settingGateway, settingDns);
                    xSetNetworkSettingsDone = true;
                }

                Done();
            }
            catch (ShellInterfaceException ex)
            {
                // Shell errors report 0xC331 with the exception's own detail code, and adapter or
                // value errors report 0xC100 with theirs.
                Error((ushort)DiagCodes.ShellClient, (ushort)ex.AddDiagCode);
            }
            catch (NetworkAdapterSettingsException ex)
            {
                Error((ushort)DiagCodes.Internal, (ushort)ex.AddDiagCode);
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its stack trace and reported as 0xC100 with
                // additional code 0.
                Eclr.Log.Error("{0}: {1}\n{2}", GetType().ToString(), ex.Message, ex.StackTrace);
                Error((ushort)DiagCodes.Internal, 0);
            }

            // Cleared in every path so that __Process accepts the next rising edge.
            executing = false;
        }

        /// <summary>
        /// Accepts numbers from 1 up to the device's Ethernet count; with 2 interfaces, only 1 and
        /// 2 pass. Any exception while reading the count, including an unboxing to byte that does
        /// not match, becomes NetworkAdapterNotFound.
        /// </summary>
        private void CheckAdapterNumber(uint adapterNumber)
        {
            IDeviceInfoService deviceInfoServiceIf = (IDeviceInfoService)RscServiceProvider.GetService(typeof(IDeviceInfoService), "Arp");

            uint numAdapters = 0;
            try
            {
                numAdapters = (byte)deviceInfoServiceIf.GetItem("Interfaces.Ethernet.Count");
            }
            catch (Exception)
            {
                throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.NetworkAdapterNotFound);
            }

            if (adapterNumber < 1 || adapterNumber > numAdapters)
            {
                throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.NetworkAdapterNotFound);
            }
        }

        /// <summary>
        /// The adapter number is checked first, so an invalid adapter throws before any read. Four
        /// settings are fetched in one call and the MAC from the info service. Each output field is
        /// written only when its own result succeeded, so fields that failed keep their earlier
        /// values.
        /// </summary>
        private void ReadConfig(uint adapterNumber)
        {
            CheckAdapterNumber(adapterNumber);

            IDeviceSettingsService deviceSettingsServiceIf = (IDeviceSettingsService)RscServiceProvider.GetService(typeof(IDeviceSettingsService), "Arp");
            IDeviceInfoService deviceInfoServiceIf = (IDeviceInfoService)RscServiceProvider.GetService(typeof(IDeviceInfoService), "Arp");

            DeviceSettingResult[] results = deviceSettingsServiceIf.ReadValues(new string[]
                {
                    string.Format("Interfaces.Ethernet.{0}.Ip", adapterNumber),
                    string.Format("Interfaces.Ethernet.{0}.Subnet", adapterNumber),
                    string.Format("Interfaces.Ethernet.{0}.DefaultGateway", adapterNumber),
                    string.Format("Interfaces.Ethernet.{0}.DnsNameservers", adapterNumber)
                }
            );
            object[] gettingItem = deviceInfoServiceIf.GetItems(new string[]
                {
                    String.Format("Interfaces.Ethernet.{0}.0.Mac", adapterNumber)
                }
            );

            // The indices follow the key array above: 0 Ip, 1 Subnet, 2 DefaultGateway, 3
            // DnsNameservers.
            if (results[0].ErrorCode == AccessErrorCode.None)
            {
                udtGetNetworkSettings.dwIpAddress = NetworkUtils.IPv4ToUint32((string)results[0].Value);
                udtGetNetworkSettings.strIpAddress.Init((string)results[0].Value);
            }
            if (results[1].ErrorCode == AccessErrorCode.None)
            {
                udtGetNetworkSettings.dwSubnetMask = NetworkUtils.IPv4ToUint32((string)results[1].Value);
                udtGetNetworkSettings.strSubnetMask.Init((string)results[1].Value);
            }
            if (results[2].ErrorCode == AccessErrorCode.None)
            {
                udtGetNetworkSettings.dwGatewayAddress = NetworkUtils.IPv4ToUint32((string)results[2].Value);
                udtGetNetworkSettings.strGatewayAddress.Init((string)results[2].Value);
            }
            if (results[3].ErrorCode == AccessErrorCode.None)
            {
                udtGetNetworkSettings.strDnsNameServers.Init((string)results[3].Value);
            }
            // The MAC is used only when the service returned it as a string.
            if (gettingItem[0] is string)
            {
                udtGetNetworkSettings.lwMacAddress = NetworkUtils.MacToUint64((string)gettingItem[0]);
                udtGetNetworkSettings.strMacAddress.Init((string)gettingItem[0]);
            }
        }

        /// <summary>
        /// Trims and normalises the inputs, checks them, reads the current values, writes all four
        /// keys, and then compares the old values with the new ones. Any rejected value throws
        /// NetworkAdapterSettingsException before anything is written. Returns true when a
        /// successfully read value differs, in which case the static restart flag is also set.
        /// </summary>
        private bool WriteConfig(uint adapterNumber, string ip, string subnetMask, string gateway, string dnsServers)
        {
            CheckAdapterNumber(adapterNumber);

            bool changed = false;

            ip = ip.Trim();
            subnetMask = subnetMask.Trim();
            gateway = gateway.Trim();
            string[] dnstokens = dnsServers.Trim().Split(dnsseparators, StringSplitOptions.RemoveEmptyEntries);
            dnsServers = String.Join(" ", dnstokens);

            UInt32 ipv4 = NetworkUtils.IPv4ToUint32(ip);
            UInt32 ipsm = NetworkUtils.IPv4ToUint32(subnetMask);

            // Various checks against wrongly configurations are done here.

            if (!NetworkUtils.IsValidIPv4SubnetMask(subnetMask))
            {
                throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.InvalidSubnetmask);
            }
            // All-zero and all-ones masks are refused in addition to the format check.
            if (ipsm == 0 || ipsm == UInt32.MaxValue)
            {
                throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.InvalidSubnetmask);
            }

            if (!NetworkUtils.IsValidIPv4Address(ip))
            {
                throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.InvalidIp);
            }
            if (ipv4 == NetworkUtils.GetIPv4BroadcastAddress(ipv4, ipsm))
            {
                throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.IpIsBroadcastAddress);
            }
            if (ipv4 == NetworkUtils.GetIPv4NetworkAddress(ipv4, ipsm))
            {
                throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.IpIsNetworkAddress);
            }

            if (!NetworkUtils.IsValidIPv4Address(gateway))
            {
                throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.InvalidGateway);
            }

            // An empty DNS list passes and is written as empty text.
            if (dnsServers.Length > 0)
            {
                foreach (string singleDnsServer in dnstokens)
                {
                    if (singleDnsServer.Trim().Length > 0 && !NetworkUtils.IsValidIPv4Address(singleDnsServer))
                    {
                        throw new NetworkAdapterSettingsException(NetworkAdapterSettingsErrors.InvalidDns);
                    }
                }
            }

            // The current values are read before the write, so the comparison below sees the
            // previous configuration.
            IDeviceSettingsService deviceSettingsServiceIf = (IDeviceSettingsService)RscServiceProvider.GetService(typeof(IDeviceSettingsService), "Arp");

            // Compare current settings against desired settings to find out if a restart is required.
            DeviceSettingResult[] results = deviceSettingsServiceIf.ReadValues(new string[]
                {
                    string.Format("Interfaces.Ethernet.{0}.Ip", adapterNumber),
                    string.Format("Interfaces.Ethernet.{0}.Subnet", adapterNumber),
                    string.Format("Interfaces.Ethernet.{0}.DefaultGateway", adapterNumber),
                    string.Format("Interfaces.Ethernet.{0}.DnsNameservers", adapterNumber)
                }
            );

            // Set new configurations.
            DeviceSettingItem[] values = new DeviceSettingItem[]
            {
                new DeviceSettingItem
                {
                    Setting = string.Format("Interfaces.Ethernet.{0}.Ip", adapterNumber), Value = ip
                },
                new DeviceSettingItem
                {
                    Setting = string.Format("Interfaces.Ethernet.{0}.Subnet", adapterNumber), Value = subnetMask
                },
                new DeviceSettingItem
                {
                    Setting = string.Format("Interfaces.Ethernet.{0}.DefaultGateway", adapterNumber), Value = gateway
                },
                new DeviceSettingItem
                {
                    Setting = string.Format("Interfaces.Ethernet.{0}.DnsNameservers", adapterNumber), Value = dnsServers
                }
            };

            // The result of the write is not inspected; change detection relies only on the
            // earlier read.
            deviceSettingsServiceIf.WriteValues(values);

            // A key that could not be read counts as unchanged. The comparison uses exact string
            // equality, so a different text form of the same address also counts as a change.
            changed |= results[0].ErrorCode == AccessErrorCode.None && (string)results[0].Value != ip;
            changed |= results[1].ErrorCode == AccessErrorCode.None && (string)results[1].Value != subnetMask;
            changed |= results[2].ErrorCode == AccessErrorCode.None && (string)results[2].Value != gateway;
            changed |= results[3].ErrorCode == AccessErrorCode.None && (string)results[3].Value != dnsServers;

            if (changed)
                restartRequired = true;

            return changed;
        }

        /// <summary>
        /// Reset function block to intial values and begin new execution.
        /// </summary>
        void Reset()
        {
            // Reset outputs.
            xSetNetworkSettingsDone = false;
            // Runs on a falling xExecute edge while idle and clears the done flags, read values
            // and diagnostics; xRestartRequired is left alone because it follows the static flag.
            xGetNetworkSettingsDone = false;
            udtGetNetworkSettings.dwIpAddress = 0;
            udtGetNetworkSettings.dwSubnetMask = 0;
            udtGetNetworkSettings.dwGatewayAddress = 0;
            udtGetNetworkSettings.lwMacAddress = 0;
            udtGetNetworkSettings.strGatewayAddress.Init("");
            udtGetNetworkSettings.strIpAddress.Init("");
            udtGetNetworkSettings.strSubnetMask.Init("");
            udtGetNetworkSettings.strMacAddress.Init("");
            udtGetNetworkSettings.strDnsNameServers.Init("");

            // Reset state output
            xError = false;
            wDiagCode = 0;
            wAddDiagCode = 0;
        }

        /// <summary>
        /// Sets both codes without touching xError; it is used for the busy code 0x8300 and by
        /// Error.
        /// </summary>
        void Diag(ushort diagCode, ushort addDiagCode)
        {
            wDiagCode = diagCode;
            wAddDiagCode = addDiagCode;
        }

        void Error(ushort diagCode, ushort addDiagCode)
        {
            xError = true;
            Diag(diagCode, addDiagCode);
        }

        /// <summary>
        /// Success is reported as xError false with wDiagCode 0x8000 and additional code 0,
        /// replacing the busy code set at start.
        /// </summary>
        void Done()
        {
            xError = false;
            wDiagCode = 0x8000;
            wAddDiagCode = 0;
        }
    }
}

// Stand-in for the device's RSC service broker (127.0.0.1:41120) and its service provider "Arp"
// (a loopback port of its own): both answer in process through Stubs.Remoting.RemotingEndpoints.
using System;
using System.Collections.Generic;
using Ade.CommonRemoting;
using Stubs.Remoting;

namespace Stubs.Runtime
{
    /// <summary>
    /// Broker and "Arp" provider of the remote services, with the services of this stand-in device
    /// </summary>
    public static class RscRuntime
    {
        /// <summary>
        /// Port of the service broker on 127.0.0.1
        /// </summary>
        public const int BrokerPort = 41120;
        /// <summary>
        /// Port of the "Arp" service provider on 127.0.0.1
        /// </summary>
        public const int ProviderPort = 41100;

        private static readonly object startLock = new object();
        private static bool started;

        /// <summary>
        /// Register broker and provider once per process; later calls do nothing
        /// </summary>
        public static void Start()
        {
            lock (startLock)
            {
                if (!started)
                {
                    ArpProvider provider = new ArpProvider();
                    RemotingEndpoints.Register(BrokerPort, provider);
                    RemotingEndpoints.Register(ProviderPort, provider);
                    started = true;
                }
            }
        }

        /// <summary>
        /// Broker and provider in one: the provider "Arp" has handle 1, its services the handles
        /// 1..n in the order of the service table
        /// </summary>
        private class ArpProvider : IRemotingEndpoint
        {
            private const string ProviderName = "Arp";
            private const short ProviderHandle = 1;

            private readonly List<object> services = new List<object>();
            private readonly Dictionary<string, short> serviceHandles = new Dictionary<string, short>();

            public ArpProvider()
            {
                Add(new DeviceInfoService());
                Add(new DeviceStatusService());
                DeviceSettingsService deviceSettings = new DeviceSettingsService();
                Add(deviceSettings);
                Add(new DeviceControlService(deviceSettings));
                Add(new PlcManagerService());
                Add(new NetloadLimiterService());
                Add(new NtpConfigService());
                Add(new AcyclicCommunicationService());
                Add(new AxioMasterService());
                Add(new StringLocalizationService());
                NotificationLoggerService notificationLogger = new NotificationLoggerService();
                Add(notificationLogger);
                Add(new NotificationManagerService(notificationLogger));
                Add(new TraceSettingsService());
                Add(new SpnsService());
                Add(new SpnsSettingsService());
                Add(new FileService());
                Add(new DirectoryService());
                Add(new FileSystemInfoService());
            }

            /// <summary>
            /// Offer the service under the full name of each service contract it implements
            /// </summary>
            private void Add(object service)
            {
                services.Add(service);
                foreach (Type contract in service.GetType().GetInterfaces())
                {
                    if (contract.IsDefined(typeof(RemotingServiceAttribute), false))
                    {
                        serviceHandles.Add(contract.FullName, (short)services.Count);
                    }
                }
            }

            public short GetServiceProviderHandle(string serviceProviderName)
            {
                return serviceProviderName == ProviderName ? ProviderHandle : (short)0;
            }

            public int GetServicePort(string serviceName, short serviceProviderHandle)
            {
                return serviceProviderHandle == ProviderHandle && serviceHandles.ContainsKey(serviceName) ? ProviderPort : 0;
            }

            public void GetServiceHandles(string serviceName, string serviceProviderName, out short serviceHandle, out short serviceProviderHandle)
            {
                serviceProviderHandle = GetServiceProviderHandle(serviceProviderName);
                if (serviceProviderHandle == 0 || !serviceHandles.TryGetValue(serviceName, out serviceHandle))
                {
                    serviceHandle = 0;
                }
            }

            public object GetService(short serviceHandle, short serviceProviderHandle)
            {
                if (serviceProviderHandle != ProviderHandle || serviceHandle < 1 || serviceHandle > services.Count)
                {
                    return null;
                }
                return services[serviceHandle - 1];
            }
        }
    }
}

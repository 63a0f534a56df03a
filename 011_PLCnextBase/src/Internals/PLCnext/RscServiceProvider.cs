/*
 * Keeps a registry of RSC service interfaces and their proxy types, grouped by service provider
 * name, and hands out service objects through ServiceManager.Instance. The static constructor
 * fills the registry with nine interface/proxy pairs under "Arp". The typed properties skip the
 * registry and pass their pair straight to the three-argument GetService. The two-argument
 * GetService and TryGetService look the proxy up in the registry first. AddService extends the
 * registry for later lookups.
 */
using System;
using System.Collections.Generic;
using Arp.Device.Interface.Services;
using Arp.Plc.Domain.Services;
using Arp.System.Commons.Services.Io;
using Arp.System.Rsc.Services;
using Arp.Hardware.Nim.Services;

namespace PLCnextBase.Internals.PLCnext
{
    static class RscServiceProvider
    {
        /// <summary>
        /// Every property read asks ServiceManager again, since nothing is cached in this class.
        /// The pair used here does not depend on the registry contents.
        /// </summary>
        public static IDeviceControlService DeviceControl{
            get{
                return (IDeviceControlService) GetService(typeof(IDeviceControlService), typeof(DeviceControlServiceProxy));
            }
        }
        public static IDeviceInfoService DeviceInfo{
            get{
                return (IDeviceInfoService) GetService(typeof(IDeviceInfoService), typeof(DeviceInfoServiceProxy));
            }
        }
        public static IDeviceSettingsService DeviceSetting{
            get{
                return (IDeviceSettingsService) GetService(typeof(IDeviceSettingsService), typeof(DeviceSettingsServiceProxy));
            }
        }
        public static IPlcManagerService2 PlcManager{
            get{
                return (IPlcManagerService2) GetService(typeof(IPlcManagerService2), typeof(PlcManagerService2Proxy));
            }
        }
        public static IDeviceStatusService DeviceStatus{
            get{
                return (IDeviceStatusService) GetService(typeof(IDeviceStatusService), typeof(DeviceStatusServiceProxy));
            }
        }
        public static IDirectoryService DirectoryService{
            get{
                return (IDirectoryService) GetService(typeof(IDirectoryService), typeof(DirectoryServiceProxy));
            }
        }

        public static IFileService FileService{
            get{
                return (IFileService) GetService(typeof(IFileService), typeof(FileServiceProxy));
            }
        }

        public static IFileSystemInfoService FileSystemInfoService {
            get {
                return (IFileSystemInfoService)GetService(typeof(IFileSystemInfoService), typeof(FileSystemInfoServiceProxy));
            }
        }

        public static INetloadLimiterService NetloadLimiterService {
            get {
                return (INetloadLimiterService)GetService(typeof(INetloadLimiterService), typeof(NetloadLimiterServiceProxy));
            }
        }
        /// <summary>
        /// The outer key is the provider name, and the inner map goes from service interface type
        /// to proxy type. It is static, so all callers share one registry.
        /// </summary>
        private static Dictionary<string, Dictionary<Type, Type>> serviceProviders = new Dictionary<string, Dictionary<Type, Type>>();

        /// <summary>
        /// Runs before any member is first used, so the registry already holds these pairs when
        /// TryGetService is first called.
        /// </summary>
        static RscServiceProvider(){
            AddService(typeof(IDeviceControlService), typeof(DeviceControlServiceProxy), "Arp");
            AddService(typeof(IDeviceInfoService), typeof(DeviceInfoServiceProxy), "Arp");
            AddService(typeof(IDeviceStatusService), typeof(DeviceStatusServiceProxy), "Arp");
            AddService(typeof(IDeviceSettingsService), typeof(DeviceSettingsServiceProxy), "Arp");
            AddService(typeof(IPlcManagerService2), typeof(PlcManagerService2Proxy), "Arp");
            AddService(typeof(IDirectoryService), typeof(DirectoryServiceProxy), "Arp");
            AddService(typeof(IFileService), typeof(FileServiceProxy), "Arp");
            AddService(typeof(IFileSystemInfoService), typeof(FileSystemInfoServiceProxy), "Arp");
            AddService(typeof(INetloadLimiterService), typeof(NetloadLimiterServiceProxy), "Arp");
        }

        /// <summary>
        /// The inner map is created on the first registration for a provider name. Registering the
        /// same interface twice for the same provider throws from Dictionary.Add, for example a
        /// second AddService(typeof(IFileService), ...) under "Arp" after the static constructor
        /// has run.
        /// </summary>
        public static void AddService(Type serviceType, Type proxyType, string serviceProviderName = "Arp"){
            if(!serviceProviders.ContainsKey(serviceProviderName)){
                serviceProviders.Add(serviceProviderName, new Dictionary<Type, Type>());
            }
            serviceProviders[serviceProviderName].Add(serviceType, proxyType);
        }
        public static object GetService(Type serviceType, Type proxyType, string serviceProviderName = "Arp")
        {
            return ServiceManager.Instance.GetService(serviceType, proxyType, serviceProviderName);
        }
        public static object GetService(Type serviceType, string serviceProviderName = "Arp")
        {
            object service;
            // An unregistered type becomes a plain Exception naming the type, instead of the false
            // result that TryGetService gives.
            if (!TryGetService(serviceType, out service, serviceProviderName))
                throw new Exception(String.Format("Service {0} is not available. Possibly not registered.", serviceType.ToString()));
            return service;
        }
        public static bool TryGetService(Type serviceType, out object service, string serviceProviderName = "Arp")
        {
            bool success = false;
            // Both checks are needed because a provider name may be known without this interface.
            // Only the lookup decides the result. An exception from ServiceManager is not caught
            // and leaves the method instead of returning false.
            if (serviceProviders.ContainsKey(serviceProviderName) && serviceProviders[serviceProviderName].ContainsKey(serviceType))
            {
                service = GetService(serviceType, serviceProviders[serviceProviderName][serviceType], serviceProviderName);
                success = true;
            }
            else
            {
                service = null;
            }
            return success;

        }
    }
}

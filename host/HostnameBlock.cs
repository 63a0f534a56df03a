using Arp.Device.Interface.Services;
using Arp.System.Rsc.Services;

namespace Host
{
    /// <summary>
    /// Example service FB of the remote-services library: on REQ it reads the device's host name
    /// from the device info service
    /// </summary>
    public class HostnameBlock : ServiceFunctionBlockBase
    {
        /// <summary>
        /// The host name read by the last request
        /// </summary>
        public string Hostname;

        private IDeviceInfoService deviceInfo;

        public override void SubscribeServices(ServiceManager serviceManager)
        {
            deviceInfo = (IDeviceInfoService)serviceManager.GetService(typeof(IDeviceInfoService), typeof(DeviceInfoServiceProxy));
        }

        public override void ExecuteAsync()
        {
            Hostname = (string)deviceInfo.GetItem("General.Hostname");
        }
    }
}

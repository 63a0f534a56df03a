// Stand-in for what listens on a loopback RSC port (the service broker on 127.0.0.1:41120, or a
// service provider's port): the stand-ins in stubs/Runtime implement it and register it with
// RemotingEndpoints; RemotingClient.Connect reaches it in process.
namespace Stubs.Remoting
{
    /// <summary>
    /// One broker or provider port. Handles and ports use 0 for "unknown".
    /// </summary>
    public interface IRemotingEndpoint
    {
        /// <summary>
        /// Handle of the named service provider (e.g. "Arp"), or 0
        /// </summary>
        short GetServiceProviderHandle(string serviceProviderName);

        /// <summary>
        /// Loopback TCP port of the provider offering the service, named by its contract's full
        /// name (e.g. "Arp.System.Commons.Services.Io.IFileService"), or 0
        /// </summary>
        int GetServicePort(string serviceName, short serviceProviderHandle);

        /// <summary>
        /// Handles of the named service at the named provider, or 0
        /// </summary>
        void GetServiceHandles(string serviceName, string serviceProviderName, out short serviceHandle, out short serviceProviderHandle);

        /// <summary>
        /// Service object behind the handles (it implements the service contract), or null
        /// </summary>
        object GetService(short serviceHandle, short serviceProviderHandle);
    }
}

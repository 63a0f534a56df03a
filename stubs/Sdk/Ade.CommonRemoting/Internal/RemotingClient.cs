// Stand-in for the remoting SDK's RemotingClient (Ade.CommonRemoting.Internal): the client of the
// service broker and of a service provider. Instead of TCP it reaches the in-process endpoint
// registered for the loopback port (Stubs.Remoting.RemotingEndpoints).
using System;
using System.Net;
using System.Net.Sockets;
using Ade.CommonRemoting.Internal.Commands;
using Stubs.Remoting;

namespace Ade.CommonRemoting.Internal
{
    /// <summary>
    /// Client of one broker or provider port. Connect throws a SocketException (ConnectionRefused)
    /// and leaves IsConnected false when no endpoint is registered for the port.
    /// </summary>
    public class RemotingClient
    {
        private readonly object syncRoot = new object();
        private RemotingStream stream;

        public bool IsConnected
        {
            get { return stream != null; }
        }

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public RemotingStream Stream
        {
            get { return stream; }
        }

        public void Connect(IPAddress address, int port)
        {
            IRemotingEndpoint endpoint = IPAddress.IsLoopback(address) ? RemotingEndpoints.Find(port) : null;
            if (endpoint == null)
                throw new SocketException((int)SocketError.ConnectionRefused);
            stream = new RemotingStream(endpoint);
        }

        public void Disconnect()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }

        /// <summary>
        /// Handle of the named provider; 0 when the provider is unknown
        /// </summary>
        public void GetServiceProviderHandle(string serviceProviderName, ref short serviceProviderHandle)
        {
            serviceProviderHandle = Endpoint.GetServiceProviderHandle(serviceProviderName);
        }

        /// <summary>
        /// Handles of the named service at the named provider; 0 when unknown
        /// </summary>
        public void GetServiceHandles(string serviceName, string serviceProviderName, ref short serviceHandle, ref short serviceProviderHandle)
        {
            Endpoint.GetServiceHandles(serviceName, serviceProviderName, out serviceHandle, out serviceProviderHandle);
        }

        /// <summary>
        /// Where the named service's provider listens; empty when the service is unknown
        /// </summary>
        public IpcServiceInfo GetServiceInfo(string serviceName, short serviceProviderHandle)
        {
            return new IpcServiceInfo(Endpoint.GetServicePort(serviceName, serviceProviderHandle));
        }

        private IRemotingEndpoint Endpoint
        {
            get
            {
                if (stream == null)
                    throw new InvalidOperationException("The remoting client is not connected.");
                return stream.Endpoint;
            }
        }
    }
}

// Stand-in for the loopback TCP ports of the RSC broker and providers: which in-process endpoint
// answers on which port.
using System.Collections.Generic;

namespace Stubs.Remoting
{
    /// <summary>
    /// Endpoints by loopback port. A port without an endpoint refuses connections.
    /// </summary>
    public static class RemotingEndpoints
    {
        private static readonly Dictionary<int, IRemotingEndpoint> endpoints = new Dictionary<int, IRemotingEndpoint>();

        /// <summary>
        /// Makes the endpoint answer on the port, replacing any endpoint registered there
        /// </summary>
        public static void Register(int port, IRemotingEndpoint endpoint)
        {
            lock (endpoints)
            {
                endpoints[port] = endpoint;
            }
        }

        public static void Unregister(int port)
        {
            lock (endpoints)
            {
                endpoints.Remove(port);
            }
        }

        internal static IRemotingEndpoint Find(int port)
        {
            lock (endpoints)
            {
                IRemotingEndpoint endpoint;
                endpoints.TryGetValue(port, out endpoint);
                return endpoint;
            }
        }
    }
}

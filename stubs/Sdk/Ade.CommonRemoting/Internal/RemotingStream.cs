// Stand-in for the remoting SDK's connection stream (the Stream a RemotingClient hands to its
// proxies): here it holds the in-process endpoint reached by RemotingClient.Connect.
using System.IO;
using Stubs.Remoting;

namespace Ade.CommonRemoting.Internal
{
    /// <summary>
    /// Connection shared by a client and the proxies built on it; closed by Disconnect
    /// </summary>
    public sealed class RemotingStream
    {
        private IRemotingEndpoint endpoint;

        internal RemotingStream(IRemotingEndpoint endpoint)
        {
            this.endpoint = endpoint;
        }

        /// <summary>
        /// Endpoint at the other end; a closed connection throws as a closed socket would
        /// </summary>
        internal IRemotingEndpoint Endpoint
        {
            get
            {
                if (endpoint == null)
                    throw new IOException("The remoting connection is closed.");
                return endpoint;
            }
        }

        internal void Close()
        {
            endpoint = null;
        }
    }
}

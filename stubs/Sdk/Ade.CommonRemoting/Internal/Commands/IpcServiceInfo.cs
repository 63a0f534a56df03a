// Stand-in for the remoting SDK's IpcServiceInfo (Ade.CommonRemoting.Internal.Commands): the
// broker's answer to where a service is offered.
namespace Ade.CommonRemoting.Internal.Commands
{
    /// <summary>
    /// Loopback TCP port of the provider that offers a service; empty (port 0) when none does
    /// </summary>
    public class IpcServiceInfo
    {
        private readonly int localTcpPort;

        internal IpcServiceInfo(int localTcpPort)
        {
            this.localTcpPort = localTcpPort;
        }

        public bool IsEmpty
        {
            get { return localTcpPort == 0; }
        }

        public int LocalTcpPort
        {
            get { return localTcpPort; }
        }
    }
}

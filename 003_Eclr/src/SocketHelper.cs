using System.Net.Sockets;

namespace Eclr
{
  /// <summary>
  /// Checks the socket class makes before its calls.
  /// </summary>
  public static class SocketHelper
  {
    /// <summary>
    /// Only TCP and UDP are supported.
    /// </summary>
    public static bool ValidateProtocoltType(ProtocolType protocolType)
    {
      return protocolType == ProtocolType.Tcp || protocolType == ProtocolType.Udp;
    }
  }
}

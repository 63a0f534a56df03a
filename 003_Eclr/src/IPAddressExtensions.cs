using System;
using System.Net;

namespace Eclr
{
  /// <summary>
  /// The IPAddress member the socket class passes to the SocketInternal calls.
  /// </summary>
  public static class IPAddressExtensions
  {
    extension(IPAddress address)
    {
      /// <summary>
      /// IPv4 address in network byte order, as EndPointInternal.IPAddress and
      /// new IPAddress(long) take it.
      /// </summary>
      public uint AddressInternal
      {
        get { return BitConverter.ToUInt32(address.GetAddressBytes(), 0); }
      }
    }
  }
}

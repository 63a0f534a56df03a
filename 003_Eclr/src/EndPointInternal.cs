namespace Eclr
{
  /// <summary>
  /// IPv4 end point passed to the SocketInternal calls.
  /// </summary>
  public struct EndPointInternal
  {
    /// <summary>
    /// IPv4 address in network byte order, as IPAddress holds it.
    /// </summary>
    public uint IPAddress;

    public int Port;
  }
}

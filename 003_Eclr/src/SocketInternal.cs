namespace Eclr
{
  /// <summary>
  /// Socket entry points that operate on a SocketInfoInternal passed by reference.
  /// </summary>
  [Native]
  public static class SocketInternal
  {
    public static void Create(ref SocketInfoInternal socketInfo,
                              int sockType,
                              int protType)
    {
    }

    public static bool Close(ref SocketInfoInternal socketInfo)
    {
      return false;
    }

    public static unsafe int SendTo(ref SocketInfoInternal socketInfo,
                             ref EndPointInternal address,
                             byte* buffer,
                             int length)
    {
      // Returns -1 on failure. The data calls below return an int count.
      return -1;
    }

    public static unsafe int ReceiveFrom(ref SocketInfoInternal socketInfo,
                                  ref EndPointInternal address,
                                  byte* buffer,
                                  int length)
    {
      return -1;
    }

    public static unsafe int Send(ref SocketInfoInternal socketInfo,
                           byte* buffer,
                           int length)
    {
      return -1;
    }

    public static unsafe int Receive(ref SocketInfoInternal socketInfo,
                              byte* buffer,
                              int length)
    {
      return -1;
    }

    public static unsafe void* Accept(ref SocketInfoInternal socketInfo,
                               ref EndPointInternal address)
    {
      // Returns a pointer, and null on failure.
      return null;
    }

    public static bool Bind(ref SocketInfoInternal socketInfo, ref EndPointInternal address)
    {
      return false;
    }

    public static bool Connect(ref SocketInfoInternal socketInfo, ref EndPointInternal address)
    {
      return false;
    }

    public static bool Listen(ref SocketInfoInternal socketInfo, int backlog)
    {
      return false;
    }

    /// <summary>
    /// Takes the timeout in microseconds as a uint.
    /// </summary>
    public static bool Poll(ref SocketInfoInternal socketInfo,
                            int mode,
                            uint microsecs)
    {
      return false;
    }

    public static void SetSocketOption(ref SocketInfoInternal socketInfo,
                                       int socketOptionName,
                                       int optionValue)
    {
    }

    public static int GetSocketOption(ref SocketInfoInternal socketInfo,
                                      int socketOptionName)
    {
      return 0;
    }
  }
}

namespace Eclr
{
  /// <summary>
  /// State of one native socket, passed by reference to the SocketInternal calls.
  /// </summary>
  public unsafe struct SocketInfoInternal
  {
    /// <summary>
    /// Handle of the native socket; null while none is open.
    /// </summary>
    public void* SocketHandle;

    /// <summary>
    /// Error code of the last call (a WSA code; 0 when it succeeded).
    /// </summary>
    public int ErrorCode;
  }
}

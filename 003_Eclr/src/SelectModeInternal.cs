namespace Eclr
{
  /// <summary>
  /// Mode passed as an int to SocketInternal.Poll. The first three have the values of
  /// System.Net.Sockets.SelectMode; SelectAccept polls a listening socket for a pending connection,
  /// SelectConnect a connecting socket for the end of its connect.
  /// </summary>
  public enum SelectModeInternal
  {
    SelectRead = 0,
    SelectWrite = 1,
    SelectError = 2,
    SelectAccept = 3,
    SelectConnect = 4
  }
}

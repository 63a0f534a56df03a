using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Eclr
{
  /// <summary>
  /// Socket entry points that operate on a SocketInfoInternal passed by reference.
  /// On the desktop, SocketHandle is a GCHandle of a non-blocking .NET socket, and ErrorCode the
  /// SocketError (WSA) code of its last call.
  /// </summary>
  [Native]
  public static class SocketInternal
  {
    public static unsafe void Create(ref SocketInfoInternal socketInfo,
                              int sockType,
                              int protType)
    {
      try
      {
        socketInfo.SocketHandle = Open(new Socket(AddressFamily.InterNetwork, (SocketType)sockType, (ProtocolType)protType));
        socketInfo.ErrorCode = 0;
      }
      catch (SocketException e)
      {
        socketInfo.ErrorCode = (int)e.SocketErrorCode;
      }
    }

    public static unsafe bool Close(ref SocketInfoInternal socketInfo)
    {
      if (socketInfo.SocketHandle == null)
        return false;

      GCHandle handle = GCHandle.FromIntPtr((IntPtr)socketInfo.SocketHandle);
      ((Socket)handle.Target).Close();
      handle.Free();
      socketInfo.SocketHandle = null;
      return true;
    }

    public static unsafe int SendTo(ref SocketInfoInternal socketInfo,
                             ref EndPointInternal address,
                             byte* buffer,
                             int length)
    {
      // Returns -1 on failure. The data calls below return an int count.
      EndPointInternal to = address;
      int sent = -1;
      Run(ref socketInfo, s => sent = s.SendTo(new ReadOnlySpan<byte>(buffer, length), SocketFlags.None, new IPEndPoint(to.IPAddress, to.Port)));
      return sent;
    }

    public static unsafe int ReceiveFrom(ref SocketInfoInternal socketInfo,
                                  ref EndPointInternal address,
                                  byte* buffer,
                                  int length)
    {
      EndPoint from = new IPEndPoint(IPAddress.Any, 0);
      int received = -1;
      if (Run(ref socketInfo, s => received = s.ReceiveFrom(new Span<byte>(buffer, length), SocketFlags.None, ref from)))
      {
        address.IPAddress = ((IPEndPoint)from).Address.AddressInternal;
        address.Port = ((IPEndPoint)from).Port;
      }
      return received;
    }

    public static unsafe int Send(ref SocketInfoInternal socketInfo,
                           byte* buffer,
                           int length)
    {
      int sent = -1;
      Run(ref socketInfo, s => sent = s.Send(new ReadOnlySpan<byte>(buffer, length)));
      return sent;
    }

    public static unsafe int Receive(ref SocketInfoInternal socketInfo,
                              byte* buffer,
                              int length)
    {
      int received = -1;
      Run(ref socketInfo, s => received = s.Receive(new Span<byte>(buffer, length)));
      return received;
    }

    public static unsafe void* Accept(ref SocketInfoInternal socketInfo,
                               ref EndPointInternal address)
    {
      // Returns a pointer, and null on failure.
      Socket accepted = null;
      if (!Run(ref socketInfo, s => accepted = s.Accept()))
        return null;

      address.IPAddress = ((IPEndPoint)accepted.RemoteEndPoint).Address.AddressInternal;
      address.Port = ((IPEndPoint)accepted.RemoteEndPoint).Port;
      return Open(accepted);
    }

    /// <summary>
    /// Writes the bound port back into address (the one chosen for port 0).
    /// </summary>
    public static bool Bind(ref SocketInfoInternal socketInfo, ref EndPointInternal address)
    {
      EndPointInternal local = address;
      bool bound = Run(ref socketInfo, s =>
      {
        s.Bind(new IPEndPoint(local.IPAddress, local.Port));
        local.Port = ((IPEndPoint)s.LocalEndPoint).Port;
      });
      address = local;
      return bound;
    }

    /// <summary>
    /// A connect that cannot end at once fails with WouldBlock (10035); Poll with SelectConnect
    /// then tells when it has ended.
    /// </summary>
    public static bool Connect(ref SocketInfoInternal socketInfo, ref EndPointInternal address)
    {
      EndPointInternal remote = address;
      return Run(ref socketInfo, s => s.Connect(new IPEndPoint(remote.IPAddress, remote.Port)));
    }

    public static bool Listen(ref SocketInfoInternal socketInfo, int backlog)
    {
      return Run(ref socketInfo, s => s.Listen(backlog));
    }

    /// <summary>
    /// Takes the timeout in microseconds as a uint.
    /// SelectAccept polls for read and SelectConnect for write; a connect that failed reports its
    /// error instead.
    /// </summary>
    public static bool Poll(ref SocketInfoInternal socketInfo,
                            int mode,
                            uint microsecs)
    {
      bool ready = false;
      return Run(ref socketInfo, s =>
      {
        int error = mode == (int)SelectModeInternal.SelectConnect ?
                    (int)s.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) : 0;
        if (error != 0)
          throw new SocketException(error);
        // 0..2 are SelectMode values; SelectAccept (3) becomes read and SelectConnect (4) write.
        ready = s.Poll((int)microsecs, (SelectMode)(mode % 3));
      }) && ready;
    }

    public static void SetSocketOption(ref SocketInfoInternal socketInfo,
                                       int socketOptionName,
                                       int optionValue)
    {
      Run(ref socketInfo, s => s.SetSocketOption(Level(socketOptionName), (SocketOptionName)socketOptionName, optionValue));
    }

    public static int GetSocketOption(ref SocketInfoInternal socketInfo,
                                      int socketOptionName)
    {
      int value = 0;
      Run(ref socketInfo, s => value = (int)s.GetSocketOption(Level(socketOptionName), (SocketOptionName)socketOptionName));
      return value;
    }

    private static unsafe void* Open(Socket socket)
    {
      socket.Blocking = false;
      return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(socket));
    }

    /// <summary>
    /// Runs call on the .NET socket behind SocketHandle. ErrorCode becomes 0, or the code of the
    /// SocketException the call throws, and then the result is false.
    /// </summary>
    private static unsafe bool Run(ref SocketInfoInternal socketInfo, Action<Socket> call)
    {
      try
      {
        call((Socket)GCHandle.FromIntPtr((IntPtr)socketInfo.SocketHandle).Target);
        socketInfo.ErrorCode = 0;
        return true;
      }
      catch (SocketException e)
      {
        socketInfo.ErrorCode = (int)e.SocketErrorCode;
        return false;
      }
    }

    /// <summary>
    /// NoDelay is the only TCP-level option the socket class passes; the others are socket-level.
    /// </summary>
    private static SocketOptionLevel Level(int socketOptionName)
    {
      return socketOptionName == (int)SocketOptionName.NoDelay ? SocketOptionLevel.Tcp : SocketOptionLevel.Socket;
    }
  }
}

/*
 * Tests the Socket, Stopwatch and PropertyChangedEvent types taken from the EclrSystem extern
 * alias. The using aliases bind only these names, and SocketException, to that assembly, so
 * IPEndPoint, AddressFamily, SocketError and Encoding still come from the regular framework. Each
 * socket test binds to loopback port 0 and reads the port actually assigned from LocalEndPoint.
 */
extern alias EclrSystem;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using PropertyChangedEvent = EclrSystem::System.ComponentModel.PropertyChangedEvent;
using Socket = EclrSystem::System.Net.Sockets.Socket;
using SocketException = EclrSystem::System.Net.Sockets.SocketException;
using Stopwatch = EclrSystem::System.Diagnostics.Stopwatch;

namespace Tests
{
    /// <summary>
    /// 007's System library (referenced through the extern alias EclrSystem, because its types
    /// carry the framework's names): its Socket on 003's socket natives, Stopwatch, ComponentModel.
    /// </summary>
    public class SystemTests
    {
        private static Socket Tcp()
        {
            // An IPv4 TCP socket, used by the echo test and the refused-connect test.
            return new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        [Fact]
        public void TcpEchoOnLoopback()
        {
            Socket listener = Tcp();
            listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            // A backlog of 1 is enough for the single client.
            listener.Listen(1);
            Socket client = Tcp();
            client.Connect((IPEndPoint)listener.LocalEndPoint);
            Socket server = listener.Accept();

            byte[] buffer = new byte[16];
            client.Send(Encoding.ASCII.GetBytes("ping"));
            int count = server.Receive(buffer);
            server.Send(buffer, count, SocketFlags.None);
            count = client.Receive(buffer);
            // The server side closes before the assertions, so the client's final Receive returns
            // 0, meaning end of stream.
            server.Close();

            Assert.Equal("ping", Encoding.ASCII.GetString(buffer, 0, count));
            Assert.Equal(0, client.Receive(buffer));
            client.Close();
            listener.Close();
        }

        [Fact]
        public void UdpDatagramOnLoopback()
        {
            Socket receiver = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            receiver.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            sender.SendTo(Encoding.ASCII.GetBytes("dgram"), receiver.LocalEndPoint);

            byte[] buffer = new byte[16];
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            // ReceiveFrom replaces the placeholder endpoint with the sender's address.
            int count = receiver.ReceiveFrom(buffer, ref from);

            Assert.Equal("dgram", Encoding.ASCII.GetString(buffer, 0, count));
            Assert.Equal(IPAddress.Loopback, ((IPEndPoint)from).Address);
            sender.Close();
            receiver.Close();
        }

        [Fact]
        public void ConnectWithoutListenerIsRefused()
        {
            // A bound socket that does not listen holds the port, so nothing else can answer on it.
            Socket bound = Tcp();
            bound.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            Socket client = Tcp();

            SocketException e = Assert.Throws<SocketException>(() => client.Connect((IPEndPoint)bound.LocalEndPoint));

            // The exception's ErrorCode is compared with the framework's SocketError number for a
            // refused connection.
            Assert.Equal((int)SocketError.ConnectionRefused, e.ErrorCode);
            Assert.False(client.Connected);
            client.Close();
            bound.Close();
        }

        [Fact]
        public void StopwatchMeasuresUntilStop()
        {
            Stopwatch watch = Stopwatch.StartNew();
            Thread.Sleep(20);
            watch.Stop();
            long elapsed = watch.ElapsedMilliseconds;
            // A second Stop on a stopped watch must leave the elapsed time unchanged, which the
            // last assertion checks.
            watch.Stop();

            Assert.False(watch.IsRunning);
            // The lower bound is the 20 ms sleep; the upper bound only guards against a watch that
            // keeps running.
            Assert.InRange(elapsed, 20, 5000);
            Assert.Equal(elapsed, watch.ElapsedMilliseconds);
        }

        [Fact]
        public void PropertyChangedEventCarriesName()
        {
            PropertyChangedEvent args = new PropertyChangedEvent("Value");

            Assert.IsAssignableFrom<EventArgs>(args);
            Assert.Equal("Value", args.PropertyName);
        }
    }
}

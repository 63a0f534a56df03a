/*
 * Drives the library's MQTT client block against an MQTTnet broker shared by the test class. It
 * covers creation and destruction through EN, connecting with credentials, publishing,
 * subscribing, consuming, unsubscribing, disconnecting, reconnecting and automatic reconnecting.
 * Every method call goes through Request, which repeats a cycle of __Process plus the method with
 * TRUE until the status reports done or error, then makes one FALSE call. The broker counts
 * connections per client ID so a test can observe a reconnect. Each test instance tracks its
 * blocks so Dispose can shut them down.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Iec61131Lib;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using IIoT_Library_5.MqttFunctionBlocks;
using MQTTnet.Protocol;
using MQTTnet.Server;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 010 MQTT client block against a broker on loopback that lets in only the user "plc" with
    /// the password "secret", run as the runtime runs it: __Init once, then per cycle __Process and
    /// the method with its request, its variables in memory that does not move
    /// </summary>
    public unsafe class MqttTests : IClassFixture<MqttTests.Broker>, IDisposable
    {
        /// <summary>
        /// The broker of the class, on a free loopback port
        /// </summary>
        public sealed class Broker : IDisposable
        {
            internal readonly string Uri;
            private readonly MqttServer server;
            /// <summary>
            /// A connect count per client ID, raised each time a client connects.
            /// </summary>
            private readonly ConcurrentDictionary<string, int> connections = new ConcurrentDictionary<string, int>();

            public Broker()
            {
                // Binding to port 0 lets the system pick a free port. The listener is stopped at
                // once so the broker can bind that port.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Uri = "tcp://127.0.0.1:" + port;
                // Only the IPv4 loopback address is served; the IPv6 endpoint is given
                // IPAddress.None.
                server = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint()
                    .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointBoundIPV6Address(IPAddress.None)
                    .WithDefaultEndpointPort(port).Build());
                server.ValidatingConnectionAsync += e =>
                {
                    // Any other user name or password turns the connection away with
                    // BadUserNameOrPassword, the reason the wrong-password test expects.
                    if (e.UserName != "plc" || e.Password != "secret")
                    {
                        e.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
                    }
                    return Task.CompletedTask;
                };
                server.ClientConnectedAsync += e =>
                {
                    connections.AddOrUpdate(e.ClientId, 1, (id, count) => count + 1);
                    return Task.CompletedTask;
                };
                // The constructor blocks until the broker is listening, so the first test can
                // connect at once.
                server.StartAsync().GetAwaiter().GetResult();
            }

            /// <summary>
            /// How often the client has connected
            /// </summary>
            internal int Connections(string clientId)
            {
                // Gives 0 for an ID that never connected.
                return connections.GetValueOrDefault(clientId);
            }

            /// <summary>
            /// The broker drops the client's connection
            /// </summary>
            internal void Drop(string clientId)
            {
                // The disconnect comes from the broker's side, leaving the block to notice the
                // loss by itself.
                foreach (MqttClientStatus client in server.GetClientsAsync().GetAwaiter().GetResult())
                {
                    if (client.Id == clientId)
                    {
                        client.DisconnectAsync().GetAwaiter().GetResult();
                    }
                }
            }

            public void Dispose()
            {
                server.StopAsync(new MqttServerStopOptions()).GetAwaiter().GetResult();
                server.Dispose();
            }
        }

        private readonly Broker broker;
        /// <summary>
        /// Holds every block a test creates, so Dispose can bring each one down before the next
        /// test.
        /// </summary>
        private readonly List<IIoT_MqttClient_6> clients = new List<IIoT_MqttClient_6>();

        public MqttTests(Broker broker)
        {
            this.broker = broker;
        }

        /// <summary>
        /// EN falls on every block the test made
        /// </summary>
        public void Dispose()
        {
            foreach (IIoT_MqttClient_6 client in clients)
            {
                client.EN = false;
                // Dropping EN destroys the client. Waiting for ENO and xBusy to both be FALSE
                // keeps a test's connections from reaching into the next test.
                Assert.True(SpinWait.SpinUntil(() => { client.__Process(); return !client.ENO && !client.xBusy; }, 10000));
            }
        }

        private static IecString80* Text(string text)
        {
            IecString80* variable = Plc.Variable<IecString80>();
            variable->Init(text);
            return variable;
        }

        private static MQTT_UDT_METHOD_STATUS* Status()
        {
            MQTT_UDT_METHOD_STATUS* status = Plc.Variable<MQTT_UDT_METHOD_STATUS>();
            status->Init();
            return status;
        }

        /// <summary>
        /// A block with EN TRUE, run until its create reports done or error
        /// </summary>
        private IIoT_MqttClient_6 Client(string uri)
        {
            IIoT_MqttClient_6 client = new IIoT_MqttClient_6();
            clients.Add(client);
            client.__Init();
            client.strServerUri.s.Init(uri);
            // The ID joins the block's position in this test with a GUID in hex. No two blocks
            // share an ID, so the broker's per-ID counts start at zero.
            client.strClientId.s.Init("plc" + clients.Count + Guid.NewGuid().ToString("N"));
            client.EN = true;
            // Creation can fail, for example on a bad URI; the caller checks xDone or xError
            // itself.
            Assert.True(SpinWait.SpinUntil(() => { client.__Process(); return client.xDone || client.xError; }, 10000));
            return client;
        }

        /// <summary>
        /// Calls the method once per cycle with its request TRUE until its status reports done or
        /// error, then once with FALSE; gives the status as reported
        /// </summary>
        private static MQTT_UDT_METHOD_STATUS Request(IIoT_MqttClient_6 client, MQTT_UDT_METHOD_STATUS* status, Action<bool> method)
        {
            // Each spin is one PLC cycle: the block's __Process, then the method with TRUE.
            Assert.True(SpinWait.SpinUntil(() => { client.__Process(); method(true); return status->xDone || status->xError; }, 10000));
            // The status is copied before the closing FALSE call. The caller thus sees the values
            // from the moment done or error was reported, whatever that call writes afterwards.
            MQTT_UDT_METHOD_STATUS reported = *status;
            client.__Process();
            method(false);
            return reported;
        }

        private static MQTT_UDT_METHOD_STATUS Connect(IIoT_MqttClient_6 client, string password, bool automaticReconnect = false)
        {
            MQTT_UDT_CONNECT_OPTIONS* options = Plc.Variable<MQTT_UDT_CONNECT_OPTIONS>();
            options->Init();
            // The connect timeout and the retry interval range are kept small; the retry values
            // only matter to the automatic reconnect test.
            options->diConnectTimeout = 5;
            options->xCleanSession = true;
            options->xAutomaticReconnect = automaticReconnect;
            options->diMinRetryInterval = 1;
            options->diMaxRetryInterval = 4;
            MQTT_UDT_METHOD_STATUS* status = Status();
            // The user name is always plc; only the password varies, and it decides whether the
            // broker accepts.
            IecString80* user = Text("plc");
            IecString80* pass = Text(password);
            return Request(client, status, x => client.Connect(x, ref user->s, ref pass->s, ref *options, ref *status));
        }

        private IIoT_MqttClient_6 Connected()
        {
            IIoT_MqttClient_6 client = Client(broker.Uri);
            Assert.True(Connect(client, "secret").xDone);
            return client;
        }

        private static bool IsConnected(IIoT_MqttClient_6 client)
        {
            MQTT_UDT_METHOD_STATUS* status = Status();
            bool connected = false;
            // connected is overwritten on every call, so the value returned comes from Request's
            // closing FALSE call.
            Assert.True(Request(client, status, x => connected = client.IsConnected(x, ref *status)).xDone);
            return connected;
        }

        private static MQTT_UDT_METHOD_STATUS Subscribe(IIoT_MqttClient_6 client, string filter)
        {
            MQTT_UDT_METHOD_STATUS* status = Status();
            IecString80* topic = Text(filter);
            return Request(client, status, x => client.Subscribe(x, ref topic->s, 1, ref *status));
        }

        private static MQTT_UDT_METHOD_STATUS Publish(IIoT_MqttClient_6 client, string topic, string payload, uint length)
        {
            MQTT_UDT_METHOD_STATUS* status = Status();
            IecString80* topicText = Text(topic);
            Any payloadAny = Plc.AnyOf(Text(payload));
            // length sets how many payload bytes are sent from the STRING's characters; for
            // example, 5 of "hello world" gives "hello".
            return Request(client, status, x => client.Publish(x, ref topicText->s, ref payloadAny, length, 1, false, ref *status));
        }

        private static MQTT_UDT_METHOD_STATUS StartConsuming(IIoT_MqttClient_6 client)
        {
            MQTT_UDT_METHOD_STATUS* status = Status();
            return Request(client, status, x => client.StartConsuming(x, ref *status));
        }

        /// <summary>
        /// Requests TryConsumeMessage until it gives a message, for at most the given time; gives
        /// the message's topic (null for none), payload and information
        /// </summary>
        private static string TryConsume(IIoT_MqttClient_6 client, int timeoutMs, out string payload, out MQTT_UDT_MESSAGE_INFO info)
        {
            MQTT_UDT_METHOD_STATUS* status = Status();
            IecString80* topic = Text("");
            IecString80* payloadText = Text("");
            Any payloadAny = Plc.AnyOf(payloadText);
            MQTT_UDT_MESSAGE_INFO* infoVariable = Plc.Variable<MQTT_UDT_MESSAGE_INFO>();
            bool received = false;
            SpinWait.SpinUntil(() =>
            {
                // received is or-ed, so a message reported by any call of a request, TRUE or
                // FALSE, is kept. Every request must still finish done.
                Assert.True(Request(client, status, x => received |= client.TryConsumeMessage(x, ref topic->s, ref payloadAny, ref *infoVariable, ref *status)).xDone);
                return received;
            }, timeoutMs);
            payload = payloadText->ToString();
            info = *infoVariable;
            // A null topic means nothing arrived in time; payload and info then hold whatever the
            // variables already contained.
            return received ? topic->ToString() : null;
        }

        [Fact]
        public void EnCreatesAndDestroysClient()
        {
            IIoT_MqttClient_6 client = Client(broker.Uri);
            Assert.True(client.xDone);
            Assert.True(client.ENO);
            client.EN = false;
            // With EN FALSE the client is destroyed, and raising EN again creates a new one.
            Assert.True(SpinWait.SpinUntil(() => { client.__Process(); return !client.ENO && !client.xBusy; }, 10000));
            client.EN = true;
            Assert.True(SpinWait.SpinUntil(() => { client.__Process(); return client.ENO; }, 10000));

            // The block does not accept an http scheme as a broker URI; creation fails with
            // diagnostic 5 and a message.
            IIoT_MqttClient_6 wrong = Client("http://127.0.0.1:1");
            Assert.True(wrong.xError);
            Assert.False(wrong.ENO);
            Assert.Equal(5, wrong.udtDiag.wDiagCode);
            Assert.NotEqual("", wrong.udtDiag.strDiagMsg.ToString());
        }

        [Fact]
        public void MethodsReportClientNotReady()
        {
            IIoT_MqttClient_6 client = Client(broker.Uri);
            client.EN = false;
            // After EN falls, each of the ten methods below reports the same not-ready diagnostic.
            Assert.True(SpinWait.SpinUntil(() => { client.__Process(); return !client.ENO && !client.xBusy; }, 10000));
            MQTT_UDT_METHOD_STATUS* status = Status();
            IecString80* text = Text("plc/test");
            Any payload = Plc.AnyOf(Text("hello"));
            MQTT_UDT_CONNECT_OPTIONS* options = Plc.Variable<MQTT_UDT_CONNECT_OPTIONS>();
            MQTT_UDT_MESSAGE_INFO* info = Plc.Variable<MQTT_UDT_MESSAGE_INFO>();
            Action<bool>[] methods =
            {
                x => client.IsConnected(x, ref *status),
                x => client.Connect(x, ref text->s, ref text->s, ref *options, ref *status),
                x => client.Publish(x, ref text->s, ref payload, 5, 0, false, ref *status),
                x => client.Subscribe(x, ref text->s, 0, ref *status),
                x => client.StartConsuming(x, ref *status),
                x => client.TryConsumeMessage(x, ref text->s, ref payload, ref *info, ref *status),
                x => client.Unsubscribe(x, ref text->s, ref *status),
                x => client.StopConsuming(x, ref *status),
                x => client.Disconnect(x, 1000, ref *status),
                x => client.Reconnect(x, ref *status),
            };
            foreach (Action<bool> method in methods)
            {
                MQTT_UDT_METHOD_STATUS reported = Request(client, status, method);
                Assert.True(reported.xError);
                Assert.Equal(1, reported.udtDiag.wDiagCode);
                Assert.Equal("Client is not ready.", reported.udtDiag.strDiagMsg.ToString());
            }
        }

        [Fact]
        public void ConnectWithUserNameAndPassword()
        {
            IIoT_MqttClient_6 client = Client(broker.Uri);
            // A client that is created but not yet connected reports not connected.
            Assert.False(IsConnected(client));
            MQTT_UDT_METHOD_STATUS refused = Connect(client, "wrong");
            Assert.True(refused.xError);
            Assert.Equal(5, refused.udtDiag.wDiagCode);
            Assert.Equal(134, refused.udtDiag.wAddDiagCode); // BadUserNameOrPassword

            // The same block connects after a refused attempt without being created again.
            Assert.True(Connect(client, "secret").xDone);
            Assert.True(IsConnected(client));
        }

        [Fact]
        public void PublishedMessageIsConsumed()
        {
            IIoT_MqttClient_6 client = Connected();
            // The client subscribes to a wildcard that covers the topic it publishes, so it
            // receives its own message.
            Assert.True(Subscribe(client, "plc/consume/#").xDone);
            Assert.True(StartConsuming(client).xDone);
            // Only the first 5 bytes of "hello world" are sent, which the payload and udiLength
            // checks confirm.
            Assert.True(Publish(client, "plc/consume/a", "hello world", 5).xDone);

            string payload;
            MQTT_UDT_MESSAGE_INFO info;
            Assert.Equal("plc/consume/a", TryConsume(client, 10000, out payload, out info));
            Assert.Equal("hello", payload);
            Assert.Equal(5u, info.udiLength);
            Assert.Equal(1, info.diQos);
        }

        [Fact]
        public void MethodsCheckTheirParameters()
        {
            IIoT_MqttClient_6 client = Connected();
            MQTT_UDT_METHOD_STATUS* status = Status();
            IecString80* empty = Text("");
            // An empty topic filter is refused with diagnostic 2 and additional code 1.
            MQTT_UDT_METHOD_STATUS reported = Request(client, status, x => client.Subscribe(x, ref empty->s, 0, ref *status));
            Assert.True(reported.xError);
            Assert.Equal(2, reported.udtDiag.wDiagCode);
            Assert.Equal(1, reported.udtDiag.wAddDiagCode);
            reported = Request(client, status, x => client.Unsubscribe(x, ref empty->s, ref *status));
            Assert.True(reported.xError);
            Assert.Equal(2, reported.udtDiag.wDiagCode);

            // The publish asks for one byte more than the whole IecString80 variable holds, which
            // gives diagnostic 3 with additional code 2.
            reported = Publish(client, "plc/test", "hello", (uint)sizeof(IecString80) + 1);
            Assert.True(reported.xError);
            Assert.Equal(3, reported.udtDiag.wDiagCode);
            Assert.Equal(2, reported.udtDiag.wAddDiagCode);
        }

        [Fact]
        public void UnsubscribeAndStopConsuming()
        {
            IIoT_MqttClient_6 client = Connected();
            foreach (string topic in new[] { "plc/unsub/a", "plc/unsub/b", "plc/unsub/c" })
            {
                Assert.True(Subscribe(client, topic).xDone);
            }
            Assert.True(StartConsuming(client).xDone);
            MQTT_UDT_METHOD_STATUS* status = Status();
            foreach (string topic in new[] { "plc/unsub/a", "plc/unsub/b" })
            {
                IecString80* filter = Text(topic);
                // Each filter is a new variable, captured by the lambda for its own request.
                Assert.True(Request(client, status, x => client.Unsubscribe(x, ref filter->s, ref *status)).xDone);
            }
            // The broker keeps the order of one client's messages, so c comes first only when a
            // and b are not delivered.
            foreach (string topic in new[] { "plc/unsub/a", "plc/unsub/b", "plc/unsub/c" })
            {
                Assert.True(Publish(client, topic, "x", 1).xDone);
            }
            string payload;
            MQTT_UDT_MESSAGE_INFO info;
            Assert.Equal("plc/unsub/c", TryConsume(client, 10000, out payload, out info));

            // After StopConsuming the subscription on c still stands, yet the next publish is not
            // handed out within 200 ms.
            Assert.True(Request(client, status, x => client.StopConsuming(x, ref *status)).xDone);
            Assert.True(Publish(client, "plc/unsub/c", "x", 1).xDone);
            Assert.Null(TryConsume(client, 200, out payload, out info));
        }

        [Fact]
        public void AutomaticReconnectAfterTheBrokerDropsTheClient()
        {
            IIoT_MqttClient_6 client = Client(broker.Uri);
            // Connects with automatic reconnect on; the ID is read back from the block to find its
            // session at the broker.
            Assert.True(Connect(client, "secret", true).xDone);
            string id = client.strClientId.s.ToString();

            broker.Drop(id);

            // A count of 2 at the broker shows the block came back by itself, not merely that
            // IsConnected says so.
            Assert.True(SpinWait.SpinUntil(() => broker.Connections(id) == 2 && IsConnected(client), 15000));
        }

        [Fact]
        public void DisconnectAndReconnect()
        {
            IIoT_MqttClient_6 client = Connected();
            MQTT_UDT_METHOD_STATUS* status = Status();
            Assert.True(Request(client, status, x => client.Disconnect(x, 1000, ref *status)).xDone);
            Assert.False(IsConnected(client));
            // Reconnect takes no credentials, yet the broker accepts only plc with secret, so the
            // block reuses those given to Connect.
            Assert.True(Request(client, status, x => client.Reconnect(x, ref *status)).xDone);
            Assert.True(IsConnected(client));
            // A second Disconnect after the reconnect shows the cycle can be repeated.
            Assert.True(Request(client, status, x => client.Disconnect(x, 1000, ref *status)).xDone);
            Assert.False(IsConnected(client));
        }
    }
}

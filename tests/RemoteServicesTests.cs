/*
 * Tests the service layer end to end. Most tests fetch a proxy from
 * ServiceManager.Instance.GetService, giving an interface and a proxy type, call it, and check
 * what the provider started by Stubs.Runtime.RscRuntime.Start returns. Two nested helpers cover
 * the other ways of getting services. StatusBlock is a ServiceFunctionBlockBase that Run drives
 * through Init and Process cycles. Consumer is a ServiceConsumerBase that is subscribed when the
 * domain raises SetupPlc. All tests share ServiceManager.Instance and the domain events, and one
 * of them raises ResetPlc, so the class belongs to the collection that turns off parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Arp.Device.Interface.Services;
using Arp.Hardware.Nim.Services;
using Arp.Hardware.RealTimeClock.Services;
using Arp.Io.Axioline.Services;
using Arp.Plc.Domain.Services;
using Arp.Services.Ehmi.Services;
using Arp.Services.NotificationLogger.Services;
using Arp.Services.OpcUAServer.Services;
using Arp.Services.SpnsProxy.Services;
using Arp.System.Nm.Services;
using Arp.System.Rsc.Services;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ResetPlc drops every connection of the ServiceManager, so these tests run alone
    /// </summary>
    [CollectionDefinition("RemoteServices", DisableParallelization = true)]
    public class RemoteServicesCollection
    {
    }

    /// <summary>
    /// 001's ServiceManager, consumers and service FB, and 002's proxies end to end against the
    /// broker and "Arp" provider from stubs/Runtime
    /// </summary>
    [Collection("RemoteServices")]
    public class RemoteServicesTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test method, so this runs before every test and no
        /// test depends on another having started the runtime first.
        /// </summary>
        public RemoteServicesTests()
        {
            Stubs.Runtime.RscRuntime.Start();
        }

        private static T Get<T>(Type proxyType)
        {
            // The cast of a null result gives null rather than throwing, which matters for tests
            // that expect GetService to find nothing.
            return (T)ServiceManager.Instance.GetService(typeof(T), proxyType);
        }

        /// <summary>
        /// Reads a device status item on the service thread; an unknown item is a failed service
        /// </summary>
        private class StatusBlock : ServiceFunctionBlockBase
        {
            /// <summary>
            /// The name passed to GetItem when the block executes.
            /// </summary>
            public string Item;
            /// <summary>
            /// The value GetItem returned; GetServiceResult treats null as failure.
            /// </summary>
            public object Value;
            /// <summary>
            /// Set only by SubscribeServices; ExecuteAsync dereferences it, so a request run before
            /// subscription would throw.
            /// </summary>
            private IDeviceStatusService status;

            public override void SubscribeServices(ServiceManager serviceManager)
            {
                // The proxy is taken from the ServiceManager the block is handed rather than from
                // ServiceManager.Instance.
                status = (IDeviceStatusService)serviceManager.GetService(typeof(IDeviceStatusService), typeof(DeviceStatusServiceProxy));
            }

            public override void ExecuteAsync()
            {
                // An unknown item comes back as null and is stored as it is, and GetServiceResult
                // turns that into a failed service.
                Value = status.GetItem(Item);
            }

            public override int GetServiceResult()
            {
                // Returns 0 for success and 1 for failure. ServiceBlockWithFailedServiceIsError
                // expects a 1 to end with ERROR set and DONE and BUSY cleared.
                return Value == null ? 1 : 0;
            }
        }

        private class Consumer : ServiceConsumerBase
        {
            /// <summary>
            /// Stays null until SubscribeServices runs, and
            /// ConsumerIsSubscribedAtSetupPlcWhenNotChanging checks for exactly that.
            /// </summary>
            public IDeviceInfoService DeviceInfo;

            public override void SubscribeServices(ServiceManager serviceManager)
            {
                DeviceInfo = (IDeviceInfoService)serviceManager.GetService(typeof(IDeviceInfoService), typeof(DeviceInfoServiceProxy));
            }
        }

        /// <summary>
        /// Init, then Process per cycle until DONE or ERROR; true if BUSY was seen on the way
        /// </summary>
        private static bool Run(StatusBlock block)
        {
            bool busy = false;
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            // REQ is already high when Init runs, so the first Process cycle sees a pending
            // request.
            block.REQ = true;
            block.Init();
            while (!block.DONE && !block.ERROR)
            {
                // Fails the test after 5 seconds instead of looping forever if the block never
                // reaches DONE or ERROR.
                Assert.True(watch.ElapsedMilliseconds < 5000);
                block.Process();
                // BUSY is ORed in on every cycle, so one busy cycle is enough for Run to return
                // true, even though BUSY is low again once DONE is set.
                busy |= block.BUSY;
                // The pause gives the service thread time to finish ExecuteAsync between cycles.
                Thread.Sleep(1);
            }
            return busy;
        }

        [Fact]
        public void GetServiceThroughTheBroker()
        {
            Assert.IsType<DeviceInfoServiceProxy>(ServiceManager.Instance.GetService(typeof(IDeviceInfoService), typeof(DeviceInfoServiceProxy)));
            Assert.IsType<PlcManagerService2Proxy>(ServiceManager.Instance.GetService(typeof(IPlcManagerService2), typeof(PlcManagerService2Proxy)));
            // Asking for an interface with an unrelated proxy type yields null rather than an
            // exception.
            Assert.Null(ServiceManager.Instance.GetService(typeof(Arp.Io.Interbus.Services.IInterbusMasterService), typeof(DeviceInfoServiceProxy)));
        }

        [Fact]
        public void ResetPlcDropsTheConnectionAndGetServiceMakesItAgain()
        {
            IDeviceInfoService before = Get<IDeviceInfoService>(typeof(DeviceInfoServiceProxy));
            // The proxy fetched before the reset is kept and used afterwards. Its call then throws
            // IOException because the connection is gone, while a fresh Get connects again and
            // reads the host name.
            Eclr.ArpDomain.Instance.RaiseResetPlc(false);
            Assert.Throws<IOException>(() => before.GetItem("General.Hostname"));
            Assert.Equal(Environment.MachineName, Get<IDeviceInfoService>(typeof(DeviceInfoServiceProxy)).GetItem("General.Hostname"));
        }

        [Fact]
        public void ConsumerIsSubscribedAtSetupPlcWhenNotChanging()
        {
            Consumer consumer = new Consumer();
            // With true nothing is subscribed and DeviceInfo stays null; only the call with false
            // runs SubscribeServices.
            Eclr.ArpDomain.Instance.RaiseSetupPlc(true);
            Assert.Null(consumer.DeviceInfo);
            Eclr.ArpDomain.Instance.RaiseSetupPlc(false);
            Assert.Equal(Environment.MachineName, consumer.DeviceInfo.GetItem("General.Hostname"));
        }

        [Fact]
        public void ServiceBlockIsBusyThenDoneUntilReqDrops()
        {
            StatusBlock block = new StatusBlock { Item = "Status.Fan.Speed.Level" };
            Assert.True(Run(block));
            Assert.False(block.BUSY);
            Assert.False(block.ERROR);
            // The fan speed level comes back boxed as a byte, so the expected value must also be a
            // byte for Equal to match.
            Assert.Equal((byte)0, block.Value);
            // One more cycle with REQ low is enough to clear DONE.
            block.REQ = false;
            block.Process();
            Assert.False(block.DONE);
        }

        [Fact]
        public void ServiceBlockWithFailedServiceIsError()
        {
            StatusBlock block = new StatusBlock { Item = "Status.Unknown" };
            Run(block);
            Assert.True(block.ERROR);
            Assert.False(block.DONE);
            Assert.False(block.BUSY);
        }

        [Fact]
        public void DeviceInfoAndStatus()
        {
            IDeviceInfoService info = Get<IDeviceInfoService>(typeof(DeviceInfoServiceProxy));
            IDeviceStatusService status = Get<IDeviceStatusService>(typeof(DeviceStatusServiceProxy));

            // Assert.IsType unboxes the count as a byte, and the check requires at least one
            // Ethernet interface.
            Assert.NotEqual((byte)0, Assert.IsType<byte>(info.GetItem("Interfaces.Ethernet.Count")));
            // Results come back in request order. An unknown name yields null in its slot instead
            // of failing the whole call.
            object[] items = info.GetItems(new[] { "Interfaces.Ethernet.1.0.Mac", "General.Cpu.Count", "No.Such.Item" });
            // Six pairs of uppercase hex digits joined by colons.
            Assert.Matches("^[0-9A-F]{2}(:[0-9A-F]{2}){5}$", (string)items[0]);
            Assert.Equal(Environment.ProcessorCount, items[1]);
            Assert.Null(items[2]);
            Assert.IsType<sbyte>(status.GetItem("Status.Board.Temperature.Centigrade"));
            // Values keep their boxed types, a bool and a byte, so the arrays compare equal
            // element by element.
            Assert.Equal(new object[] { false, (byte)0 }, status.GetItems(new[] { "Status.Fan.Defect", "Status.Fan.Speed.Level" }));
        }

        [Fact]
        public void DeviceSettingsReadBackAndFactoryReset()
        {
            IDeviceSettingsService settings = Get<IDeviceSettingsService>(typeof(DeviceSettingsServiceProxy));
            IDeviceControlService control = Get<IDeviceControlService>(typeof(DeviceControlServiceProxy));

            // The original address is kept so the assertion after the factory reset can compare
            // against it.
            DeviceSettingResult ip = settings.ReadValue("Interfaces.Ethernet.1.Ip");
            Assert.Equal(AccessErrorCode.None, ip.ErrorCode);
            Assert.Equal(AccessErrorCode.None, settings.WriteValue(new DeviceSettingItem { Setting = "Interfaces.Ethernet.1.Ip", Value = "127.0.0.2" }));
            Assert.Equal(new[] { AccessErrorCode.None }, settings.WriteValues(new[] { new DeviceSettingItem { Setting = "FanCalibrate", Value = 0 } }));
            DeviceSettingResult[] read = settings.ReadValues(new[] { "Interfaces.Ethernet.1.Ip", "FanCalibrate", "No.Such.Setting" });
            Assert.Equal("127.0.0.2", read[0].Value);
            Assert.Equal(0, read[1].Value);
            // An unknown setting is reported through its own ErrorCode while the other entries
            // still read normally.
            Assert.Equal(AccessErrorCode.UnknownSetting, read[2].ErrorCode);

            Assert.Equal(AccessErrorCode.None, control.ResetToFactoryDefaults(0));
            // After ResetToFactoryDefaults the address written above is gone and the original
            // value is back.
            Assert.Equal(ip.Value, settings.ReadValue("Interfaces.Ethernet.1.Ip").Value);
        }

        [Fact]
        public void NetloadLimiterAndNtp()
        {
            INetloadLimiterService limiter = Get<INetloadLimiterService>(typeof(NetloadLimiterServiceProxy));
            NetloadLimiterSettings settings;
            NetloadLimiterState state;

            // The packet limit comes from SetSettings and the byte limit from SetByteLimit. Both
            // show up in the settings read back below.
            Assert.Equal(NetloadLimiterErrorCode.None, limiter.SetSettings(1, new NetloadLimiterSettings { PacketLimit = 100 }));
            Assert.Equal(NetloadLimiterErrorCode.None, limiter.SetByteLimit(1, 5000));
            Assert.Equal(NetloadLimiterErrorCode.None, limiter.EnableByteLimiter(1));
            Assert.Equal(NetloadLimiterErrorCode.None, limiter.EnablePacketLimiter(1));
            // The packet limiter is enabled and then disabled, so only the byte limiter is left
            // enabled. Both GetSettings and GetState reflect that.
            Assert.Equal(NetloadLimiterErrorCode.None, limiter.DisablePacketLimiter(1));
            Assert.Equal(NetloadLimiterErrorCode.None, limiter.GetSettings(1, out settings));
            Assert.Equal(new NetloadLimiterSettings { ByteLimiterEnabled = true, PacketLimit = 100, ByteLimit = 5000 }, settings);
            Assert.Equal(NetloadLimiterErrorCode.None, limiter.GetState(1, out state));
            Assert.True(state.ByteLimiterActive);
            Assert.False(state.PacketLimiterActive);
            // Interface 0 is rejected as unknown; the other calls all use interface 1.
            Assert.Equal(NetloadLimiterErrorCode.UnknownNetworkInterface, limiter.SetPacketLimit(0, 10));
            // Turns the byte limiter off again so the interface ends the test without a limiter
            // enabled.
            Assert.Equal(NetloadLimiterErrorCode.None, limiter.DisableByteLimiter(1));

            INtpConfigService ntp = Get<INtpConfigService>(typeof(NtpConfigServiceProxy));
            uint version;
            NtpConfigEntry[] entries;
            Assert.Equal(NtpConfigError.None, ntp.GetEntries(out version, out entries));
            NtpConfigEntry server = new NtpConfigEntry { Id = 1, Type = "server", Parameters = new[] { new NtpConfigParameter { Attribute = "address", Value = "127.0.0.1" } } };
            // SetEntries needs the version from GetEntries. The same version is then rejected with
            // VersionCountMismatches, and the empty list is not applied, so the server entry
            // remains.
            Assert.Equal(NtpConfigError.None, ntp.SetEntries(version, new[] { server }, false));
            Assert.Equal(NtpConfigError.VersionCountMismatches, ntp.SetEntries(version, new NtpConfigEntry[0], false));
            // The version is read again, and exactly one entry, the server written above, must be
            // stored.
            ntp.GetEntries(out version, out entries);
            Assert.Equal("127.0.0.1", Assert.Single(entries).Parameters[0].Value);
        }

        [Fact]
        public void AxiolinePdiAndMaster()
        {
            IAcyclicCommunicationService pdi = Get<IAcyclicCommunicationService>(typeof(AcyclicCommunicationServiceProxy));
            PdiParam address = new PdiParam(1, 0, 0x0010, 0);
            byte[] data;
            Assert.True(pdi.PdiWrite(address, new byte[] { 1, 2 }).ServiceDone);
            Assert.True(pdi.PdiRead(address, out data).ServiceDone);
            // Reading the address that was just written returns the same two bytes.
            Assert.Equal(new byte[] { 1, 2 }, data);

            IAxioMasterService master = Get<IAxioMasterService>(typeof(AxioMasterServiceProxy));
            ushort[] answer;
            AxioDeviceConfiguration[] configuration;
            Assert.Equal(0, master.AxioControl(new ushort[] { 0x0100, 7 }, out answer));
            // AxioControl answers with the same words it was sent.
            Assert.Equal(new ushort[] { 0x0100, 7 }, answer);
            Assert.True(master.CreateConfiguration(1).ServiceDone);
            // The configuration is written with one device entry and then read back as one entry
            // of Length 4.
            Assert.True(master.WriteConfiguration(1, new[] { new AxioDeviceConfiguration(1, 2, 4) }).ServiceDone);
            Assert.True(master.ActivateConfiguration(1).ServiceDone);
            Assert.True(master.ReadConfiguration(1, out configuration).ServiceDone);
            Assert.Equal(4, Assert.Single(configuration).Length);
            Assert.True(master.DeactivateConfiguration(1).ServiceDone);
            Assert.True(master.ResetMaster().ServiceDone);
            // After ResetMaster no configuration is left to read.
            master.ReadConfiguration(1, out configuration);
            Assert.Empty(configuration);
        }

        [Fact]
        public void NotificationsSentAreLogged()
        {
            INotificationManagerService manager = Get<INotificationManagerService>(typeof(NotificationManagerServiceProxy));
            INotificationLoggerService2 logger = Get<INotificationLoggerService2>(typeof(NotificationLoggerService2Proxy));

            uint id = manager.RegisterNotification("Tests.Sent", "Tests", Severity.Trace, "System.String");
            // Registering the same name again returns the same id instead of creating a second
            // one.
            Assert.Equal(id, manager.RegisterNotification("Tests.Sent", "Tests", Severity.Trace, "System.String"));
            Assert.Contains(id, manager.GetAllKnownNotificationNameIds());
            Assert.Equal("Tests.Sent", manager.GetNotificationName(id));
            manager.SendNotification(id, DateTime.Now, "first");
            manager.SendNotification(id, DateTime.Now, "second");

            string[] archives = logger.GetArchiveNames();
            StoredNotification2[] newestFirst = logger.ReadStoredNotifications(archives, new NotificationFilter2(), 0, (SortOrder)1, false)
                .Where(n => n.NotificationName == "Tests.Sent").ToArray();
            Assert.Equal(new[] { "second", "first" }, newestFirst.Select(n => n.Payload));
            // FirstId and LastId are both the older notification's id, so the filter matches only
            // that one. Deleting it reports a count of 1, and reading with the same filter finds
            // nothing.
            NotificationFilter2 first = new NotificationFilter2 { FirstId = newestFirst[1].Id, LastId = newestFirst[1].Id };
            Assert.Equal(1, logger.DeleteNotifications(archives, first));
            Assert.Empty(logger.ReadStoredNotifications(archives, first, 10, (SortOrder)0, false));
        }

        [Fact]
        public void EhmiStringsOpcUaTraceLevelAndSpns()
        {
            IStringLocalizationService strings = Get<IStringLocalizationService>(typeof(StringLocalizationServiceProxy));
            string text;
            // A string stored for a language and key is read back through the out parameter.
            strings.SetStringResource("de", "Greeting", "Hallo");
            strings.GetStringResource("de", "Greeting", out text);
            Assert.Equal("Hallo", text);

            ITraceSettingsService trace = Get<ITraceSettingsService>(typeof(TraceSettingsServiceProxy));
            // The level set is the level the server then reports.
            Assert.True(trace.SetServerTraceLevel((TraceLevel)3));
            Assert.Equal((TraceLevel)3, trace.GetServerTraceLevel());

            ISpnsService spns = Get<ISpnsService>(typeof(SpnsServiceProxy));
            byte[] response;
            // Invoke echoes the request bytes as the response.
            spns.Invoke(new byte[] { 9, 8 }, out response);
            Assert.Equal(new byte[] { 9, 8 }, response);

            ISpnsSettingsService spnsSettings = Get<ISpnsSettingsService>(typeof(SpnsSettingsServiceProxy));
            byte[] value;
            SpnsSettingResult result;
            spnsSettings.WriteSetting("Mode", new byte[] { 1 }, out result);
            Assert.True(result.Success);
            spnsSettings.ReadSetting("Mode", out value, out result);
            Assert.Equal(new byte[] { 1 }, value);
            // Reading a setting that was never written reports Success false.
            spnsSettings.ReadSetting("Missing", out value, out result);
            Assert.False(result.Success);
        }
    }
}

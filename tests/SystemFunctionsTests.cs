/*
 * Tests for PLC system-function blocks, each built, initialised and cycled either by calling
 * __Init and __Process directly or through the Plc helpers. Inputs and results are passed as Any
 * values that point at test-local buffers whose addresses are taken in unsafe code. The first
 * class needs no device services, apart from the shell block, which runs real commands. The second
 * class starts the Stubs.Runtime services in its constructor for every test and resets the device
 * to factory defaults in Dispose, so settings written by one test do not reach the next. Its xUnit
 * collection keeps those tests from running in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Iec61131Lib;
using System.Linq;
using System.Threading;
using Arp.Device.Interface.Services;
using Arp.System.Rsc.Services;
using PLCnextBase.Commons.Types;
using PLCnextBase.SystemFunctions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 011's SystemFunctions blocks that need no remote service, run as the runtime calls them;
    /// the shell blocks against the command-line stand-in
    /// </summary>
    public unsafe class SystemFunctionsTests
    {
        [Fact]
        public void CycletimeIsTheTimeBetweenCalls()
        {
            // The first cycle has no earlier call to measure from, so xValid stays false. The
            // second cycle, 20 ms later, must report at least 20000, which shows udiDelta is in
            // microseconds; the 5 s upper bound leaves room for a slow test host.
            PBCL_SysGetCycletime_1 block = new PBCL_SysGetCycletime_1();
            block.__Init();
            block.__Process();
            Assert.False(block.xValid);
            Thread.Sleep(20);
            block.__Process();
            Assert.True(block.xValid);
            Assert.InRange(block.udiDelta, 20000u, 5000000u);
        }

        [Fact]
        public void MicroticksCountWhileExecuteIsSet()
        {
            bool execute = true;
            uint first = 0, second = 0;
            ushort low = 0;
            // Block _2 writes a 32-bit counter and the obsolete block _1 a 16-bit one; both are
            // read back to back before the sleep.
            PBCL_SysGetMicrotick_2.__Process(ref first, ref execute);
#pragma warning disable CS0618 // the obsolete 16-bit block is still shipped
            PBCL_SysGetMicrotick_1.__Process(ref low, ref execute);
#pragma warning restore CS0618
            Thread.Sleep(10);
            PBCL_SysGetMicrotick_2.__Process(ref second, ref execute);
            // Unsigned subtraction wraps, so the difference stays correct even if the 32-bit
            // counter overflows between the two reads.
            Assert.InRange(second - first, 10000u, 5000000u);
            // Only the low 16 bits of first are compared, and the ushort cast absorbs a wrap:
            // first 0x0001FFF0 becomes 0xFFF0, a later low of 5 gives 5 - 65520 = -65515, and the
            // cast yields 21.
            Assert.InRange((ushort)(low - (ushort)first), 0, 10000);

            // With execute cleared, the block writes 0 rather than leaving the last count in
            // place.
            execute = false;
            PBCL_SysGetMicrotick_2.__Process(ref second, ref execute);
            Assert.Equal(0u, second);
        }

        [Fact]
        public void SleepDelaysTheCaller()
        {
            DateTime start = DateTime.Now;
            // 20000 is taken as microseconds, that is 20 ms; the check accepts 19 ms to allow for
            // the coarse resolution of DateTime.Now.
            Assert.True(PBCL_SysSleep_1.__Process(20000));
            Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(19));
        }

        [Fact]
        public void RandomIsBetweenZeroAndOne()
        {
            PBCL_SysRandom_1 block = new PBCL_SysRandom_1();
            block.__Init();
            block.__Process();
            double first = block.lrRandom;
            block.__Process();
            Assert.InRange(first, 0.0, 1.0);
            // Two consecutive cycles must produce different values, so a block that returns a
            // constant would fail here.
            Assert.NotEqual(first, block.lrRandom);
        }

        [Fact]
        public void RandomUuidWhileActivatedOnly()
        {
            PBCL_SysRandomUuid_1 block = new PBCL_SysRandomUuid_1();
            block.__Init();
            block.xActivate = true;
            block.__Process();
            string uuid = block.strUUID.ToString();
            // The string must parse as a GUID, and the ASCII array must hold the same 36
            // characters, which is the hyphenated text form, byte for byte.
            Assert.True(Guid.TryParse(uuid, out _));
            Assert.Equal(uuid, new string(Enumerable.Range(0, 36).Select(i => (char)block.arrUUID_ASCII[i]).ToArray()));

            // Clearing xActivate empties both outputs on the next cycle instead of keeping the
            // last UUID.
            block.xActivate = false;
            block.__Process();
            Assert.Equal("", block.strUUID.ToString());
            Assert.Equal(0, block.arrUUID_ASCII[0]);
        }

        [Fact]
        public void MemoryInfoFromFree()
        {
            PBCL_SysGetMemoryInfo_1 block = Plc.Execute(Plc.Init(new PBCL_SysGetMemoryInfo_1()));
            Assert.True(block.xDone);
            Assert.True(block.udtMemoryInfo.udiTotal > 0);
            // Available memory must be at least 1 and no more than the total reported in the same
            // result.
            Assert.InRange(block.udtMemoryInfo.udiAvailable, 1u, block.udtMemoryInfo.udiTotal);
        }

        [Fact]
        public void LinuxShellOutputIntoStringAndByteArray()
        {
            // The command buffer is shared by both blocks through its address, so the same command
            // runs once with a string result and once with a byte-array result.
            PBCL_STR_512 command = new PBCL_STR_512();
            command.Init();
            command.s.Init("echo hello");
            PBCL_STR_512 text = new PBCL_STR_512();
            text.Init();
            PBCL_ARR_BYTE_0_35 bytes = new PBCL_ARR_BYTE_0_35();

            PBCL_SysLinuxShell_1 toText = Plc.Init(new PBCL_SysLinuxShell_1 { anyCommand = Plc.AnyOf(&command), anyResult = Plc.AnyOf(&text) });
            PBCL_SysLinuxShell_1 toBytes = Plc.Init(new PBCL_SysLinuxShell_1 { anyCommand = Plc.AnyOf(&command), anyResult = Plc.AnyOf(&bytes) });
            Plc.Execute(toText);
            Plc.Execute(toBytes);

            Assert.True(toText.xDone && toBytes.xDone);
            // The expected text is echo's output line followed by OK, and the length is 5 + 1 + 2
            // = 8.
            Assert.Equal("hello\nOK", text.ToString());
            Assert.Equal(8, toText.uiResultLength);
            // Only the first uiResultLength bytes are decoded, because the 36-byte array holds no
            // terminator.
            Assert.Equal("hello\nOK", new string((sbyte*)&bytes, 0, toBytes.uiResultLength));

            // A byte array gets the output's raw bytes, a multi-byte character included
            command.s.Init("printf '\\303\\251'");
            // The octal escapes 303 and 251 are the bytes 0xC3 and 0xA9; they must arrive
            // unchanged and be followed by OK. The same byte array is overwritten, and only its
            // first four bytes are compared.
            toBytes = Plc.Execute(Plc.Init(new PBCL_SysLinuxShell_1 { anyCommand = Plc.AnyOf(&command), anyResult = Plc.AnyOf(&bytes) }));
            Assert.Equal(new byte[] { 0xC3, 0xA9, (byte)'O', (byte)'K' }, new Span<byte>(&bytes, toBytes.uiResultLength).ToArray());
        }

        [Fact]
        public void LinuxShellRejectsAResultOfOtherType()
        {
            PBCL_STR_512 command = new PBCL_STR_512();
            command.Init();
            command.s.Init("echo hello");
            int number = 0;

            // Any that points at a plain int is neither a string nor a byte array, so the block
            // reports an error instead of writing into it.
            PBCL_SysLinuxShell_1 block = Plc.Execute(Plc.Init(new PBCL_SysLinuxShell_1 { anyCommand = Plc.AnyOf(&command), anyResult = Plc.AnyOf(&number) }));

            Assert.True(block.xError);
            Assert.Equal(0xC110, block.wDiagCode);
            Assert.Equal(4, block.wAddDiagCode);
        }
    }

    /// <summary>
    /// 011's SystemFunctions blocks that use the device's remote services, against the in-memory
    /// device of stubs/Runtime; the device settings they change are reset afterwards
    /// </summary>
    [Collection("RemoteServices")]
    public unsafe class DeviceSystemFunctionsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the stub runtime is started before each
        /// one.
        /// </summary>
        public DeviceSystemFunctionsTests()
        {
            Stubs.Runtime.RscRuntime.Start();
        }

        public void Dispose()
        {
            IDeviceControlService control = (IDeviceControlService)ServiceManager.Instance.GetService(typeof(IDeviceControlService), typeof(DeviceControlServiceProxy));
            // This undoes the network, DNS and limiter settings the tests write, so the next test
            // sees default device state.
            control.ResetToFactoryDefaults(0);
        }

        /// <summary>
        /// Returns an initialised string buffer by value; each caller takes the address of its own
        /// copy for Plc.AnyOf.
        /// </summary>
        private static PBCL_STR_512 Text(string text)
        {
            PBCL_STR_512 result = new PBCL_STR_512();
            result.Init();
            result.s.Init(text);
            return result;
        }

        [Fact]
        public void NetloadLimiterSetsReadsAndShowsActive()
        {
            // Mode ReadWrite sets a 100-byte limit on adapter 1 and reads the state back in the
            // same block.
            PBCL_SysNetloadLimiter_1 block = Plc.Init(new PBCL_SysNetloadLimiter_1 { enExecutionMode = PBCL_enExecutionMode.ReadWrite, uiAdapterNumber = 1, uiMaxBytes = 100 });
            Plc.Execute(block);
            // The active flag is awaited over repeated cycles instead of being checked after one
            // Execute.
            Plc.RunUntil(block, () => block.udtNetloadlimiterInfo.xByteLimiterActive);

            Assert.False(block.xError);
            Assert.True(block.udtNetloadlimiterInfo.xByteLimiterEnabled);
            Assert.Equal(100, block.udtNetloadlimiterInfo.uiByteLimit);
            Assert.False(block.udtNetloadlimiterInfo.xPacketLimitEnabled);
        }

        [Fact]
        public void NetloadLimiterRejectsAdapterZero()
        {
            // Adapter numbers start at 1, so 0 fails with the additional code 1.
            PBCL_SysNetloadLimiter_1 block = Plc.Execute(Plc.Init(new PBCL_SysNetloadLimiter_1 { enExecutionMode = PBCL_enExecutionMode.Read, uiAdapterNumber = 0 }));
            Assert.True(block.xError);
            Assert.Equal(0xC110, block.wDiagCode);
            Assert.Equal(1, block.wAddDiagCode);
        }

        /// <summary>
        /// Runs PBCL_SysNetwork_1 (no service base class) per cycle until it is done or failed
        /// </summary>
        private static PBCL_SysNetwork_1 Network(PBCL_enExecutionMode mode, string ip, string mask, string gateway, string dns)
        {
            // The block is cycled by hand with __Init and __Process, so its settings are set only
            // after __Init.
            PBCL_SysNetwork_1 block = new PBCL_SysNetwork_1 { enExecutionMode = mode };
            block.__Init();
            block.udtSetNetworkSettings.strIpAddress.Init(ip);
            block.udtSetNetworkSettings.strSubnetMask.Init(mask);
            block.udtSetNetworkSettings.strGatewayAddress.Init(gateway);
            block.udtSetNetworkSettings.strDnsNameServers.Init(dns);
            block.xExecute = true;
            // Cycles until the diag code reaches 0x8000 or an error is raised; SpinUntil returns
            // false after 10 s, so a block that hangs fails the test instead of blocking it.
            Assert.True(SpinWait.SpinUntil(() => { block.__Process(); return block.wDiagCode == 0x8000 || block.xError; }, 10000));
            return block;
        }

        [Fact]
        public void NetworkWritesAndReadsTheAdapterSettings()
        {
            // The DNS servers are written comma-separated; the read that follows returns them
            // separated by a space.
            PBCL_SysNetwork_1 write = Network(PBCL_enExecutionMode.Write, "127.0.0.5", "255.0.0.0", "127.0.0.1", "127.0.0.53, 127.0.0.54");
            PBCL_SysNetwork_1 read = Network(PBCL_enExecutionMode.Read, "", "", "", "");

            Assert.True(write.xSetNetworkSettingsDone);
            Assert.True(read.xGetNetworkSettingsDone);
            PBCL_udtNetwork_1 settings = read.udtGetNetworkSettings;
            Assert.Equal(0x7F000005u, settings.dwIpAddress);
            Assert.Equal(0xFF000000u, settings.dwSubnetMask);
            Assert.Equal("127.0.0.1", settings.strGatewayAddress.ToString());
            Assert.Equal("127.0.0.53 127.0.0.54", settings.strDnsNameServers.ToString());
            // The settings just written report that a restart is needed.
            Assert.True(read.xRestartRequired);
        }

        [Fact]
        public void NetworkRejectsTheNetworkAddressAsIp()
        {
            PBCL_SysNetwork_1 block = Network(PBCL_enExecutionMode.Write, "127.0.0.0", "255.0.0.0", "127.0.0.1", "");
            Assert.True(block.xError);
            Assert.Equal(0xC100, block.wDiagCode);
            Assert.Equal(4112, block.wAddDiagCode);
        }

        [Fact]
        public void DeviceInfoItemIntoString()
        {
            PBCL_STR_512 host = Text("");
            // The Any is built outside the lambda because C# does not allow taking the address of
            // a local that a lambda captures.
            System.Iec61131Lib.Any result = Plc.AnyOf(&host);
            PBCL_SysDeviceInfo_1 block = Plc.Init(Plc.Create<PBCL_SysDeviceInfo_1>(b => b.anyResult = result));
            // The identifier is set after Init, which runs before the block is executed.
            block.strIdent.s.Init("General.Hostname");
            Plc.Execute(block);
            Assert.True(block.xDone);
            // The stub device reports the host's own machine name as its hostname.
            Assert.Equal(Environment.MachineName, host.ToString());
        }

        [Fact]
        public void DeviceInfoWithoutIdentifierIsError()
        {
            PBCL_STR_512 host = Text("");
            System.Iec61131Lib.Any result = Plc.AnyOf(&host);
            // No identifier is set here, so the block fails instead of writing into host.
            PBCL_SysDeviceInfo_1 block = Plc.Execute(Plc.Init(Plc.Create<PBCL_SysDeviceInfo_1>(b => b.anyResult = result)));
            Assert.True(block.xError);
            Assert.Equal(0xC110, block.wDiagCode);
        }

        [Fact]
        public void DeviceStatusItemIntoInt()
        {
            short temperature = 0;
            System.Iec61131Lib.Any result = Plc.AnyOf(&temperature);
            PBCL_SysDeviceStatus_1 block = Plc.Init(Plc.Create<PBCL_SysDeviceStatus_1>(b => b.anyResult = result));
            block.strIdent.s.Init("Status.Board.Temperature.Centigrade");
            Plc.Execute(block);
            Assert.True(block.xDone);
            // The result is written through Any into a 16-bit integer; the stub device reports 40.
            Assert.Equal(40, temperature);
        }

        [Fact]
        public void DeviceStatusOfUnknownItemIsError()
        {
            short temperature = 0;
            System.Iec61131Lib.Any result = Plc.AnyOf(&temperature);
            PBCL_SysDeviceStatus_1 block = Plc.Init(Plc.Create<PBCL_SysDeviceStatus_1>(b => b.anyResult = result));
            // The item exists in Centigrade only, so the Kelvin path is reported as not available.
            block.strIdent.s.Init("Status.Board.Temperature.Kelvin");
            Plc.Execute(block);
            Assert.True(block.xError);
            Assert.Equal((ushort)PBCL_enDiagPou.DevStatusStatusNotAvailable, block.wDiagCode);
        }

        [Fact]
        public void DeviceSettingWritesAndReadsBack()
        {
            PBCL_STR_512 written = Text("127.0.0.53");
            PBCL_STR_512 read = Text("");
            PBCL_SysDeviceSetting_1 write = Plc.Init(new PBCL_SysDeviceSetting_1 { enExecutionMode = PBCL_enExecutionMode.Write, anySetting = Plc.AnyOf(&written) });
            PBCL_SysDeviceSetting_1 reader = Plc.Init(new PBCL_SysDeviceSetting_1 { enExecutionMode = PBCL_enExecutionMode.Read, anySetting = Plc.AnyOf(&read) });
            // Both blocks use the same identifier, so the read returns what the write stored.
            // Dispose restores the setting afterwards.
            write.strIdent.s.Init("Interfaces.Ethernet.1.DnsNameservers");
            reader.strIdent.s.Init("Interfaces.Ethernet.1.DnsNameservers");

            Plc.Execute(write);
            Plc.Execute(reader);

            Assert.True(write.xDone && reader.xDone);
            Assert.Equal("127.0.0.53", read.ToString());
        }

        [Fact]
        public void DeviceSettingOfUnknownSettingIsError()
        {
            PBCL_STR_512 read = Text("");
            PBCL_SysDeviceSetting_1 block = Plc.Init(new PBCL_SysDeviceSetting_1 { anySetting = Plc.AnyOf(&read) });
            // The identifier is a shortened setting name, so no setting matches it.
            block.strIdent.s.Init("Interfaces.Ethernet.1.Dns");
            Plc.Execute(block);
            Assert.True(block.xError);
            Assert.Equal((ushort)PBCL_enDiagPou.DevSettingSettingNotAvailable, block.wDiagCode);
        }

        [Fact]
        public void FanControlReadsTheFanOnlyWhereThereIsOne()
        {
            // Decides from the host's hwmon files 1 to 4 whether a fan is present and turning. The
            // expectations below then follow the machine the test runs on.
            bool fan = Enumerable.Range(1, 4).Select(n => "/sys/class/hwmon/hwmon" + n + "/fan1_input").Any(f => File.Exists(f) && File.ReadAllText(f).Trim() != "0");
            PBCL_SysFanControl_1 block = Plc.Execute(Plc.Init(new PBCL_SysFanControl_1 { enOperationMode = PBCL_enGetFanState.GetInfo }));

            Assert.Equal(fan, block.udtFanState.xFanConnected);
            if (fan)
            {
                // the items of the stand-in device
                Assert.Equal(40, block.udtFanState.iTemperature);
                Assert.Equal(PBCL_enSpeedLevel.Off, block.udtFanState.enSpeedLevel);
            }
            else
            {
                Assert.True(block.xError);
                Assert.Equal((ushort)PBCL_enDiagPou.FanNotConnected, block.wDiagCode);
            }
        }

        [Fact]
        public void FirmwareUpdateStartsWithAnUpdateFile()
        {
            // The update file is looked up in the shell's working directory, so that directory is
            // pointed at a fresh temporary folder and restored in finally.
            Stubs.Runtime.CommandLineService shell = Stubs.Runtime.CommandLineService.Start();
            string folder = Directory.CreateTempSubdirectory().FullName;
            string workingDirectory = shell.WorkingDirectory;
            shell.WorkingDirectory = folder;
            // The list of started updates is shared across tests, so only the entries added after
            // this count are compared.
            List<ushort> started = Stubs.Runtime.DeviceControlService.FirmwareUpdates;
            int before = started.Count;
            try
            {
                // No update file in the working directory: no update is started
                Assert.True(Plc.Execute(Plc.Init(new PBCL_SysFirmwareUpdate_1())).xDone);
                Assert.Equal(before, started.Count);

                // An empty file named update.raucb is enough to start an update of the default
                // kind.
                File.WriteAllText(Path.Combine(folder, "update.raucb"), "");
                PBCL_SysFirmwareUpdate_1 block = Plc.Execute(Plc.Init(new PBCL_SysFirmwareUpdate_1()));
                Assert.True(block.xDone);
                Assert.False(block.xError);
                Assert.Equal(new ushort[] { (ushort)PBCL_enUpdateKind.Default }, started.Skip(before));
            }
            finally
            {
                shell.WorkingDirectory = workingDirectory;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UpsInfoFromTheUpsTool()
        {
            // The expected readings are the fixed values produced by the stub UPS tool.
            PBCL_SysGetUpsInfo_1 block = Plc.Execute(Plc.Init(new PBCL_SysGetUpsInfo_1()));
            PBCL_udtUpsInfo_1 ups = block.udtUpsInfo;

            Assert.True(block.xDone);
            Assert.Equal(0x1800, ups.wOperationState);
            Assert.True(ups.xUPSfullyCharged);
            Assert.False(ups.xHealthWarn || ups.xHealthFail);
            // The five readings are compared in one array, so a single failure message shows all
            // of them.
            Assert.Equal(new short[] { 24100, 4900, 120, 2005, 2001 }, new[] { ups.iInputVoltage, ups.iBufferVoltage, ups.iBufferCurrent, ups.iCapacitor1, ups.iCapacitor5 });
#pragma warning disable CS0618 // the temperature has no newer field
            Assert.Equal(31, ups.iTemperature);
#pragma warning restore CS0618
        }
    }
}

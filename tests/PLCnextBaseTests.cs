/*
 * Calls the library's conversion, string and date-time functions the way the runtime does: static
 * __Process methods get their outputs and inputs by ref, and blocks get __Init and then __Process.
 * Each test checks the results and one edge case. A second class starts the command-line and RSC
 * runtimes from Stubs.Runtime and runs the blocks that reach services: configuration written by
 * the start event, the RTC setting, shell commands, setup, and version queries. Those service
 * tests share the RemoteServices collection, so xUnit does not run them in parallel with each
 * other while they share started services and project folders on disk.
 */
using System;
using System.IO;
using System.Iec61131Lib;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Arp.Device.Interface.Services;
using Arp.System.Rsc.Services;
using Eclr;
using PLCnextBase.Commons;
using PLCnextBase.Commons.Types;
using PLCnextBase.Commons.Util;
using PLCnextBase.Conversion;
using PLCnextBase.DateAndTime;
using PLCnextBase.Internals.PLCnext;
using PLCnextBase.StringFunctions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 011's functions and plain blocks (conversions, string functions, date and time), called as
    /// the runtime calls them
    /// </summary>
    public unsafe class PLCnextBaseTests
    {
        /// <summary>
        /// Init prepares the 500-character wrapper, then s.Init stores text in its inner string;
        /// functions receive str.s by ref and results are read back through ToString.
        /// </summary>
        private static PBCL_STR_500 Str(string text)
        {
            PBCL_STR_500 str = new PBCL_STR_500();
            str.Init();
            str.s.Init(text);
            return str;
        }

        [Fact]
        public void IeeeConversionsKeepTheBits()
        {
            // Every output starts at zero, so each assertion below can pass only if the function
            // wrote its result.
            float real = 0;
            double lreal = 0;
            uint dword = 0;
            ulong lword = 0;
            // 0x3FC00000 is the IEEE 754 single pattern of 1.5 (sign 0, exponent 127, mantissa top
            // bit) and -2.0f is 0xC0000000 (sign 1, exponent 128); the 64-bit pair follows the
            // same scheme with exponent bias 1023, so each conversion must reinterpret the bits
            // rather than convert the number.
            PBCL_ConvIEEEToReal_1.__Process(ref real, 0x3FC00000);
            PBCL_ConvRealToIEEE_1.__Process(ref dword, -2.0f);
            PBCL_ConvIEEEToLReal_1.__Process(ref lreal, 0x3FF8000000000000);
            PBCL_ConvLRealToIEEE_1.__Process(ref lword, -2.0);

            // A numeric cast of 0x3FC00000 would give 1069547520, not 1.5, so this separates a bit
            // copy from a value conversion.
            Assert.Equal(1.5f, real);
            Assert.Equal(0xC0000000u, dword);
            Assert.Equal(1.5, lreal);
            Assert.Equal(0xC000000000000000ul, lword);
        }

        [Fact]
        public void IPv4ToAndFromString()
        {
            // The most significant byte comes first in the dotted text: 0xC0=192, 0xA8=168,
            // 0x0A=10, 0x01=1.
            PBCL_STR_500 text = Str("");
            uint address = 0xC0A80A01;
            PBCL_ConvIPv4ToString_1.__Process(ref text.s, ref address);
            Assert.Equal("192.168.10.1", text.ToString());

            // parsed starts at 1 so that the 0 below can only come from the function; the round
            // trip parses the very text the first conversion produced.
            uint parsed = 1;
            PBCL_ConvStringToIPv4_1.__Process(ref parsed, ref text.s);
            Assert.Equal(0xC0A80A01u, parsed);

            // A segment above 255 gives 0
            PBCL_STR_500 bad = Str("192.168.10.256");
            PBCL_ConvStringToIPv4_1.__Process(ref parsed, ref bad.s);
            Assert.Equal(0u, parsed);
        }

        [Fact]
        public void MacToAndFromString()
        {
            // The six MAC bytes sit in the low 48 bits, first byte highest; the expected text is
            // compared upper-cased, so the check holds for hex digits written in either case.
            PBCL_STR_500 text = Str("");
            ulong mac = 0x00A0451234AB;
            PBCL_ConvMacToString_1.__Process(ref text.s, ref mac);
            Assert.Equal("00:A0:45:12:34:AB", text.ToString().ToUpperInvariant());

            // '-' separators are accepted as ':'
            ulong parsed = 1;
            PBCL_STR_500 dashed = Str("00-a0-45-12-34-ab");
            // parsed starts at 1, so both this value and the 0 further down must be written by the
            // function.
            PBCL_ConvStringToMac_1.__Process(ref parsed, ref dashed.s);
            Assert.Equal(0x00A0451234ABul, parsed);

            // Five bytes are no MAC address: 0
            PBCL_STR_500 bad = Str("00:a0:45:12:34");
            PBCL_ConvStringToMac_1.__Process(ref parsed, ref bad.s);
            Assert.Equal(0ul, parsed);
        }

        [Fact]
        public void ConvAnyToArrayCopiesAtOffset()
        {
            // On a little-endian host 0x44332211 lies in memory as 11 22 33 44, and offset 2 puts
            // those four bytes at indices 2 to 5; offsets come as ANY of differing integer types,
            // sbyte here and byte and int in the next test.
            uint value = 0x44332211;
            sbyte offset = 2;
            byte[] array = new byte[8];
            // copied starts at 99, so both the 4 and the later 0 are seen to be written by the
            // block.
            uint copied = 99;
            fixed (byte* dst = array)
            {
                // The ANY descriptors hold raw pointers into value, offset and the pinned array,
                // so they are valid only inside this fixed block; off points at offset itself,
                // which is why assigning offset below changes what the second call reads without a
                // new ANY.
                Any src = Plc.AnyOf(&value), off = Plc.AnyOf(&offset), dstAny = Plc.AnyOf(dst, array.Length);
                PBCL_ConvAnyToArray_1.__Process(ref copied, ref src, ref off, ref dstAny);
                Assert.Equal(4u, copied);
                Assert.Equal(new byte[] { 0, 0, 0x11, 0x22, 0x33, 0x44, 0, 0 }, array);

                // The value would end past the array: nothing is copied
                offset = 5;
                // With offset 5 the copy would need indices 5 to 8, and 5 + 4 = 9 exceeds the
                // length 8; copied becomes 0 and array[7] stays 0, so no partial copy took place.
                PBCL_ConvAnyToArray_1.__Process(ref copied, ref src, ref off, ref dstAny);
            }
            Assert.Equal(0u, copied);
            Assert.Equal(0, array[7]);
        }

        [Fact]
        public void ConvArrayToAnyCopiesFromOffset()
        {
            // With offset 4 the bytes 11 22 33 44 are read back as the little-endian uint
            // 0x44332211.
            byte[] array = { 1, 2, 3, 4, 0x11, 0x22, 0x33, 0x44 };
            byte offset = 4;
            int negative = -1;
            uint value = 0;
            uint copied = 99;
            fixed (byte* src = array)
            {
                Any srcAny = Plc.AnyOf(src, array.Length), off = Plc.AnyOf(&offset), dst = Plc.AnyOf(&value);
                PBCL_ConvArrayToAny_1.__Process(ref copied, ref srcAny, ref off, ref dst);
                Assert.Equal(4u, copied);
                Assert.Equal(0x44332211u, value);

                // A negative offset is refused
                off = Plc.AnyOf(&negative);
                PBCL_ConvArrayToAny_1.__Process(ref copied, ref srcAny, ref off, ref dst);
            }
            Assert.Equal(0u, copied);
            Assert.Equal(0x44332211u, value);
        }

        [Fact]
        public void ConvElementaryToArrayBigEndian()
        {
            // Big endian writes the high byte 0x12 first, so offset 1 yields 00 12 34 00, the
            // reverse of how a little-endian host stores 0x1234.
            ushort value = 0x1234;
            byte offset = 1;
            PBCL_enEndian endian = PBCL_enEndian.Big;
            byte[] array = new byte[4];
            uint copied = 99;
            fixed (byte* dst = array)
            {
                Any src = Plc.AnyOf(&value), off = Plc.AnyOf(&offset), dstAny = Plc.AnyOf(dst, array.Length);
                PBCL_ConvElementaryToArray_1.__Process(ref copied, ref src, ref endian, ref off, ref dstAny);
                Assert.Equal(2u, copied);
                Assert.Equal(new byte[] { 0, 0x12, 0x34, 0 }, array);

                // The value would end past the array: nothing is copied
                offset = 3;
                // 3 + 2 bytes = 5 exceeds the array length 4, so copied ends at 0.
                PBCL_ConvElementaryToArray_1.__Process(ref copied, ref src, ref endian, ref off, ref dstAny);
            }
            Assert.Equal(0u, copied);
        }

        [Fact]
        public void StringReplaceAllAndFirst()
        {
            // value, search and replace are shared by both calls while result is overwritten each
            // time, so the second result shows that only the first '-' of the original text is
            // replaced.
            PBCL_STR_500 value = Str("a-b-c"), search = Str("-"), replace = Str("+"), result = Str("");
            PBCL_StringReplaceAll_1.__Process(ref result.s, ref value.s, ref search.s, ref replace.s);
            Assert.Equal("a+b+c", result.ToString());
            PBCL_StringReplace_1.__Process(ref result.s, ref value.s, ref search.s, ref replace.s);
            Assert.Equal("a+b-c", result.ToString());

            // An empty search text leaves the value as it is
            PBCL_STR_500 empty = Str("");
            // The unchanged input overwrites the earlier result 'a+b-c'.
            PBCL_StringReplace_1.__Process(ref result.s, ref value.s, ref empty.s, ref replace.s);
            Assert.Equal("a-b-c", result.ToString());
        }

        [Fact]
        public void StringToLowerAndUpper()
        {
            // Digits and spaces pass through both conversions unchanged; only letters change case.
            PBCL_STR_500 value = Str("Mixed Case 42"), result = Str("");
            PBCL_StringToLower_1.__Process(ref result.s, ref value.s);
            Assert.Equal("mixed case 42", result.ToString());
            PBCL_StringToUpper_1.__Process(ref result.s, ref value.s);
            Assert.Equal("MIXED CASE 42", result.ToString());
        }

        [Fact]
        public void StringTrims()
        {
            // Spaces, a tab, CR and LF at the ends show that all of them count as white space on
            // the trimmed side, while the untrimmed side keeps them as they are.
            PBCL_STR_500 value = Str(" \t text \r\n"), result = Str("");
            PBCL_StringTrim_1.__Process(ref result.s, ref value.s);
            Assert.Equal("text", result.ToString());
            PBCL_StringTrimStart_1.__Process(ref result.s, ref value.s);
            Assert.Equal("text \r\n", result.ToString());
            PBCL_StringTrimEnd_1.__Process(ref result.s, ref value.s);
            Assert.Equal(" \t text", result.ToString());
        }

        [Fact]
        public void DateTimeGetGivesNow()
        {
            // __Init then a single __Process, as in one runtime cycle, fills both the split date
            // fields and dtDateTime.
            PBCL_DateTimeGet_1 block = new PBCL_DateTimeGet_1();
            block.__Init();
            block.__Process();

            // The split outputs from year to millisecond are rebuilt as a local DateTime, which is
            // compared with DateTime.Now below.
            DateTime fields = new DateTime(block.iYear, block.iMonth, block.iDay, block.iHour, block.iMinute, block.iSecond, block.iMillisecond);
            // dtDateTime / 100 is taken as 100 ns ticks after StartOfUnixEpoch, so dtDateTime
            // counts nanoseconds (1,000,000,000 gives 10,000,000 ticks, one second); agreeing with
            // the split fields within 1 ms ties both outputs to the same moment.
            DateTime ldt = DateTimeUtils.StartOfUnixEpoch.AddTicks(block.dtDateTime / 100);
            Assert.InRange((ldt - fields).TotalMilliseconds, -1, 1);
            // Now must lie 0 to 5 s after the block's time: it ran earlier, the slack covers a
            // slow machine, and a difference of an hour or more fails.
            Assert.InRange((DateTime.Now - fields).TotalSeconds, 0, 5);
        }
    }

    /// <summary>
    /// 011's start-up and blocks that reach the device: remote services and the command-line
    /// service from stubs/Runtime
    /// </summary>
    [Collection("RemoteServices")]
    public class PLCnextBaseServiceTests
    {
        /// <summary>
        /// Root of the device project folders; the start event writes into it, so the test creates
        /// and cleans these folders itself.
        /// </summary>
        private const string Projects = "/opt/plcnext/projects/";

        [Fact]
        public void StartEventWritesConfiguration()
        {
            // Both runtimes are started before any start event runs; Plc.Init calls the same two
            // methods, described in its summary as once per test run.
            Stubs.Runtime.CommandLineService.Start();
            Stubs.Runtime.RscRuntime.Start();
            // The device's project folders, with a config left over in the current project
            Directory.CreateDirectory(Projects + "Default");
            Directory.CreateDirectory(Projects + "current");
            File.WriteAllText(Projects + "current/PLCnextBase.acf.config", "<stale/>");
            // What an earlier run wrote goes first, so that what is checked below is this start's
            string[] written = { "Default/PLCnextBase.acf.config", "PLCnextBase/PLCnextBase.acf.config", "PLCnextBase/Services/NotificationLogger/PLCnextBase.archive.config" };
            foreach (string file in written)
            {
                if (File.Exists(Projects + file))
                {
                    File.Delete(Projects + file);
                }
            }

            // As the runtime starts: the [Export] static constructor, then the queued start events
            RuntimeHelpers.RunClassConstructor(typeof(StartEvent).TypeHandle);
            // Runs the events queued by the constructor above; with the order reversed, nothing
            // would have been queued yet.
            Eclr.Pcos.Resource.RunStartEvents();

            // The stale config in current must be gone; Default gets an include of every
            // acf.config in the project's own folder, which holds the process and component
            // definition and the notification-logger archive config.
            Assert.False(File.Exists(Projects + "current/PLCnextBase.acf.config"));
            Assert.Contains("<Include path=\"/opt/plcnext/projects/PLCnextBase/*.acf.config\"", File.ReadAllText(Projects + "Default/PLCnextBase.acf.config"));
            string acf = File.ReadAllText(Projects + "PLCnextBase/PLCnextBase.acf.config");
            Assert.Contains("<Process name=\"PLCnextBase\"", acf);
            Assert.Contains("<Component name=\"PLCnextBase.Plc.DomainProxy\"", acf);
            Assert.Contains("<Archive name=\"PLCnextBase\">", File.ReadAllText(Projects + "PLCnextBase/Services/NotificationLogger/PLCnextBase.archive.config"));
        }

        [Fact]
        public void DateTimeSetWritesRtcSetting()
        {
            // Plc.Init starts the runtimes and runs __Init; Plc.Execute then raises xExecute and
            // cycles until xDone or xError.
            PBCL_DateTimeSet_1 block = Plc.Init(new PBCL_DateTimeSet_1());
            block.udtSetDateTime = new PBCL_udtDateTime_1 { iYear = 2024, iMonth = 3, iDay = 5, iHour = 7, iMinute = 8, iSecond = 9 };
            Plc.Execute(block);

            Assert.True(block.xDone);
            // The value is read back through the device settings service proxy from the
            // ServiceManager: ISO 8601 text with no fraction or zone and every field zero-padded
            // (3 becomes 03, 7 becomes 07).
            IDeviceSettingsService settings = (IDeviceSettingsService)ServiceManager.Instance.GetService(typeof(IDeviceSettingsService), typeof(DeviceSettingsServiceProxy));
            Assert.Equal("2024-03-05T07:08:09", settings.ReadValue("Rtc.DateTime").Value);
        }

        [Fact]
        public void DateTimeSetRejectsMonth13()
        {
            PBCL_DateTimeSet_1 block = Plc.Init(new PBCL_DateTimeSet_1());
            // Only the month is out of range; day 5 is valid, and the time fields keep their
            // defaults.
            block.udtSetDateTime = new PBCL_udtDateTime_1 { iYear = 2024, iMonth = 13, iDay = 5 };
            Plc.Execute(block);

            // The block ends in error rather than done, and the additional code names the field
            // that failed.
            Assert.True(block.xError);
            Assert.Equal((ushort)PBCL_enDiagPou.BadArgument, block.wDiagCode);
            Assert.Equal((ushort)2, block.wAddDiagCode); // MonthOutOfRange
        }

        [Fact]
        public void ShellReplyIsTheCallersOwnAndNoServiceLeavesNone()
        {
            Stubs.Runtime.CommandLineService.Start();
            // An instance of its own, as GetInstance makes one; its version request runs meanwhile
            ShellInterface shell = (ShellInterface)Activator.CreateInstance(typeof(ShellInterface), true);
            // Waits up to 5 s for the background version request to replace the initial N/A.
            Assert.True(SpinWait.SpinUntil(() => shell.Version != "N/A", 5000));
            shell.SyncExecuteCommand("echo one");
            string version;
            // Execute hands its reply back through version, so Response still holds the echo
            // command's reply: its output line followed by OK.
            shell.Execute("version", out version, 1000);
            Assert.Equal("one\nOK", shell.Response);

            // Nothing listens on the port: the version request ends with N/A, a command with no reply
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ushort port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // By reflection, the private server port is aimed at that empty port and the private
            // version request is rerun; null fills its single parameter.
            System.Reflection.FieldInfo serverPort = typeof(ShellInterface).GetField("uiServerIniPort", BindingFlags.NonPublic | BindingFlags.Instance);
            serverPort.SetValue(shell, port);
            typeof(ShellInterface).GetMethod("RequestVersion", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shell, new object[] { null });
            shell.SyncExecuteCommand("Version", 1000);

            // Both failures leave N/A and an empty Response, with 49969 in the first diagnostic
            // word.
            Assert.Equal(("N/A", ""), (shell.Version, shell.Response));
            Assert.Equal((ushort)49969, shell.DiagCode[0]);
            // A later command that succeeds clears the diagnosis
            serverPort.SetValue(shell, (ushort)8888);
            shell.SyncExecuteCommand("echo one");
            Assert.Equal(new ushort[] { 0, 0 }, shell.DiagCode);
        }

        [Fact]
        public void SetupFlagsAnOlderService()
        {
            // The stand-in's service is 1.0.0.0, the library needs 1.7.1
            PBCL_Setup_1 block = Plc.Execute(Plc.Init(new PBCL_Setup_1()));

            // xDone and xRestartRequired are both set: the block finishes while reporting that a
            // restart is needed.
            Assert.True(block.xDone);
            Assert.True(block.xRestartRequired);
        }

        [Fact]
        public void GetVersionReportsLibraryAndService()
        {
            Stubs.Runtime.CommandLineService.Start();
            // Created with new and __Init, without Plc.Init, so only the command-line service
            // started above is used.
            PBCL_GetVersion_1 block = new PBCL_GetVersion_1();
            block.__Init();
            // The service's version arrives in the background; until then it reads "N/A"
            Assert.True(SpinWait.SpinUntil(() => { block.__Process(); return block.strServiceVersion.ToString() != "N/A"; }, 5000));

            // The library version is checked exactly, the service's only for major version 1.
            Assert.Equal("1.7.1.1", block.strLibraryVersion.ToString());
            Assert.StartsWith("1.", block.strServiceVersion.ToString());
        }
    }
}

/*
 * Exercises the runtime helpers one by one: logging at every level, the microsecond tick counter,
 * the abort request, raw memory copy, move and fill, date formatting, the service registry, domain
 * event phases and the service thread. Console output is checked by swapping Console.Out for a
 * StringWriter around the calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Eclr;
using Eclr.Pcos;
using Xunit;

namespace Tests
{
    public class EclrTests
    {
        /// <summary>
        /// A service block whose callback only sets an event, so a test can wait until the service
        /// thread has run it.
        /// </summary>
        private class Signal : ServiceFB
        {
            public ManualResetEventSlim Ran = new ManualResetEventSlim();

            public override void __cb()
            {
                Ran.Set();
            }
        }

        /// <summary>
        /// Console.Out is process-wide, so the previous writer is put back in finally even when the
        /// action throws; otherwise later output would keep going to this StringWriter.
        /// </summary>
        internal static string CaptureConsole(Action action)
        {
            TextWriter previous = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }
            return writer.ToString();
        }

        [Fact]
        public void LogWritesEveryLevelToTheConsole()
        {
            string output = CaptureConsole(() =>
            {
                Log.Trace("t{0}", 1);
                Log.Debug("d{0}", 2);
                Log.Info("i{0}", 3);
                Log.Warning("w{0}", 4);
                Log.Critical("c{0}", 5);
                Log.Error("e{0}", 6);
                Log.Fatal("f{0}", 7);
            });
            // Each letter and its number show both that the level wrote and that the format
            // argument was filled in.
            foreach (string line in new[] { "t1", "d2", "i3", "w4", "c5", "e6", "f7" })
            {
                Assert.Contains(line, output);
            }
        }

        [Fact]
        public void EnvironmentTicksPrimaryDomainAndAbort()
        {
            uint start = Eclr.Environment.GetMicroTickCount();
            Thread.Sleep(2);
            // A 2 ms sleep is enough for the microsecond counter to change between the two reads.
            Assert.NotEqual(start, Eclr.Environment.GetMicroTickCount());
            Assert.True(Eclr.Environment.IsPrimaryDomain(new object()));
            Eclr.Environment.SetAbortRequest();
            try
            {
                // While the abort request is set, CheckState throws ThreadInterruptedException.
                // The finally resets the request so no later code sees a pending abort, and the
                // last CheckState shows the reset took effect.
                Assert.Throws<ThreadInterruptedException>(() => Eclr.Environment.CheckState());
            }
            finally
            {
                Eclr.Environment.ResetAbortRequest();
            }
            Eclr.Environment.CheckState();
        }

        [Fact]
        public unsafe void HelperCopiesMovesSetsAndFormats()
        {
            byte[] bytes = Encoding.ASCII.GetBytes("abcdefgh");
            fixed (byte* p = bytes)
            {
                // Copy takes the destination first: bytes 2..5, "cdef", land on 0..3 and give
                // "cdefefgh".
                Helper.Copy(p, p + 2, 4);
                Assert.Equal("cdefefgh", Encoding.ASCII.GetString(bytes));
                // This overlapping move goes to a higher address. A plain forward byte copy would
                // give "cdcdcdgh", so the expected "cdcdefgh" shows the overlap is handled.
                Helper.Move(p + 2, p, 4);
                Assert.Equal("cdcdefgh", Encoding.ASCII.GetString(bytes));
                // This overlap runs the other way: bytes 3..6, "defg", move down onto 0..3.
                Helper.Move(p, p + 3, 4);
                Assert.Equal("defgefgh", Encoding.ASCII.GetString(bytes));
                // The fill value does not fit in a byte; the expected "zz" fixes what lands in the
                // last two bytes.
                Helper.Memset(p + 6, 0x17A, 2);
                Assert.Equal("defgefzz", Encoding.ASCII.GetString(bytes));
            }

            // 26 bytes is exactly the expected text: 3 for the prefix, 10 for the date, 1
            // separator, 8 for the time and 4 for the dot and milliseconds, leaving no room for a
            // terminator.
            byte[] text = new byte[26];
            // The zero-terminated format text appears ahead of the formatted date in the result.
            byte[] format = Encoding.ASCII.GetBytes("DT#\0");
            DateTime dateTime = new DateTime(2024, 3, 5, 7, 8, 9, 12);
            fixed (byte* pText = text)
            fixed (byte* pFormat = format)
            {
                Helper.DTtoS(pText, pFormat, ref dateTime);
            }
            Assert.Equal("DT#2024-03-05-07:08:09.012", Encoding.ASCII.GetString(text));
        }

        [Fact]
        public void ComponentFrameworkAddsGetsAndRemoves()
        {
            object service = new object();
            ComponentFramework.AddService(typeof(EclrTests), service);
            Assert.Same(service, ComponentFramework.GetService(typeof(EclrTests)));
            ComponentFramework.RemoveService(typeof(EclrTests));
            Assert.Null(ComponentFramework.GetService(typeof(EclrTests)));
        }

        [Fact]
        public void ArpDomainEventsCarryTheChangingPhase()
        {
            List<bool> changing = new List<bool>();
            // GetIsChanging is read from each event's arguments. The handler is removed in finally
            // so the shared instance keeps no reference to this test's list.
            EventHandler handler = (sender, e) => changing.Add(e.GetIsChanging());
            ArpDomain.Instance.SetupPlc += handler;
            try
            {
                ArpDomain.Instance.RaiseSetupPlc(true);
                ArpDomain.Instance.RaiseSetupPlc(false);
            }
            finally
            {
                ArpDomain.Instance.SetupPlc -= handler;
            }
            Assert.Equal(new[] { true, false }, changing);
            Assert.False(EventArgs.Empty.GetIsChanging());
        }

        [Fact]
        public void ServiceThreadRunsAnnouncedBlock()
        {
            Signal block = new Signal();
            ServiceThread.AnnounceService(block);
            // The callback runs on the service thread, so the test waits up to 5 s for it instead
            // of checking at once.
            Assert.True(block.Ran.Wait(5000));
        }
    }

    /// <summary>
    /// The error log counts every error of the process, so this runs where no other test can log
    /// at the same time
    /// </summary>
    [Collection("RemoteServices")]
    public class ErrorLogTests
    {
        [Fact]
        public void ErrorLogKeepsErrorsAndWarnings()
        {
            // Counts before and after are compared rather than absolute values, since the log may
            // already hold entries.
            int before = ErrorLog.GetCurrentNumberOfErrors();
            string output = EclrTests.CaptureConsole(() =>
            {
                ErrorLog.SetError("disk full");
                ErrorLog.SetWarning("disk almost full");
            });
            Assert.Contains("disk full", output);
            Assert.Contains("disk almost full", output);
            Assert.Equal(before + 2, ErrorLog.GetCurrentNumberOfErrors());
            ErrorMessage last = new ErrorMessage();
            // GetError returns 0 on success and fills the message passed by ref; index before + 1
            // selects one of the two entries just added.
            Assert.Equal(0, ErrorLog.GetError(before + 1, ref last));
            Assert.Equal(0x2000, last.GetErrorQualifier());
            Assert.Equal(0x12, last.GetErrorCode());
        }
    }
}

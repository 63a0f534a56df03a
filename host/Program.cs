/*
 * Starts the command-line server and the RSC runtime, runs the libraries' start-up code, then
 * builds a fixed list of steps, each pairing an init action, a per-cycle action and an output
 * formatter. After the load and setup events, every step's Init runs once. For the given number of
 * cycles, each step's Process then runs in list order, and its outputs are printed only when they
 * differ from what was last printed for that step. The steps share no state with each other except
 * through the services started first.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Eclr;
using Eclr.Pcos;
using IIoT_Library_5;
using IIoT_Library_5.CertFunctionBlocks;
using PLCnextBase.Commons;
using PLCnextBase.Internals.PLCnext;
using PLCnextBase.Services.CommandLine;
using Stubs.Runtime;

namespace Host
{
    /// <summary>
    /// The program's start: does the controller runtime's part (stand-ins, then the example PLC
    /// program for a given number of cycles)
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One FB instance of the example program
        /// </summary>
        private class Step
        {
            public string Name;
            public Action Init;
            public Action Process;
            public Func<string> Outputs;
        }

        /// <summary>
        /// Run the example program
        /// </summary>
        /// <param name="args">args[0] = number of cycles, default = 5</param>
        /// <returns>Exit code</returns>
        public static int Main(string[] args)
        {
            // int.Parse throws on text that is not a number; "12" gives 12 cycles, and zero or a
            // negative count leaves only the Init calls.
            int cycles = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5;

            CommandLineService.Start();
            RscRuntime.Start();

            // The libraries' start-up: the [Export] static constructors, then the start events they queued.
            RuntimeHelpers.RunClassConstructor(typeof(StartEvent).TypeHandle);
            Resource.RunStartEvents();
            // With throwOnError true, a missing type or assembly throws instead of returning null.
            RuntimeHelpers.RunClassConstructor(Type.GetType("IIoT_Library_5.AssemblyInitialize, IIoT_Library_5", true).TypeHandle);

            // The example PLC program: one instance per library, __Init once, __Process every cycle.
            string shellOutput = null;
            // REQ and xEnable are set in the initializers, before any Init or Process call.
            HostnameBlock hostname = new HostnameBlock { REQ = true };
            PBCL_GetVersion_1 version = new PBCL_GetVersion_1();
            IIoT_AliCertificateInfo_2 credentials = new IIoT_AliCertificateInfo_2 { xEnable = true };
            Step[] program =
            {
                new Step
                {
                    // This step has no block: each cycle runs the command through the local
                    // client, and the captured shellOutput is what Outputs reads back.
                    Name = "Shell",
                    Init = () => { },
                    Process = () => ShellInterfaceClient.Local.Execute("echo hello from the shell", out shellOutput),
                    Outputs = () => shellOutput,
                },
                new Step
                {
                    Name = "Hostname",
                    Init = hostname.Init,
                    Process = hostname.Process,
                    Outputs = () => "BUSY=" + hostname.BUSY + " DONE=" + hostname.DONE + " ERROR=" + hostname.ERROR + " Hostname=" + hostname.Hostname,
                },
                new Step
                {
                    Name = "GetVersion",
                    Init = version.__Init,
                    Process = version.__Process,
                    Outputs = () => "strLibraryVersion=" + version.strLibraryVersion + " strServiceVersion=" + version.strServiceVersion,
                },
                new Step
                {
                    Name = "AliCredentials",
                    Init = () =>
                    {
                        credentials.strProductKey.Init("a1B2c3");
                        credentials.strDeviceName.Init("plc1");
                        credentials.strDeviceSecret.Init("secret");
                        unsafe
                        {
                            // The InOut strings are variables of the program: STRING[200] in memory that does not move.
                            IIoTLibraryString200* strings = (IIoTLibraryString200*)NativeMemory.AllocZeroed(3, (nuint)sizeof(IIoTLibraryString200));
                            for (int i = 0; i < 3; i++)
                            {
                                strings[i].Init();
                            }
                            // The native block is not freed in this method, so these pointers into
                            // it stay valid across all cycles.
                            credentials.strClientId = &strings[0].s;
                            credentials.strUserName = &strings[1].s;
                            credentials.strPassWord = &strings[2].s;
                        }
                        // Runs only after the InOut pointers are set, so the block's own init sees
                        // them.
                        credentials.__Init();
                    },
                    Process = credentials.__Process,
                    Outputs = () =>
                    {
                        unsafe
                        {
                            // Dereferences the pointers set in Init, so Outputs must not run
                            // before Init; the password string is left out of the printout.
                            return "xValid=" + credentials.xValid + " wDiag=" + credentials.wDiag + " strClientId=" + credentials.strClientId->ToString() + " strUserName=" + credentials.strUserName->ToString();
                        }
                    },
                },
            };

            // The program is loaded and set up: service consumers subscribe their services.
            ArpDomain.Instance.RaiseLoadPlc(false);
            ArpDomain.Instance.RaiseSetupPlc(false);

            // Holds the last printed text per step, starting as null, so a step whose outputs are
            // still null prints nothing until they change.
            string[] shown = new string[program.Length];
            foreach (Step step in program)
            {
                step.Init();
            }
            for (int cycle = 1; cycle <= cycles; cycle++)
            {
                for (int i = 0; i < program.Length; i++)
                {
                    program[i].Process();
                    string outputs = program[i].Outputs();
                    // String != compares by value, so an unchanged text is not printed again.
                    if (outputs != shown[i])
                    {
                        shown[i] = outputs;
                        Console.WriteLine("[cycle " + cycle + "] " + program[i].Name + ": " + outputs);
                    }
                }
                // A 10 ms pause after all steps of a cycle have run.
                Thread.Sleep(10); // task cycle
            }
            return 0;
        }
    }
}

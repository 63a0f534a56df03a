using System;
using System.Diagnostics;
using System.Iec61131Lib;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using PLCnextBase.Internals.Iec61131;

namespace Tests
{
    /// <summary>
    /// Runs blocks as the controller runtime does, against the stand-ins of stubs/Runtime: __Init
    /// once, then __Process once per cycle
    /// </summary>
    internal static unsafe class Plc
    {
        /// <summary>
        /// A variable of the program in memory that does not move, zeroed
        /// </summary>
        internal static T* Variable<T>() where T : unmanaged
        {
            return (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
        }

        /// <summary>
        /// The ANY the runtime passes for a variable (count elements of T)
        /// </summary>
        internal static Any AnyOf<T>(T* value, int count = 1) where T : unmanaged
        {
            return new Any { pValue = value, nLength = (uint)(sizeof(T) * count), pRuntimeTypeHandle = Eclr.TypeInfo.GetHandleFromType(typeof(T)) };
        }

        /// <summary>
        /// Creates an instance as the runtime does, whatever its constructor's access, and sets
        /// its inputs
        /// </summary>
        internal static T Create<T>(Action<T> inputs)
        {
            T block = (T)Activator.CreateInstance(typeof(T), true);
            inputs(block);
            return block;
        }

        /// <summary>
        /// Starts the stand-ins (once per test run) and runs the block's own __Init, as the runtime
        /// does: the one its class declares, or else the nearest base class's
        /// </summary>
        internal static T Init<T>(T block) where T : AbstractDiagnosticPou
        {
            Stubs.Runtime.CommandLineService.Start();
            Stubs.Runtime.RscRuntime.Start();
            for (Type type = block.GetType(); ; type = type.BaseType)
            {
                MethodInfo init = type.GetMethod("__Init", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (init != null)
                {
                    init.Invoke(block, null);
                    return block;
                }
            }
        }

        /// <summary>
        /// Runs cycles until done() holds; fails after timeoutMs
        /// </summary>
        internal static void RunUntil(AbstractDiagnosticPou block, Func<bool> done, int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                block.__Process();
                if (done())
                {
                    return;
                }
                Thread.Sleep(1);
            }
            while (watch.ElapsedMilliseconds < timeoutMs);
            throw new TimeoutException(block.GetType().Name + " did not finish");
        }

        /// <summary>
        /// Raises xExecute and runs cycles until xDone or xError
        /// </summary>
        internal static T Execute<T>(T block, int timeoutMs = 10000) where T : AbstractServicePou
        {
            block.xExecute = true;
            RunUntil(block, () => block.xDone || block.xError, timeoutMs);
            return block;
        }
    }
}

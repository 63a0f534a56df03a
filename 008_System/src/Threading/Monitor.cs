/*
 * Provides lock, wait and pulse operations on any object by forwarding to MonitorInternal and
 * turning its failure codes into exceptions. The acquire paths pass a millisecond timeout to
 * Enter3, where -1 waits indefinitely and 0 makes a single attempt. A failed call hands the code
 * it received to WaitHandle.ErrorHandler, which returns for code 21 and throws for other codes.
 * TimeSpan overloads convert to milliseconds and reuse the int overloads. FastMutexEnter and
 * FastMutexLeave wrap the global mutex keyed on the GC heap handle, the same one Thread and
 * WaitHandle take directly.
 */
using System;
using System.Runtime.CompilerServices;

namespace System.Threading
{
    public static class Monitor
    {
        public static void Enter(object o)
        {
            int result = 0;
            if (!MonitorInternal.Enter3(o, -1, ref result))
                WaitHandle.ErrorHandler(result);
        }

        public static void Enter(object obj, ref bool lockTaken)
        {
            // The flag must come in false, so that afterwards it reports whether this call took
            // the lock. A true input raises ArgumentException before any attempt.
            if (lockTaken)
                AppDomain.ThrowArgumentException();

            int result = 0;
            lockTaken = MonitorInternal.Enter3(obj, -1, ref result);
            if (!lockTaken)
                WaitHandle.ErrorHandler(result);
        }

        public static bool IsEntered(object obj)
        {
            return MonitorInternal.IsEntered(obj);
        }
        /// <summary>
        /// A single attempt with a zero timeout, through the int overload.
        /// </summary>
        public static bool TryEnter(object obj)
        {
            return Monitor.TryEnter(obj, 0);
        }
        /// <summary>
        /// Makes one attempt with timeout 0 and overwrites lockTaken with the outcome.
        /// </summary>
        public static void TryEnter(object obj, ref bool lockTaken)
        {
            int result = 0;
            lockTaken = MonitorInternal.Enter3(obj, 0, ref result);
            if (!lockTaken)
                WaitHandle.ErrorHandler(result);
        }

        public static bool TryEnter(object obj, int millisecondsTimeout)
        {
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            int result = 0;
            // If Enter3 fails with code 21, ErrorHandler returns and false is returned. Any other
            // failure code throws.
            bool taken = MonitorInternal.Enter3(obj, millisecondsTimeout, ref result);
            if (!taken)
                WaitHandle.ErrorHandler(result);
            return taken;
        }

        public static void TryEnter(object obj, int millisecondsTimeout, ref bool lockTaken)
        {
            if (lockTaken)
                AppDomain.ThrowArgumentException();

            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            int result = 0;
            lockTaken = MonitorInternal.Enter3(obj, millisecondsTimeout, ref result);
            if (!lockTaken)
                WaitHandle.ErrorHandler(result);
        }

        public static bool TryEnter(object obj, TimeSpan timeout)
        {
            long tm = timeout.TotalMillisecondsAsLong;
            // Only the upper bound is checked here; values below -1 are rejected by the int
            // overload. For example, a 3-second span becomes 3000.
            if (tm > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();
            return Monitor.TryEnter(obj, (int)tm);
        }

        public static void TryEnter(object obj, TimeSpan timeout, ref bool lockTaken)
        {
            long tm = timeout.TotalMillisecondsAsLong;
            if (tm > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();
            Monitor.TryEnter(obj, (int)tm, ref lockTaken);
        }

        public static void Exit(object o)
        {
            // Exit, Pulse and PulseAll all report failure through ExitErrorHandler.
            if (!MonitorInternal.Leave2(o))
                ExitErrorHandler(o);
        }

        public static bool Wait(object obj)
        {
            return Monitor.Wait(obj, -1);
        }

        public static bool Wait(object obj, int millisecondsTimeout)
        {
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            int result = 0;
            // A timeout of -1 waits indefinitely. A failure code goes to ErrorHandler, so code 21
            // returns false and other codes throw.
            bool fSignaled = MonitorInternal.Wait(obj, millisecondsTimeout, ref result);
            if (!fSignaled)
                WaitHandle.ErrorHandler(result);
            return fSignaled;
        }

        public static bool Wait(object obj, TimeSpan timeout)
        {
            long tm = timeout.TotalMillisecondsAsLong;
            if (tm > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();
            return Monitor.Wait(obj, (int)tm);
        }

        public static void Pulse(object obj)
        {
            // Pulse passes false as the second argument, and PulseAll passes true.
            if (!MonitorInternal.Pulse(obj, false))
                Monitor.ExitErrorHandler(obj);
        }

        public static void PulseAll(object obj)
        {
            if (!MonitorInternal.Pulse(obj, true))
                Monitor.ExitErrorHandler(obj);
        }


        unsafe internal static void FastMutexEnter()
        {
            MonitorInternal.FastMutexEnter(AppDomain.GCHeapHandle);
        }

        unsafe internal static void FastMutexLeave()
        {
            MonitorInternal.FastMutexLeave(AppDomain.GCHeapHandle);
        }

        /// <summary>
        /// A null object raises ArgumentNullException. Any other failed release or pulse raises
        /// SynchronizationLockException.
        /// </summary>
        static void ExitErrorHandler(object o)
        {
            if (o == null)
                AppDomain.ThrowArgumentNullException();
            throw new SynchronizationLockException();
        }
    }
}

/*
 * Base for the synchronization objects. Each instance owns a native wait-object pointer obtained
 * through WaitHandleInternal.Create or Open and tagged with a numeric type. The wait, lock and
 * semaphore helpers check the timeout and disposed flag, call WaitHandleInternal with a ref
 * exception code, and route nonzero codes through ErrorHandler. ErrorHandler maps codes to
 * exceptions but returns quietly for code 21. Close and Dispose only mark the handle disposed; the
 * native object is released by Destroy, which the finalizer calls and which takes the pointer
 * under the global fast mutex. The same file also holds ParallelOptions, a sequential
 * Parallel.Invoke and a minimal TaskScheduler.
 */
using System;
using System.Runtime.CompilerServices;

namespace System.Threading
{
    public abstract partial class WaitHandle : IDisposable
    {
        protected readonly static IntPtr InvalidHandle;
        /// <summary>
        /// WaitAny and WaitAny2 return this in place of an index when the native wait reports code
        /// 21.
        /// </summary>
        public const int WaitTimeout = 258;

        /// <summary>
        /// Empty concrete subclass that lets CreateNew instantiate the abstract WaitHandle.
        /// </summary>
        private class NewHelper : WaitHandle
        {
        }

        internal unsafe void* waitHandleInternal;
        /// <summary>
        /// Numeric type recorded at Create or Open. Open compares against it, and EnterWriteLock
        /// checks it for 10.
        /// </summary>
        internal byte m_waitHandleType;
        /// <summary>
        /// Set by Close and Dispose. Once it is true, the wait, lock and semaphore helpers throw
        /// ObjectDisposedException, though the native object lives until Destroy.
        /// </summary>
        private bool m_isDisposed = false;
        /// <summary>
        /// Create resets this to false.
        /// </summary>
        internal bool m_isOwnershipTracking = false;

        // args:
        //  waitHandleType - mutex/event/semaphore/reader-writer
        //  initialCount - Mutex only: set if initial ownership should be held by the thread
        //               - Event only: 1 set | 0 reset
        //               - Semaphore type: max count
        //               - Reader-Writer: 1 - ownership current thread
        internal static unsafe WaitHandle CreateNew(String name, int waitHandleType, int initialCount,
                                                    int maximumCount, bool autoReset, bool threadIdentity)
        {
            // Same steps as Create, but on a new instance: native creation, failure check,
            // properties, then the type tag. A null native pointer throws
            // WaitHandleCannotBeOpenedException before any properties are applied.
            WaitHandle handle = new WaitHandle.NewHelper();
            handle.waitHandleInternal = WaitHandleInternal.Create(AppDomain.AppDomainHandle, handle, name, waitHandleType);
            if (null == handle.waitHandleInternal)          // shortcut if OSHandle alocation failed
                ThrowWaitHandleCannotBeOpend();

            WaitHandleInternal.SetProperties(handle.waitHandleInternal, initialCount, maximumCount, autoReset, threadIdentity);
            handle.m_waitHandleType = (byte)waitHandleType;
            return handle;
        }

        internal unsafe void Create(String name, int waitHandleType, int initialCount, int maximumCount, bool autoReset, bool threadIdentity)
        {
            // Initializes this instance in place and also resets the disposed and
            // ownership-tracking flags.
            this.waitHandleInternal = WaitHandleInternal.Create(AppDomain.AppDomainHandle, this, name, waitHandleType);
            if (null == waitHandleInternal)          // shortcut if OSHandle alocation failed
                ThrowWaitHandleCannotBeOpend();

            WaitHandleInternal.SetProperties(waitHandleInternal, initialCount, maximumCount, autoReset, threadIdentity);
            this.m_waitHandleType = (byte)waitHandleType;
            this.m_isDisposed = false;
            this.m_isOwnershipTracking = false;
        }

        internal unsafe bool Open(String name, int waitHandleType)
        {
            // The name must be non-null and 1 to 260 characters long; a violation throws before
            // any native call.
            if (name == null)
                AppDomain.ThrowArgumentNullException();
            else if (name.Length == 0 || name.Length > 260) // MAX_PATH
                AppDomain.ThrowArgumentException();

            bool res = false;
            int existing = 0;

            int type = 0;
            void* openRes = WaitHandleInternal.Open(AppDomain.AppDomainHandle, this, name, ref type, ref existing);
            if (null != openRes)
            {
                // A name that exists under a different type is not adopted. The opened native
                // object is destroyed and false is returned, leaving this instance unchanged.
                if (type == waitHandleType)
                {
                    this.waitHandleInternal = openRes;
                    this.m_waitHandleType = (byte)waitHandleType;
                    res = true;
                }
                else
                    WaitHandleInternal.Destroy(openRes);
            }
            return res;
        }

        /// <summary>
        /// Only marks the handle disposed; the native object stays until Destroy runs from the
        /// finalizer.
        /// </summary>
        public virtual void Close()
        {
            m_isDisposed = true;
        }

        ~WaitHandle()
        {
            Destroy();
        }

        public void Dispose()
        {
            m_isDisposed = true;
        }

        internal bool IsDisposed()
        {
            return m_isDisposed;
        }

        internal void CheckDisposed()
        {
            if (m_isDisposed)
                AppDomain.ThrowObjectDisposedException();
        }

        unsafe internal void Destroy()
        {
            // Read and mutate the private handle atomically because close and
            // destroy operations are not thread safe from outside
            void* gcHeap = AppDomain.GCHeapHandle;
            MonitorInternal.FastMutexEnter(gcHeap);
            // Swapping the pointer to null inside the mutex means at most one caller gets a
            // non-null pointer to destroy. The destroy call itself runs after the mutex is
            // released.
            void* objInternal = this.waitHandleInternal;
            this.waitHandleInternal = null;
            MonitorInternal.FastMutexLeave(gcHeap);

            if (null != objInternal)
                WaitHandleInternal.Destroy(objInternal);
        }

        public virtual bool WaitOne()
        {
            return WaitOne(-1);
        }

        unsafe public virtual bool WaitOne(int millisecondsTimeout)
        {
            // A timeout of -1 waits indefinitely and 0 polls. Anything below -1 throws before the
            // disposed check.
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            if (m_isDisposed)
                AppDomain.ThrowObjectDisposedException();

            int exc_code = 0;
            bool result = WaitHandleInternal.WaitOne(waitHandleInternal, millisecondsTimeout, ref exc_code);
            // ErrorHandler returns for code 21, so a timeout yields the native false result; other
            // nonzero codes throw.
            if (0 != exc_code)
            {
                ErrorHandler(exc_code);
            }
            return result;
        }

        public virtual bool WaitOne(TimeSpan timeout)
        {
            long tm = timeout.TotalMillisecondsAsLong;
            // Both bounds are checked. A 1.5-second span becomes 1500, while more than
            // Int32.MaxValue milliseconds or less than -1 throws.
            if (tm > Int32.MaxValue || tm < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            return WaitOne((int)tm);
        }

        public static bool WaitAll(WaitHandle[] waitHandles)
        {
            return WaitAll(waitHandles, -1);
        }

        unsafe public static bool WaitAll(WaitHandle[] waitHandles, int millisecondsTimeout)
        {
            // An empty array is treated like null and raises ArgumentNullException.
            if (waitHandles == null || waitHandles.Length == 0)
                AppDomain.ThrowArgumentNullException();

            // the maximum number of waiters is limited to 64
            if (waitHandles.Length > 64)
                AppDomain.ThrowNotSupportedException();

            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            // Stack buffer that receives at most 64 native pointers, a limit enforced by the
            // length check above.
            WaitHandle.IntPtrBuffer64 handlebuf = new WaitHandle.IntPtrBuffer64();
            void** rhandles = (void**)&handlebuf;

            for (int i = 0; i < waitHandles.Length; i++)
            {
                WaitHandle wi = waitHandles[i];

                // A null element, or one whose native pointer is null (for example after Destroy),
                // raises ArgumentNullException.
                if (wi == null || wi.waitHandleInternal == null)
                    AppDomain.ThrowArgumentNullException();

                //check if the handle was passed in a duplicate
                int j;
                // Each handle is compared by reference with every earlier one, which is O(n²) for
                // n ≤ 64. For [a, b, a], the check at index 2 throws DuplicateWaitObjectException
                // before any wait.
                for (j = 0; j < i; j++)
                {
                    if (wi == waitHandles[j])
                        throw new DuplicateWaitObjectException();
                }

                *rhandles++ = wi.waitHandleInternal;
            }

            int exceptionCode = 0;
            // The copy loop advanced rhandles, so the buffer's start address is taken again here.
            bool result = WaitHandleInternal.WaitAll((void**)&handlebuf, waitHandles.Length, millisecondsTimeout, ref exceptionCode);
            if (exceptionCode != 0)
                ErrorHandler(exceptionCode);
            return result;
        }

        public static int WaitAny(WaitHandle[] waitHandles)
        {
            return WaitAny(waitHandles, -1);
        }

        unsafe public static int WaitAny(WaitHandle[] waitHandles, int millisecondsTimeout)
        {
            if (waitHandles == null || waitHandles.Length == 0)
                AppDomain.ThrowArgumentNullException();

            // the maximum number of waiters is limited to 64
            if (waitHandles.Length > 64)
                AppDomain.ThrowNotSupportedException();

            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            WaitHandle.IntPtrBuffer64 handlebuf = new WaitHandle.IntPtrBuffer64();
            void** rhandles = (void**)&handlebuf;
            // Copies each non-null handle's native pointer into the buffer in array order.
            for (int i = 0; i < waitHandles.Length; i++)
            {
                WaitHandle wi = waitHandles[i];
                if (wi == null)
                    AppDomain.ThrowArgumentNullException();
                *rhandles++ = wi.waitHandleInternal;
            }

            int result = 0;
            int exceptionCode = 0;
            bool fSignaled = WaitHandleInternal.WaitAny((void**)&handlebuf, waitHandles.Length, millisecondsTimeout, ref result, ref exceptionCode);

            // Code 0 returns the index the native call wrote into result, and code 21 returns
            // WaitTimeout (258). Any other code goes to ErrorHandler.
            switch (exceptionCode)
            {
                case 0:
                    // just work with result
                    break;

                case 21:    // WAIT_TIMEOUT
                    result = WaitHandle.WaitTimeout;
                    break;

                default:
                    WaitHandle.ErrorHandler(exceptionCode);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Two-handle form of WaitAny. It checks both handles for null and disposal before the wait
        /// and maps results the same way as WaitAny.
        /// </summary>
        unsafe internal static int WaitAny2(WaitHandle waitHandle1, WaitHandle waitHandle2, int millisecondsTimeout)
        {
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            if (waitHandle1 == null || waitHandle2 == null)
                AppDomain.ThrowArgumentNullException();

            if (waitHandle1.IsDisposed() || waitHandle2.IsDisposed())
                AppDomain.ThrowObjectDisposedException();

            WaitHandle.IntPtrBuffer64 handlebuf = new WaitHandle.IntPtrBuffer64();
            void** rhandles = (void**)&handlebuf;
            *rhandles = waitHandle1.waitHandleInternal;
            *(rhandles + 1) = waitHandle2.waitHandleInternal;

            int result = 0;
            int exceptionCode = 0;
            // Only the first two buffer slots are filled, and the count passed is 2.
            bool fSignaled = WaitHandleInternal.WaitAny((void**)&handlebuf, 2, millisecondsTimeout, ref result, ref exceptionCode);

            switch (exceptionCode)
            {
                case 0:
                    // just work with result
                    break;

                case 21:    // WAIT_TIMEOUT
                    result = WaitHandle.WaitTimeout;
                    break;

                default:
                    WaitHandle.ErrorHandler(exceptionCode);
                    break;
            }

            return result;
        }

        // Lock helpers

        unsafe internal bool EnterReadLock(int millisecondsTimeout, bool upgradable)
        {
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            if (m_isDisposed)
                AppDomain.ThrowObjectDisposedException();

            int exceptionCode = 0;
            // The upgradable flag is passed to the native read lock; ExitReadLock takes the same
            // flag.
            bool fSignaled = WaitHandleInternal.EnterReadLock(waitHandleInternal, millisecondsTimeout, ref exceptionCode, upgradable);
            if (0 != exceptionCode)
                ErrorHandler(exceptionCode);
            return fSignaled;
        }

        unsafe internal bool EnterWriteLock(int millisecondsTimeout)
        {
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            if (m_isDisposed)
                AppDomain.ThrowObjectDisposedException();

            int exceptionCode = 0;
            bool fSignaled = WaitHandleInternal.EnterWriteLock(waitHandleInternal, millisecondsTimeout, ref exceptionCode);
            if (0 != exceptionCode)
            {
                // For a handle of type 10, code 22 raises ApplicationException instead of the
                // LockRecursionException that ErrorHandler would throw for that code.
                if (exceptionCode == 22 && m_waitHandleType == 10) // EXCEPTION_LOCK_RECURSION
                    ThrowApplicationException();
                ErrorHandler(exceptionCode);
            }
            return fSignaled;
        }

        // Assume caller thread holds the read lock
        unsafe internal bool ExitReadLock(bool upgradable)
        {
            if (m_isDisposed)
                AppDomain.ThrowObjectDisposedException();
            // There is no timeout or error code here, and the native boolean result is returned as
            // it is.
            bool res = WaitHandleInternal.ExitReadLock(waitHandleInternal, upgradable);
            return res;
        }

        // Assume caller theread holds the write lock
        unsafe internal bool ExitWriteLock()
        {
            if (m_isDisposed)
                AppDomain.ThrowObjectDisposedException();
            bool res = WaitHandleInternal.ExitWriteLock(waitHandleInternal);
            return res;
        }

        // Semaphore helpers

        // Add count to semaphore
        unsafe internal bool Add(int addCount)
        {
            if (m_isDisposed)
                AppDomain.ThrowObjectDisposedException();
            // The native result is returned unchanged, and no error code is translated.
            return WaitHandleInternal.Add(waitHandleInternal, addCount);
        }

        // Add count to semaphore and return prev count
        unsafe internal bool Add2(int addCount, ref int prevCount)
        {
            if (m_isDisposed)
                AppDomain.ThrowObjectDisposedException();
            // prevCount receives the count reported by the native call.
            return WaitHandleInternal.Add2(waitHandleInternal, addCount, ref prevCount);
        }

        // Request current semaphore pending amount
        unsafe internal int PendingAmount() // applicable to semaphore only
        {
            int currentCount = 0; int pending = 0, max = 0;
            // Returns 0 when there is no native object instead of calling through a null pointer.
            // Only the pending value from GetState3 is used.
            if (null != waitHandleInternal)
                WaitHandleInternal.GetState3(waitHandleInternal, ref currentCount, ref pending, ref max);
            return pending;
        }

        // Request current event count
        unsafe internal int CurrentCount()  // applicable to EVENT only
        {
            int crnt = 0; void *p = null;
            // Only the first output of GetState1 is returned; the pointer output is discarded.
            WaitHandleInternal.GetState1(waitHandleInternal, ref crnt, ref p);
            return crnt;
        }

        // Error handlers

        internal static void ErrorHandler(int exccode)
        {
            // Maps native codes as follows: 1 gives OutOfMemoryException, 18 gives an abort or
            // interrupt exception through Thread.throwExceptionAfterWait, 6 gives
            // ArgumentNullException, 10 gives SynchronizationLockException, and 22 gives
            // LockRecursionException. Code 21 returns normally. Any other code, including 0,
            // reaches InvalidOperationException.
            if (exccode == 1)
                AppDomain.ThrowOutOfMemoryException();
            else if (exccode == 18)
                Thread.throwExceptionAfterWait();
            else if (exccode == 6)  // ERROR_INVALID_HANDLE
                AppDomain.ThrowArgumentNullException();
            else if (exccode == 10) // ERROR_BAD_ENVIRONMENT
                throw new SynchronizationLockException();
            else if (exccode == 21) // WAIT_TIMEOUT
                return;
            else if (exccode == 22)
                throw new LockRecursionException();

            AppDomain.ThrowInvalidOperationException();
        }


        internal static void ThrowWaitHandleCannotBeOpend()
        {
            throw new WaitHandleCannotBeOpenedException();
        }

        internal static void ThrowApplicationException()
        {
            throw new ApplicationException();
        }
    }

    namespace Tasks
    {
        public class ParallelOptions
        {
            private TaskScheduler _scheduler;
            private CancellationToken _cancellationToken;
            private int _maxDegreeOfParallelism;

            /// <summary>
            /// Defaults are the default scheduler, MaxDegreeOfParallelism -1 and
            /// CancellationToken.None. The setter rejects values of 0 or less, so -1 cannot be
            /// assigned back.
            /// </summary>
            public ParallelOptions()
            {
                _scheduler = TaskScheduler.Default;
                _maxDegreeOfParallelism = -1;
                _cancellationToken = CancellationToken.None;
            }

            public TaskScheduler TaskScheduler
            {
                get{ return _scheduler; }
                set{ _scheduler = value; }
            }

            public int MaxDegreeOfParallelism
            {
                get { return _maxDegreeOfParallelism; }
                set
                {
                    if(value <= 0)
                        AppDomain.ThrowArgumentOutOfRangeException();
                    
                    _maxDegreeOfParallelism = value;
                }
            }

            public CancellationToken CancellationToken
            {
                get { return _cancellationToken; }
                set { _cancellationToken = value; }
            }
        }

        public static class Parallel
        {
            /// <summary>
            /// Runs each non-null action in order on the calling thread and returns after all of
            /// them have completed; null entries are skipped.
            /// </summary>
            public static void Invoke(params Action[] actions)
            {
                if (actions == null)
                    AppDomain.ThrowArgumentNullException();

                for(int i = 0; i<actions.Length; i++)
                {
                    Action a = actions[i];
                    if((a != null))
                    {
                        WaitCallbackWrapper(a);
                    }
                }

            }

            /// <summary>
            /// Both arguments are null-checked, then the actions run through the single-argument
            /// overload; no option value is read.
            /// </summary>
            public static void Invoke(ParallelOptions parallelOptions, params Action[] actions)
            {
                if (actions == null)
                    AppDomain.ThrowArgumentNullException();

                if (parallelOptions == null)
                    AppDomain.ThrowArgumentNullException();

                Invoke(actions);
            }

            /// <summary>
            /// Takes object and casts it to Action, so a non-Action argument would throw
            /// InvalidCastException. Invoke passes only Actions.
            /// </summary>
            static void WaitCallbackWrapper(object actionTarget)
            {
                Action ta = (Action)actionTarget;
                ta();
            }
        }

        public abstract class TaskScheduler
        {
            /// <summary>
            /// Scheduler properties return fixed values: 0 for the concurrency level, 0 for Id and
            /// null for Current.
            /// </summary>
            public virtual int MaximumConcurrencyLevel { get { return 0; } }

            /// <summary>
            /// Each read constructs a new ThreadPoolTaskScheduler, so two reads never return the
            /// same instance.
            /// </summary>
            public static TaskScheduler Default { get { return new ThreadPoolTaskScheduler(); } }

            public static TaskScheduler Current { get { return null; } }

            public int Id { get { return 0; } }

            
        }

        internal sealed class ThreadPoolTaskScheduler : TaskScheduler
        {
            internal ThreadPoolTaskScheduler()
            {
                int id = Id;
            }
        }
    }
}

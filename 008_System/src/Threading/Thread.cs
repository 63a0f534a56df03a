/*
 * Wraps a native thread object. The constructor stores the start delegate, creates a manual-reset
 * terminate event and the native thread, and links the instance into a static singly linked list
 * headed by s_threadsHead. Start moves the managed marker from Unstarted to Running and hands off
 * to the native layer. StartBody runs the delegate, then sets the terminate event that Join waits
 * on and removes the thread from the list. The list head and every m_next link change only while
 * the global fast mutex keyed on the GC heap handle is held. Native state is masked before any
 * comparison, and the finalizer releases the native thread.
 */
using System.Runtime.CompilerServices;
using System.Globalization;

namespace System.Threading
{
    public sealed class Thread
    {
        // this is a list of all created Threads
        private static Thread s_threadsHead = null; // used by Monitor

        // we need to keep the name to be promised not to change once set
        private String m_name;
        /// <summary>
        /// Link to the next thread in the list; it is written only under the fast mutex, in Enchain
        /// and Unchain.
        /// </summary>
        private Thread m_next;

        /// <summary>
        /// Exactly one of m_start and m_startParam is set, depending on the constructor overload,
        /// and StartBody calls whichever is non-null.
        /// </summary>
        private ThreadStart m_start;
        private ParameterizedThreadStart m_startParam;

        /// <summary>
        /// Argument for m_startParam. Start(object) stores it before starting so that the body
        /// receives it.
        /// </summary>
        private object m_arg;
        /// <summary>
        /// Manual-reset and never reset in this class. Once StartBody sets it, every current and
        /// later Join returns.
        /// </summary>
        private ManualResetEvent m_terminateEvent;
        /// <summary>
        /// Native thread pointer. It is null until ThreadInternal.Create succeeds, and null again
        /// after the finalizer releases it.
        /// </summary>
        private unsafe void* m_threadInternal;
        /// <summary>
        /// Taken from ThreadInternal.GetHandle at creation; IsManagedThread searches the list for
        /// it.
        /// </summary>
        private int m_managedId;
        private bool m_isThreadPoolThread = false;
        /// <summary>
        /// Keeps the low nine bits (0x1FF) of the native state word and drops higher bits before
        /// any comparison.
        /// </summary>
        private const int ThreadStateMask = 511;

        /// <summary>
        /// Cache of the last native state read by the ThreadState getter.
        /// </summary>
        private int m_state = (int)ThreadState.Unstarted;
        /// <summary>
        /// Managed lifecycle marker kept apart from the native state. It is Unstarted until Start,
        /// Running after Start, and AbortRequested after Abort. Start, Join and IsAlive consult it.
        /// </summary>
        private int m_state2 = (int)ThreadState.Unstarted;
        private ThreadPriority m_prio = ThreadPriority.Normal;

        //! Thread constructors

        // Constructors are split based on signature to avoid ambiguities
        public Thread(ThreadStart start)
        {
            // A stack size of 0 is passed when the caller gives none; CreateInternal rejects only
            // negative sizes.
            CreateInternal(start, 0);
        }

        public Thread(ThreadStart start, int maxStackSize)
        {
            CreateInternal(start, maxStackSize);
        }

        public Thread(ParameterizedThreadStart start)
        {
            CreateInternal(start, 0);
        }

        public Thread(ParameterizedThreadStart start, int maxStackSize)
        {
            CreateInternal(start, maxStackSize);
        }

        /// <summary>
        /// Clearing the pointer after release keeps a second pass from releasing the native thread
        /// again.
        /// </summary>
        unsafe ~Thread()
        {
            if (null != m_threadInternal)
            {
                ThreadInternal.Release(m_threadInternal);
                m_threadInternal = null;
            }
        }

        //! Managed Thread properties  

        public ThreadPriority Priority
        {
            get
            {
                if (this == null)
                    AppDomain.ThrowNullReferenceException();

                return m_prio;
            }

            set
            {
                if (this == null)
                    AppDomain.ThrowNullReferenceException();

                // Priority can change only while the masked native state is below AbortRequested
                // and is not Stopped; otherwise ThreadStateException is thrown. For example, a
                // finished thread reports Stopped and rejects the change.
                int state = ThreadStateInternal();

                if (state < (int)ThreadState.AbortRequested && state != (int)ThreadState.Stopped)
                {
                    SetPriority((int)value);
                }
                else
                {
                    throwThreadStateException();
                }
            }
        }

        // caller should be a thread holder, so this assume that priority are valid
        unsafe internal void SetPriority(int prio)
        {
            // m_prio holds whatever the native call returns, which may differ from prio.
            m_prio = (ThreadPriority)ThreadInternal.SetPriority(m_threadInternal, prio);
        }

        public ThreadState ThreadState
        {
            get
            {
                if (this == null)
                    AppDomain.ThrowNullReferenceException();

                // The m_state cache is refreshed on every read, with the value already masked by
                // ThreadStateInternal.
                m_state = ThreadStateInternal();
                return (ThreadState)m_state;
            }
        }

        public String Name
        {
            get
            {
                if (this == null)
                    AppDomain.ThrowNullReferenceException();

                return m_name;
            }

            set
            {
                if (this == null)
                    AppDomain.ThrowNullReferenceException();

                // semantic check to only allow name to be set once
                if (value == null)
                    AppDomain.ThrowArgumentNullException();

                // Set-once rule. CreateInternal starts the name as "", so the first assignment
                // succeeds and any later one throws InvalidOperationException. Assigning "" leaves
                // the name settable, because only a non-empty name blocks a change.
                if (!String.IsNullOrEmpty(m_name))
                    AppDomain.ThrowInvalidOperationException();

                m_name = value;
            }
        }

        public int ManagedThreadId
        {
            get
            {
                if (this == null)
                    AppDomain.ThrowNullReferenceException();

                return m_managedId;
            }
        }

        public System.Globalization.CultureInfo CurrentCulture
        {
            [Eclr.Internal.SkipLocalRoot]
            get
            {
                // Both accessors forward to CultureInfo.CurrentCulture instead of storing a
                // culture on this instance; only the setter rejects null.
                return CultureInfo.CurrentCulture;
            }
            set
            {
                if (value == null)
                    AppDomain.ThrowArgumentNullException();

                CultureInfo.CurrentCulture = value;
            }
        }

        public static Thread CurrentThread
        {
            get
            {
                Thread t = (Thread)ThreadInternal.GetCurrentThread();
                return t;
            }
        }

        internal static int CurrentThreadId
        {
            get
            {
                return ThreadInternal.GetCurrentThreadHandle();
            }
        }

        public bool IsThreadPoolThread
        {
            get
            {
                return (this != null && m_isThreadPoolThread);
            }
        }

        /// <summary>
        /// Sets the flag read by IsThreadPoolThread; no member here clears it again.
        /// </summary>
        internal void SetThreadPoolThread()
        {
            m_isThreadPoolThread = true;
        }

        public bool IsAlive
        {
            get
            {
                if (this == null)
                    AppDomain.ThrowNullReferenceException();

                // Both checks must pass. The managed marker must say Running, so unstarted or
                // abort-requested threads are never alive. The native state must also be below
                // AbortRequested and not Stopped.
                if (m_state2 == (int)ThreadState.Running)
                {
                    int state = (int)ThreadState;

                    if (state < (int)ThreadState.AbortRequested && state != (int)ThreadState.Stopped)
                        return true;
                }

                return false;
            }
        }

        //! Thread control functions

        public unsafe void Start()
        {
            if (this == null)
                AppDomain.ThrowNullReferenceException();

            // Allows one start only. The first call switches m_state2 to Running before the native
            // start, so a second call throws ThreadStateException.
            if (m_state2 != (int)ThreadState.Unstarted)
                throwThreadStateException();

            m_state2 = (int)ThreadState.Running;

            ThreadInternal.Start(m_threadInternal);
        }

        // overload thread start
        public void Start(object parameter)
        {
            if (this == null)
                AppDomain.ThrowNullReferenceException();

            // this method is valid only if the ctor takes ParameterizedThreadStart
            if (m_startParam == null)
                throw new InvalidOperationException();

            // The argument is stored before Start so that StartBody passes it to m_startParam. A
            // thread built with a ThreadStart delegate was rejected above.
            m_arg = parameter;
            Start();
        }

        public void Join()
        {
            if (this == null)
                AppDomain.ThrowNullReferenceException();

            // Joining before Start throws ThreadStateException instead of waiting on the terminate
            // event.
            if (m_state2 == (int)ThreadState.Unstarted)
                throwThreadStateException();

            // Blocks until StartBody's finally block sets the terminate event. Because the event
            // is manual-reset, joining a thread that has already finished returns at once.
            m_terminateEvent.WaitOne();
        }

        public bool Join(int millisecondsTimeout)
        {
            if (this == null)
                AppDomain.ThrowNullReferenceException();

            if (m_state2 == (int)ThreadState.Unstarted)
                throwThreadStateException();

            // Returns false if the timeout elapses first. A timeout of -1 waits indefinitely, and
            // values below -1 are rejected by WaitOne.
            return m_terminateEvent.WaitOne(millisecondsTimeout);
        }

        public bool Join(TimeSpan timeout)
        {
            long tm = timeout.TotalMillisecondsAsLong;
            // Both bounds are checked. A 2-second span gives 2000, while more than Int32.MaxValue
            // milliseconds or less than -1 throws.
            if (tm > Int32.MaxValue || tm < -1)
                AppDomain.ThrowArgumentOutOfRangeException();
            return Join((int)tm);
        }

        public unsafe void Interrupt()
        {
            if (this == null)
                AppDomain.ThrowNullReferenceException();

            ThreadInternal.Interrupt(m_threadInternal);
        }

        public unsafe void Abort()
        {
            if (this == null)
                AppDomain.ThrowNullReferenceException();

            // AbortRequested is marked first, so IsAlive returns false. The thread is then
            // unlinked, so IsManagedThread no longer finds its id, and only after that does the
            // native abort run.
            m_state2 = (int)ThreadState.AbortRequested;

            Unchain();

            ThreadInternal.Abort(m_threadInternal);
        }

        /// <summary>
        /// A true result from ThreadInternal.Sleep is turned into ThreadAbortException or
        /// ThreadInterruptedException by throwExceptionAfterWait.
        /// </summary>
        public static void Sleep(int ms)
        {
            // call ThreadInternal directly to prevent full thread check
            if (ThreadInternal.Sleep(ms))
                throwExceptionAfterWait();
        }

        public static void Sleep(TimeSpan timeout)
        {
            long ticks = timeout.Ticks;
            // Spans from 0 to 9999 ticks, each tick 100 ns, use nanosecond sleep; for example,
            // 5000 ticks become 500000 ns. Longer or negative spans fall through to millisecond
            // sleep, where -1 is the only accepted negative value.
            if (ticks >= 0 && ticks < 10000)
            {
                ThreadInternal.NanoSleep((int)ticks * 100);
                return;
            }

            // other wise sleep for millisecond resolution
            long tm = timeout.TotalMillisecondsAsLong;
            if (tm > Int32.MaxValue || tm < -1)
                AppDomain.ThrowArgumentOutOfRangeException();
            Thread.Sleep((int)tm);
        }

        public static void MemoryBarrier()
        {
        }

        public static void SpinWait(int iterations)
        {
            // Busy-waits by counting iterations down to zero in an empty loop. Zero or negative
            // counts return at once.
            if (iterations < 0)
                return;
            for (; iterations > 0; iterations--)
                ;
        }

        public static bool Yield()
        {
            // Sleeps for zero milliseconds and always reports false.
            Thread.Sleep(0);
            return false;
        }

        // Check is a particular managed thread ID points to a valid managed Thread
        unsafe internal static bool IsManagedThread(int managedId)
        {
            bool flag = false;
            void* gcHeap = AppDomain.GCHeapHandle;
            // The walk holds the same fast mutex as Enchain and Unchain, so no link changes during
            // it.
            MonitorInternal.FastMutexEnter(gcHeap);

            /////////////////////////////////////////////////
            // begin mutation
            for (Thread t = s_threadsHead; null != t; t = t.m_next)
                if (t.m_managedId == managedId)
                {
                    flag = true;
                    break;
                }
            // end mutation
            /////////////////////////////////////////////////

            MonitorInternal.FastMutexLeave(gcHeap);
            return flag;
        }

        unsafe private void CreateInternal(object start, int maxStackSize)
        {
            // Arguments are validated before any state is set. A null delegate gives
            // ArgumentNullException, and a negative stack size gives ArgumentOutOfRangeException.
            if (start == null)
                throw new ArgumentNullException();

            if (maxStackSize < 0)
                throw new ArgumentOutOfRangeException();

            // The delegate kind decides which field is set, and so which delegate StartBody later
            // invokes. The object parameter lets all four constructors share this path.
            if (start is ThreadStart)
                m_start = (ThreadStart)start;
            else if (start is ParameterizedThreadStart)
                m_startParam = (ParameterizedThreadStart)start;
            else
                AppDomain.ThrowInvalidOperationException();

            StartBody();

            m_terminateEvent = new ManualResetEvent(false);

            // This instance, the delegate and the stack size (0 when unspecified) are handed to
            // the native layer together.
            m_threadInternal = ThreadInternal.Create(this, start, maxStackSize);
            if (null == m_threadInternal)
            {
                // If the internal thread allocation failed, suppresss finalization, and throw
                GC.SuppressFinalize(this);
                throw new NotSupportedException();
            }

            // Starts empty so that the Name setter's set-once check lets the first assignment
            // through.
            m_name = "";           // '' - not mutable from outside
            m_managedId = ThreadInternal.GetHandle(m_threadInternal);
            // The thread is linked into the list only after the native thread and its id exist, so
            // IsManagedThread never sees a half-built entry.
            Enchain();
        }

        unsafe void StartBody()
        {
            // m_threadInternal may be null only in object, which serves as default one
            if (!(null == m_threadInternal))
            {
                try
                {
                    // Invokes whichever delegate the constructor stored. m_arg is null unless
                    // Start(object) supplied it.
                    if (null != m_start)
                        m_start();
                    else
                        m_startParam(m_arg);
                }
                finally
                {
                    // Because this runs in finally, Join wakes and the list entry is removed even
                    // when the delegate throws.
                    m_terminateEvent.Set();
                    Unchain(); // this is not guaranteed to work if there are not enough resources to complete
                }
            }
        }

        unsafe private void Enchain()
        {
            void* gcHeap = AppDomain.GCHeapHandle;
            MonitorInternal.FastMutexEnter(gcHeap);
            // Pushes onto the front of the list in constant time, so the list runs newest first.
            m_next = s_threadsHead;
            s_threadsHead = this;
            MonitorInternal.FastMutexLeave(gcHeap);
        }

        unsafe private bool Unchain()
        {
            object self = this;
            void* gcHeap = AppDomain.GCHeapHandle;
            MonitorInternal.FastMutexEnter(gcHeap);
            Thread t = s_threadsHead;
            Thread prev = t;

            /////////////////////////////////////////////////
            // begin mutation
            while (null != t)
            {
                // Threads are compared by reference, and prev equals t only on the first step,
                // which identifies the head. For list C→B→A, removing B sets C.m_next to A, and
                // removing C moves the head to B. A thread not found leaves the list unchanged.
                if (t == this)
                {
                    if (this != prev)
                        prev.m_next = this.m_next;        // remove from chain but not first
                    else
                        s_threadsHead = this.m_next;    // remove first item
                    break;
                }
                prev = t;
                t = t.m_next;
            }
            // end mutation
            /////////////////////////////////////////////////

            MonitorInternal.FastMutexLeave(gcHeap);
            if (self == this) return true;  // success
            return false;                   // fail
        }

        unsafe private int ThreadStateInternal()
        {
            // Only the bits in ThreadStateMask survive, so Priority, ThreadState and IsAlive all
            // compare against the masked value.
            int state = ThreadInternal.GetState(m_threadInternal) & ThreadStateMask;

            return state;
        }

        static void throwThreadStateException()
        {
            throw new ThreadStateException();
        }

        internal static void throwExceptionAfterWait()
        {
            // Abort takes precedence. An aborted current thread gets ThreadAbortException, and any
            // other caller gets ThreadInterruptedException.
            if (ThreadInternal.IsCurrentThreadAborted())
                AppDomain.ThrowThreadAbortException();

            AppDomain.ThrowThreadInterruptedException();
        }

        // for debug purposes only!! - keep it here
        unsafe private static void PrintThreadListNames()
        {
            Thread currentThread = (Thread)ThreadInternal.GetCurrentThread();

            for (Thread t = s_threadsHead; null != t; t = t.m_next)
            {
                // The native pointers are printed as eight hex digits next to each name.
                uint threadPtr = (uint)t.m_threadInternal;
                Console.WriteLine("ThreadList: name={0}, ThreadID={1:X8}, CurrentThreadID={2:X8}",
                                    t.Name, threadPtr, (uint)currentThread.m_threadInternal);
            }
        }
    }
}

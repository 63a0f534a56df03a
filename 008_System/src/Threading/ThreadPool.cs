using System;
using System.Runtime.ConstrainedExecution;
using Eclr.Internal;

using Eclr.Internal.Extensions;

namespace System.Threading
{
 /// <summary>
 /// A managed thread pool. Use to execute your jobs in a background thread.
 /// </summary>
 /// <remarks>
 /// The class uses 2 times of the amount of detected processors, but at least 8, to determine
 /// the maximum amount of worker threads. The current amount of worker threads 
 /// in the pool can range between a minimum amount of worker threads (which is by default 
 /// the amount of processors in the system) and the maximum amount of worker threads.
 ///
 /// The ThreadPool contains a job queue. The jobs in the  queue are inserted
 /// through the QueueUserWorkItem method. When a worker thread is available (either 
 /// already or after it is initialized) it reads from the queue. When the job queue 
 /// is empty the worker thread waits for new jobs.
 ///
 /// When a new job is inserted in the queue, a free thread of the pool 
 /// is set to run. After these threads finished their work, the are idle until new jobs 
 /// are available or the idle threshold is exceeded. If so the thread will be
 /// disposed.
 ///
 /// When a new job is inserted and no free worker threads are available new
 /// worker threads will be initialized. The amount of worker Threads can grow up
 /// to the maximum amount of worker threads. When a new job is scheduled and 
 /// no free thread is available and the maximum amount is reached, the job will 
 /// queued until one thread is available again.
 /// 
 /// The thread pool also detects inactive application domains. When a thread is dead, the thread 
 /// will be disposed.
 /// </remarks>
 public static class ThreadPool
 {
  // --- Types ------------------------------------------------------------

  // A specialized job queue that keeps the callbacks and states in ring buffers.
  internal class JobQueue
  {
   #region Data members

   /// <summary>
   /// Parallel ring buffers: slot i of callbacks pairs with slot i of states; first is the oldest
   /// item, end the next free slot.
   /// </summary>
   private WaitCallback[] callbacks;
   private object[] states;
   private unsafe void* m_fastMutex;
   private int first;
   private int end;
   private int count;

   #endregion Data members

   // ----------------------------------------------------------------------

   #region Constructors

   /// <summary>
   /// Initializes a new instance of the <see cref="ThreadPool.JobQueue"/> class.
   /// </summary>
   unsafe internal JobQueue(int capacity)
   {
    this.states = new object[capacity];
    this.callbacks = new WaitCallback[capacity];
    m_fastMutex = MonitorInternal.MutexCreate();

    if (m_fastMutex == null)
    {
     // The queue cannot work without its native mutex, so construction fails with NotSupported.
     AppDomain.ThrowNotSupportedException();
    }
    this.first = 0;
    this.end = 0;
    this.count = 0;
   }

   #endregion Constructors

   // ----------------------------------------------------------------------

   #region Properties

   /// <summary>
   /// Gets the count.
   /// </summary>
   internal int Count
   {
    get
    {
     return this.count;
    }
   }

   #endregion Properties

   // ----------------------------------------------------------------------

   #region Methods

   /// <summary>
   /// Dequeues the specified callback.
   /// </summary>
   /// <param name="callback">The callback.</param>
   /// <param name="state">The state.</param>
   [Eclr.Internal.SkipBoundaryCheck]
   internal void Dequeue(out WaitCallback callback, out object state)
   {
    if (this.count > 0)
    {
     state = this.states[this.first];
     callback = this.callbacks[this.first];
     // Cleared slots drop their references so finished jobs' states can be collected.
     this.states[this.first] = null;
     this.callbacks[this.first] = null;
     // Wraps around: with capacity 8 and first 7, the next first is 0.
     this.first = (this.first + 1) % this.states.Length;
     this.count--;
    }
    else
    {
     state = null;
     callback = null;
    }
   }

   /// <summary>
   /// Enqueues the specified callback.
   /// </summary>
   /// <param name="callback">The callback.</param>
   /// <param name="state">The state.</param>
   [Eclr.Internal.SkipBoundaryCheck]
   internal void Enqueue(WaitCallback callback, object state)
   {
    // Grows only when full, so first equals end only when the queue is empty or full.
    if (this.states.Length <= this.count)
    {
     this.IncreaseCapacity();
    }
    this.states[this.end] = state;
    this.callbacks[this.end] = callback;
    this.end = (this.end + 1) % this.states.Length;
    count++;
   }

   /// <summary>
   /// Increases the capacity.
   /// </summary>
   private void IncreaseCapacity()
   {
    // Doubles the capacity, or starts at 4 when the buffers are empty; for example 32 becomes 64.
    int newCapacity = 4;
    int old = this.states.Length;
    if (old > 0)
    {
     newCapacity = old * 2;
    }

    object[] newStates = new object[newCapacity];
    WaitCallback[] newCallback = new WaitCallback[newCapacity];
    if (this.count > 0)
    {
     // When the buffers are full, first equals end, so the wrapped branch copies both halves.
     if (this.first < this.end)
     {
      Copy(states, this.first, newStates, 0, this.count);
      Copy(callbacks, this.first, newCallback, 0, this.count);
     }
     else
     {
      // Wrapped case, for example old 8, first 6, end 6: copies slots 6..7 to 0..1, then slots
      // 0..5 to 2..7.
      Copy(states, this.first, newStates, 0, old - this.first);
      Copy(states, 0, newStates, old - this.first, this.end);
      Copy(callbacks, this.first, newCallback, 0, old - this.first);
      Copy(callbacks, 0, newCallback, old - this.first, this.end);
     }
    }
    this.states = newStates;
    this.callbacks = newCallback;
    this.first = 0;
    // After copying the items are contiguous from 0, so end is the count.
    this.end = this.count;
   }

   /// <summary>
   /// Copies the specified src.
   /// </summary>
   /// <param name="src">The src.</param>
   /// <param name="srcIndex">Index of the src.</param>
   /// <param name="dst">The DST.</param>
   /// <param name="dstIndex">Index of the DST.</param>
   /// <param name="length">The length.</param>
   unsafe private static void Copy(Array src, int srcIndex, Array dst, int dstIndex, int length)
   {
    // Raw copy of reference slots; this bypasses array covariance and type checks, so source and
    // destination element types must match.
    int objectSize = Object.GetObjectSize();
    byte* dstptr = dst.Begin() + (objectSize * dstIndex);
    byte* srcptr = src.Begin() + (objectSize * srcIndex);
    GCInternal.memcpy(dstptr, srcptr, (uint)(length * objectSize));
   }

   /// <summary>
   /// Mutexes the enter.
   /// </summary>
   unsafe internal void MutexEnter()
   {
    MonitorInternal.MutexEnter(m_fastMutex);
   }

   /// <summary>
   /// Mutexes the leave.
   /// </summary>
   unsafe internal void MutexLeave()
   {
    MonitorInternal.MutexLeave(m_fastMutex);
   }

   #endregion Methods

   #region Finalize

   /// <summary>
   /// Finalize <see cref="JobQueue"/> class
   /// </summary>
   unsafe ~JobQueue()
   {
    if (m_fastMutex != null)
    {
     // The native mutex has no other release path, so only finalization destroys it.
     MonitorInternal.MutexDestroy(m_fastMutex);
     m_fastMutex = null;
    }
   }

   #endregion Finalize
  }

  // ----------------------------------------------------------------------

  // Encapsulation of one worker thread. 
  internal class WorkerThread
  {
   #region Methods

   /// <summary>
   /// Sets the worker timeout.
   /// </summary>
   /// <param name="id">The id.</param>
   internal void SetWorkerTimeout(int id)
   {
    // Slots below the minimum wait forever; with maximum 8, slot 5 gets 300 ms added to its
    // timeout, and slot 7 gets 100.
    if (id < ThreadPool.minThreadCount)
    {
     // minimum amount of threads never times out
     this.m_timeout = -1;
    }
    else
    {
     // the timeout shrinks by 100 ms for each higher slot
     int workerThread = (int)ThreadPool.maxThreadCount;
     if (workerThread > id)
     {
      this.m_timeout += ((int)ThreadPool.maxThreadCount - id) * 100;
     }
    }
   }

   /// <summary>
   /// Determines whether [is working].
   /// </summary>
   /// <returns>
   /// 	<c>true</c> if [is working]; otherwise, <c>false</c>.
   /// </returns>
   internal bool IsWorking()
   {
    return this.m_working;
   }

   /// <summary>
   /// Starts this instance.
   /// </summary>
   internal void Start()
   {
    m_working = true;
    // The auto-reset event wakes exactly one wait in Work; the working flag is set first so the
    // pool does not pick this worker again.
    startEvent.SetUnchecked();
   }

   /// <summary>
   /// Determines whether this instance is disposed.
   /// </summary>
   /// <returns>
   /// 	<c>true</c> if this instance is disposed; otherwise, <c>false</c>.
   /// </returns>
   internal bool IsDisposed()
   {
    return this.m_disposed;
   }

   /// <summary>
   /// Disposes the specified set.
   /// </summary>
   /// <param name="set">if set to <c>true</c> [set].</param>
   internal void Dispose(bool set)
   {
    this.m_disposed = true;
    if (set == true)
    {
     // Interrupting the event wakes a worker blocked on an infinite wait so it can see the
     // disposed flag.
     this.startEvent.Interrupt();
    }
   }

   /// <summary>
   /// Determines whether [is DCG disposed].
   /// </summary>
   /// <returns>
   /// 	<c>true</c> if [is DCG disposed]; otherwise, <c>false</c>.
   /// </returns>
   unsafe internal bool IsDcgDisposed()
   {
    // A worker whose domain handle no longer matches the current domain is treated as dead and
    // marked disposed.
    if (!this.m_disposed && (int)AppDomain.AppDomainHandle != this.m_domainHandle)
    {
     this.m_disposed = true;
    }

    return m_disposed;
   }

   // Executes all remaining jobs
   private void ExecuteJobs()
   {
    m_working = true;
    while (true)
    {
     ThreadPool.jobQueue.MutexEnter();

     WaitCallback callback = null;
     object state = null;
     ThreadPool.jobQueue.Dequeue(out callback, out state);
     // The shared count is refreshed under the queue mutex so it matches the queue after each
     // dequeue.
     ThreadPool.jobQueueCount = (int)ThreadPool.jobQueue.Count;
     // Cleared under the queue mutex, so a producer that enqueues after this sees the worker idle.
     if (callback == null)
     {
      m_working = false;
     }

     ThreadPool.jobQueue.MutexLeave();

     // An empty queue ends the batch; the worker then returns to waiting on its start event.
     if (callback == null)
     {
      break;
     }

     try
     {
      callback(state);
      // Restores normal priority after each job, in case the job changed it.
      this.workerThread.SetPriority((int)ThreadPriority.Normal);
     }
     catch (Exception) { }
    }

    m_working = false;
   }

   /// <summary>
   /// Works this instance.
   /// </summary>
   private void Work()
   {
    this.StartWork();

    // Worker thread main loop.
    try
    {
     while (!m_disposed)
     {
      int exccode = 0;
      // Workers in slots below the minimum wait with -1, so they never time out.
      bool nomimeout = this.startEvent.WaitOneUnchecked(this.m_timeout, ref exccode);

      if (nomimeout)
      {
       this.ExecuteJobs();
      }
      else
      {
       // Checking for why the WaitOne returns
       if (exccode == 21)
       {
        ThreadPool.EnsureMinThreads(this);
       }
       else
       {
        this.m_disposed = true;
       }
      }
     }
    }
    finally
    {
     // Set again in finally so an exception in the loop still leaves the worker marked dead before
     // the count drops.
     this.m_disposed = true;

     this.StopWork();
    }
   }

   /// <summary>
   /// Starts the work.
   /// </summary>
   private void StartWork()
   {
    // The live-thread count is changed atomically because workers start and stop concurrently.
    Interlocked.Increment(ref ThreadPool.curThreadCount);
   }

   /// <summary>
   /// Stops the work.
   /// </summary>
   private void StopWork()
   {
    Interlocked.Decrement(ref ThreadPool.curThreadCount);
   }

   #endregion Methods

   #region Data members

   private Thread workerThread;

   private AutoResetEvent startEvent;

   private int m_domainHandle;

   private int m_timeout;

   private bool m_disposed;

   private bool m_working;

   #endregion Data members
  }
  #region Data members

  /// <summary>
  /// Created lazily by EnsureStarted, with one slot per allowed worker; a null slot is free.
  /// </summary>
  private static WorkerThread[] workerThreadPool = null;
  private static JobQueue jobQueue = null;

  private static object syncRoot = null;

  private static int minThreadCount;
  private static int maxThreadCount;
  private static int curThreadCount;
  private static int jobQueueCount;

  #endregion Data members

  // ----------------------------------------------------------------------
  #region Constructors

  /// <summary>
  /// Initializes the <see cref="ThreadPool"/> class.
  /// </summary>
  static ThreadPool()
  {
   // min threads as result of getprocessorcount
   ThreadPool.minThreadCount = EnvironmentInternal.GetProcessorCount();
   // Guards against a processor count of zero or less, so the minimum is at least 1.
   if (minThreadCount < 1)
   {
    minThreadCount = 1;
   }
   // two times the number of processors, but at least 8
   if (ThreadPool.minThreadCount < 8)
   {
    maxThreadCount = 8;
   }
   else
   {
    maxThreadCount = 2 * ThreadPool.minThreadCount;
   }

   syncRoot = new object();
  }

  #endregion Constructors

  // ----------------------------------------------------------------------
  #region MaxThreads

  /// <summary>
  /// Returns the maximum number of threads that the thread pool creates on demand.
  /// </summary>
  /// <param name="workerThreads">When this method returns, contains the maximum number of threads that the thread pool creates on demand.</param>
  /// <param name="completionPortThreads">
  /// This parameter is not used.
  /// </param>
  public static void GetMaxThreads(out int workerThreads, out int completionPortThreads)
  {
   completionPortThreads = 0;
   workerThreads = ThreadPool.maxThreadCount;
  }

  /// <summary>
  /// Gets max threads.
  /// </summary>
  internal static int MaxThreads
  {
   get
   {
    return ThreadPool.maxThreadCount;
   }
  }

  #endregion MaxThreads

  // ----------------------------------------------------------------------
  #region MinThreads

  /// <summary>
  /// Returns the number of requests to the thread pool that can be active concurrently. All thread pool requests above that number remain queued until thread pool threads become available.
  /// </summary>
  /// <param name="workerThreads">When this method returns, contains the minimum number of thread pool threads.</param>
  /// <param name="completionPortThreads">
  /// This parameter is not used.
  /// </param>
  public static void GetMinThreads(out int workerThreads, out int completionPortThreads)
  {
   completionPortThreads = 0;
   workerThreads = ThreadPool.minThreadCount;
  }

  #endregion MinThreads

  // ----------------------------------------------------------------------
  #region AvailableThreads
  /// <summary>
  /// Returns the number of thread pool threads that are currently available in the thread pool.
  /// </summary>
  /// <param name="workerThreads">When this method returns, contains the number of available thread pool threads.</param>
  /// <param name="completionPortThreads">
  /// This parameter is not used.
  /// </param>
  public static void GetAvailableThreads(out int workerThreads, out int completionPortThreads)
  {
   completionPortThreads = 0;
   lock (ThreadPool.syncRoot)
   {
    int curWorkerThreads = 0;
    if (workerThreadPool != null)
    {
     // Counts busy workers over the first maxThreadCount slots; idle and empty slots both count as
     // available.
     for (int i = 0; i < (int)ThreadPool.maxThreadCount; i++)
     {
      if (workerThreadPool[i] != null)
      {
       if (workerThreadPool[i].IsWorking() == true)
       {
        curWorkerThreads++;
       }
      }
     }
    }
    workerThreads = (int)ThreadPool.maxThreadCount - curWorkerThreads;
   }
  }
  #endregion AvailableThreads

  // ----------------------------------------------------------------------
  #region SetMaxThreads

  /// <summary>
  /// Sets the number of requests to the thread pool that can be active concurrently. All requests above that number remain queued until thread pool threads become available.
  /// </summary>
  /// <param name="workerThreads">The number of thread pool threads.</param>
  /// <param name="completionPortThreads">
  /// This parameter is not used.
  /// </param>
  /// <returns></returns>
  public static bool SetMaxThreads(int workerThreads, int completionPortThreads)
  {
   if (completionPortThreads != 0)
   {
    AppDomain.ThrowNotSupportedException();
   }
   // Upper limit of 256 worker slots.
   if (workerThreads > 256)
   {
    // cannot exceeds fixed amount of worker jobs
    return false;
   }
   // The maximum may never fall below the current minimum.
   if (workerThreads < ThreadPool.minThreadCount)
   {
    return false;
   }
   lock (syncRoot)
   {
    if (workerThreadPool != null)
    {
     // Shrinking inside the existing array: workers in slots past the new maximum are interrupted
     // and their slots cleared.
     if (workerThreads <= ThreadPool.workerThreadPool.Length)
     {
      // just free the no more needed jobs
      ThreadPool.maxThreadCount = workerThreads;
      for (int i = ThreadPool.maxThreadCount; i < ThreadPool.workerThreadPool.Length; i++)
      {
       if (ThreadPool.workerThreadPool[i] != null)
       {
        ThreadPool.workerThreadPool[i].Dispose(true);
        ThreadPool.workerThreadPool[i] = null;
       }
      }
     }
    }
    else
    {
     ThreadPool.maxThreadCount = workerThreads;
    }
   }
   // Reached only when the array exists and is too small, because both branches above set
   // maxThreadCount to workerThreads.
   if (workerThreads != ThreadPool.maxThreadCount)
   {
    // allocate new thread pool (workerThreads is the new length for the new workerThreadPool)
    WorkerThread[] newPool = new WorkerThread[workerThreads];
    lock (ThreadPool.syncRoot)
    {
     if (workerThreads > ThreadPool.workerThreadPool.Length)
     {
      for (int i = 0; i < ThreadPool.workerThreadPool.Length; i++)
      {
       // Existing workers keep their slot indexes, so their timeouts remain valid.
       newPool[i] = ThreadPool.workerThreadPool[i];
      }
      ThreadPool.workerThreadPool = newPool;
      ThreadPool.maxThreadCount = workerThreads;
     }
     else
     {
      ThreadPool.maxThreadCount = workerThreads;
      for (int i = ThreadPool.maxThreadCount; i < ThreadPool.workerThreadPool.Length; i++)
      {
       if (ThreadPool.workerThreadPool[i] != null)
       {
        ThreadPool.workerThreadPool[i].Dispose(true);
        ThreadPool.workerThreadPool[i] = null;
       }
      }
     }
    }
   }
   return true;
  }

  #endregion SetMaxThreads

  // ----------------------------------------------------------------------
  #region SetMinThreads

  /// <summary>
  /// Sets the minimum number of threads the thread pool creates on demand.
  /// </summary>
  /// <param name="workerThreads">The minimum number of thread pool threads.</param>
  /// <param name="completionPortThreads">
  /// This parameter is not used.
  /// </param>
  /// <returns></returns>
  public static bool SetMinThreads(int workerThreads, int completionPortThreads)
  {
   if (completionPortThreads != 0)
   {
    AppDomain.ThrowNotSupportedException();
   }
   // The minimum must be between 0 and the current maximum; the value applies to timeouts of
   // workers added later.
   if (workerThreads < 0 || workerThreads > ThreadPool.maxThreadCount)
   {
    return false;
   }
   ThreadPool.minThreadCount = workerThreads;
   return true;
  }

  #endregion SetMinThreads

  // ----------------------------------------------------------------------
  #region QueueUserWorkItem

  /// <summary>
  /// Queues a user work item.
  /// </summary>
  /// <param name="callBack">Work item.</param>
  /// <returns>
  /// True if the user work item was queued otherwise False.
  /// </returns>
  public static bool QueueUserWorkItem(WaitCallback callBack)
  {
   return ThreadPool.QueueUserWorkItem(callBack, null);
  }

  /// <summary>
  /// Queues a user work item.
  /// </summary>
  /// <param name="callback">Work item.</param>
  /// <param name="state">State.</param>
  /// <returns>
  /// True if the user work item was queued otherwise False.
  /// </returns>
  public static bool QueueUserWorkItem(WaitCallback callback, object state)
  {
   if (callback == null)
   {
    AppDomain.ThrowArgumentNullException();
   }
   // Pool use is rejected outside the primary application domain.
   if (!AppDomain.IsPrimaryDomain(syncRoot))
   {
    AppDomain.ThrowNotSupportedException();
   }
   if (ThreadPool.jobQueue == null)
   {
    EnsureStarted();
   }
   // Always returns true; failures surface as exceptions.
   StartWorkerThread3(callback, state);
   return true;
  }

  #endregion QueueUserWorkItem

  // ----------------------------------------------------------------------
  #region Methods

  /// <summary>
  /// Ensures the started.
  /// </summary>
  private static void EnsureStarted()
  {
   if (ThreadPool.jobQueue == null)
   {
    // create thread pool with work item array size 4 times max thread count
    JobQueue newQueue = new JobQueue(ThreadPool.maxThreadCount * 4);
    WorkerThread[] newPool = new WorkerThread[ThreadPool.maxThreadCount];
    lock (syncRoot)
    {
     // Checked again under the lock so racing callers create the pool only once; the loser's
     // arrays are discarded.
     if (ThreadPool.jobQueue == null)
     {
      ThreadPool.jobQueue = newQueue;
      ThreadPool.workerThreadPool = newPool;
     }
    }
   }
  }

  /// <summary>
  /// Ensures the min threads.
  /// </summary>
  /// <param name="workerThread">The worker thread.</param>
  private static void EnsureMinThreads(ThreadPool.WorkerThread workerThread)
  {
   int aliveThreads = 0;
   lock (syncRoot)
   {
    // A worker that took a job since its timeout stays alive.
    if (workerThread.IsWorking() == false)
    {
     for (int i = 0; i < maxThreadCount; i++)
     {
      // if non null and not disposed, count the thread as alive thread
      ThreadPool.WorkerThread worker = ThreadPool.workerThreadPool[i] as ThreadPool.WorkerThread;
      if (worker != null && worker.IsDisposed() == false)
      {
       aliveThreads++;
      }
     }
     // A timed-out worker retires only while more than the minimum are alive; for example, with 5
     // alive and a minimum of 4 it leaves.
     if (aliveThreads > (int)ThreadPool.minThreadCount)
     {
      // no more jobs - get back 
      workerThread.Dispose(false);
      for (int i = 0; i < maxThreadCount; i++)
      {
       if (ThreadPool.workerThreadPool[i] == workerThread)
       {
        ThreadPool.workerThreadPool[i] = null;
       }
      }
     }
    }
   }
  }

  /// <summary>
  /// Starts the worker thread3.
  /// </summary>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  private static void StartWorkerThread3(WaitCallback callback, object state)
  {
   bool freeThreadFound = false;
   int liveThreads = 0;
   lock (ThreadPool.syncRoot)
   {
    for (int i = 0; i < maxThreadCount; i++)
    {
     if (ThreadPool.workerThreadPool[i] != null)
     {
      // Slots of workers from a dead domain are freed here so they can be reused.
      if (ThreadPool.workerThreadPool[i].IsDcgDisposed() == true)
      {
       ThreadPool.workerThreadPool[i] = null;
      }
      else
      {
       liveThreads++;
      }
     }
    }
    ThreadPool.jobQueue.MutexEnter();
    // The job is queued under both the pool lock and the queue mutex, so a worker draining the
    // queue cannot miss it.
    ThreadPool.jobQueue.Enqueue(callback, state);
    ThreadPool.jobQueueCount = ThreadPool.jobQueue.Count;
    ThreadPool.jobQueue.MutexLeave();
    // find free thread and start it
    for (int i = 0; i < maxThreadCount; i++)
    {
     if (ThreadPool.workerThreadPool[i] != null)
     {
      WorkerThread worker = (WorkerThread)ThreadPool.workerThreadPool[i];
      if (!worker.IsWorking())
      {
       // Wakes one idle worker; it drains the whole queue, not just this job.
       worker.Start();
       freeThreadFound = true;
       break;
      }
     }
    }
   }
   // This check is made outside the lock; AddWorkerThread3 places the worker only if a free slot
   // remains.
   if (!freeThreadFound && liveThreads < ThreadPool.maxThreadCount)
   {
    // add worker thread only if the maxThreadCount has not been exceeded
    ThreadPool.AddWorkerThread3();
   }
  }

  /// <summary>
  /// Adds the worker thread3.
  /// </summary>
  private static void AddWorkerThread3()
  {
   // no thread is free, add one
   WorkerThread worker = new ThreadPool.WorkerThread();
   // do not allow the new threads to add to the array
   lock (ThreadPool.syncRoot)
   {
    for (int i = 0; i < maxThreadCount; i++)
    {
     // The slot index sets the worker's timeout, so lower slots live longer.
     if (ThreadPool.workerThreadPool[i] == null)
     {
      ThreadPool.workerThreadPool[i] = worker;
      worker.SetWorkerTimeout(i);
      worker.Start();
      return;
     }
    }
   }
  }

  #endregion Methods
 }
}

using System;
using System.Collections.Generic;
using System.Threading;

namespace Eclr.Pcos
{
  /// <summary>
  /// The PLC resource: its download-change counter, its start events and the types of its
  /// variable roots (see PlcVariables).
  /// </summary>
  public static class Resource
  {
    private static int dcgCounter;
    private static readonly Queue<ThreadStart> startEvents = new Queue<ThreadStart>();

    /// <summary>
    /// The data-change generation counter; it changes with each download change.
    /// </summary>
    public static int GetDCGCounter()
    {
      return Volatile.Read(ref dcgCounter);
    }

    /// <summary>
    /// Queues a callback that runs when the application starts.
    /// </summary>
    public static void AddStartEvent(ThreadStart startEvent)
    {
      lock (startEvents)
      {
        startEvents.Enqueue(startEvent);
      }
    }

    public static Type GetGlobalRootType()
    {
      return PlcVariables.GlobalRootType;
    }

    public static Type GetProgramTaskRootType()
    {
      return PlcVariables.ProgramTaskRootType;
    }

    /// <summary>
    /// Counts a download change; the runtime calls it.
    /// </summary>
    internal static void ChangeDownload()
    {
      Interlocked.Increment(ref dcgCounter);
    }

    /// <summary>
    /// Runs the queued start events in the order they were added and empties the queue, as the
    /// runtime does at the application start.
    /// </summary>
    internal static void RunStartEvents()
    {
      while (true)
      {
        ThreadStart startEvent;
        lock (startEvents)
        {
          if (startEvents.Count == 0)
          {
            return;
          }
          startEvent = startEvents.Dequeue();
        }
        startEvent();
      }
    }
  }
}

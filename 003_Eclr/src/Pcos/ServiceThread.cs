using System;
using System.Collections.Generic;
using System.Threading;

namespace Eclr.Pcos
{
  /// <summary>
  /// One background thread that runs the __cb of each announced ServiceFB, one at a time, in the
  /// order they were announced. The thread starts with the first announcement.
  /// </summary>
  public static class ServiceThread
  {
    private static readonly Queue<ServiceFB> announced = new Queue<ServiceFB>();
    private static Thread thread;

    public static void AnnounceService(ServiceFB serviceFB)
    {
      lock (announced)
      {
        announced.Enqueue(serviceFB);
        if (thread == null)
        {
          thread = new Thread(Run);
          thread.IsBackground = true;
          thread.Name = "ServiceThread";
          thread.Start();
        }
        Monitor.Pulse(announced);
      }
    }

    private static void Run()
    {
      while (true)
      {
        ServiceFB serviceFB;
        lock (announced)
        {
          while (announced.Count == 0)
            Monitor.Wait(announced);
          serviceFB = announced.Dequeue();
        }
        // A failing block is logged so that the blocks announced after it still run.
        try
        {
          serviceFB.__cb();
        }
        catch (Exception ex)
        {
          Log.Error("Service {0} failed: {1}", serviceFB.GetType().Name, ex.Message);
        }
      }
    }
  }
}

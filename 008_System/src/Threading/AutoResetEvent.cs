using System;

namespace System.Threading
{
 /// <summary>
 /// Notifies a waiting thread that an event has occurred. 
 /// This class cannot be inherited.
 /// </summary>
 public sealed class AutoResetEvent : EventWaitHandle
 {
  /// <summary>
  /// Initializes a new instance of the <see cref="AutoResetEvent"/> class with a Boolean 
  /// value indicating whether to set the initial state to signaled.
  /// </summary>
  /// <param name="start"></param>
  public AutoResetEvent(bool start)
   : base(start, EventResetMode.AutoReset)
  { }
 }
}

namespace System.Threading
{
 /// <summary>
 /// Notifies one or more waiting threads that an event has occurred.
 /// This class cannot be inherited.
 /// </summary>
 public sealed class ManualResetEvent : EventWaitHandle
 {
  /// <summary>
  /// Initializes a new instance of the <see cref="ManualResetEvent"/> class.
  /// </summary>
  /// <param name="initialState">The initial state.</param>
  public ManualResetEvent(bool initialState)
   : base(initialState, EventResetMode.ManualReset)
  {
  }

  #region Others

  /// <summary>
  /// Reports the event as signaled when the internal count is above zero; the second state value is
  /// not used.
  /// </summary>
  internal unsafe bool IsSet()
  {
   bool set = false;
   int count = 0;
   void* release_sem_handle = null;
   WaitHandleInternal.GetState1(this.waitHandleInternal, ref count, ref release_sem_handle);
   if (count > 0)
   {
    set = true;
   }
   return set;
  }
  #endregion Others
 }
}

using System;

namespace System.Threading
{
 /// <summary>
 /// Represents a thread synchronization event.
 /// </summary>
 public class EventWaitHandle : WaitHandle
 {
  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="EventWaitHandle"/> class
  /// with the initial state.
  /// </summary>
  /// <param name="initialState">Initial state.</param>
  /// <param name="mode">Reset mode.</param>
  public EventWaitHandle(bool initialState, EventResetMode mode)
   : base()
  {
   bool createdNew;
   Create(initialState, mode, null, out createdNew);
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EventWaitHandle"/> class
  /// with the initial state and the name of the event.
  /// </summary>
  /// <param name="initialState">Initial state.</param>
  /// <param name="mode">Reset mode.</param>
  /// <param name="name">Name.</param>
  public EventWaitHandle(bool initialState, EventResetMode mode, string name)
   : base()
  {
   bool createdNew;
   Create(initialState, mode, name, out createdNew);
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EventWaitHandle"/> class
  /// with the initial state, the name and a value indicating if the event was created.
  /// </summary>
  /// <param name="initialState">Initial state.</param>
  /// <param name="mode">Reset mode.</param>
  /// <param name="name">Name.</param>
  /// <param name="createdNew">True, if event was created.</param>
  public EventWaitHandle(bool initialState, EventResetMode mode, string name, out bool createdNew)
   : base()
  {
   Create(initialState, mode, name, out createdNew);
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="EventWaitHandle"/> class
  /// from an already existing event with the name.
  /// </summary>
  /// <param name="name">Name.</param>
  private EventWaitHandle(string name)
   : base()
  {
   base.Open(name, WaitAccess.Modify);
  }
  #endregion Constructors

  // ----------------------------------------------------------------------
  #region Methods

  #region Open Existing
  /// <summary>
  /// Opens the existing event from given name.
  /// </summary>
  /// <param name="name">Name of existing event.</param>
  /// <returns>
  /// Event from given name.
  /// </returns>
  /// <exception cref="WaitHandleCannotBeOpenedException">
  /// If the event is not existing.
  /// </exception>
  public static EventWaitHandle OpenExisting(string name)
  {
   EventWaitHandle result;
   if (!EventWaitHandle.TryOpenExisting(name, out result))
   {
    WaitHandle.ThrowWaitHandleCannotBeOpend();
   }
   return result;
  }

  /// <summary>
  /// Tries to open the existing event from given name.
  /// </summary>
  /// <param name="name">Name of existing event.</param>
  /// <returns>
  /// True, if event was successfully opened.
  /// </returns>
  public unsafe static bool TryOpenExisting(string name, out EventWaitHandle result)
  {
   result = new EventWaitHandle(name);
   // A null internal handle means no event with that name exists, so the temporary object is
   // disposed.
   if (result.waitHandleInternal != null)
   {
    return true;
   }
   result.Dispose();
   result = null;
   return false;
  }
  #endregion Open Existing

  #region Set


  /// <summary>
  /// Sets the state of the event to signaled,
  /// which allows one or more waiting threads to proceed.
  /// </summary>
  /// <returns>
  /// 	<c>true</c> if [set] succeeds; otherwise, <c>false</c>.
  /// </returns>
  public unsafe bool Set()
  {
   // A disposed event may still be set while waiters are pending, so they are released.
   if (this.IsDisposed() && this.PendingAmount() == 0)
   {
    AppDomain.ThrowObjectDisposedException();
   }
   // Adds one signal; the reset mode decides whether a wait consumes it.
   return WaitHandleInternal.Add(this.waitHandleInternal, 1);
  }
  #endregion Set

  #region Reset
  /// <summary>
  /// Sets the state of the event to nonsignaled,
  /// which causes threads to block.
  /// </summary>
  /// <returns>
  /// 	If the operation succeeds, the return value is true; 
  /// otherwise, the return value is false.
  /// </returns>
  public unsafe bool Reset()
  {
   this.CheckDisposed();
   return WaitHandleInternal.Release(this.waitHandleInternal, 1);
  }
  #endregion Reset

  #endregion Methods

  // ----------------------------------------------------------------------
  #region Create & Helper methods

  void Create(bool initialState, EventResetMode mode, string name, out bool createdNew)
  {
   createdNew = false;

   if (name != null)
   {
    // if open was successful, just return to caller
    if (this.Open(name, WaitAccess.Modify))
    {
     return;
    }
   }

   // need to create event
   createdNew = true;

   bool manualReset = false;
   if (mode == EventResetMode.ManualReset)
   {
    manualReset = true;
   }
   int _initialState = 0;
   if (initialState)
   {
    _initialState = 1;
   }
   // Maximum count 1: repeated Set calls do not accumulate beyond one signal.
   Create(name, WaitAccess.Modify, _initialState, 1, manualReset, false);
  }

  #endregion Create & Helper methods

  // ----------------------------------------------------------------------
  #region Internal members needed for threadpool

  internal unsafe bool WaitOneUnchecked(int timeout_ms, ref int exccode)
  {
   // No disposed check; the caller reads exccode to tell a timeout from other failures.
   return WaitHandleInternal.WaitOne(this.waitHandleInternal, timeout_ms, ref exccode);
  }

  internal unsafe void SetUnchecked()
  {
   WaitHandleInternal.Add(this.waitHandleInternal, 1);
  }

  internal unsafe void Interrupt()
  {
   WaitHandleInternal.Interrupt(this.waitHandleInternal);
  }
  #endregion Internal members needed for threadpool
 }
}

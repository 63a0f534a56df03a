using System;

namespace System.Threading
{
 /// <summary>
 /// Completion state shared between a background operation and its waiter; the handle is a
 /// manual-reset event so every waiter is released once set.
 /// </summary>
 internal class AsyncResult : IAsyncResult, IDisposable
 {
  #region Fields

  private bool isCompleted = false;
  private bool completedSynchronously = false;
  private ManualResetEvent asyncWaitHandle;
  private AsyncCallback callback;
  private object state;
  private Exception exception = null;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncResult"/> class.
  /// </summary>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  internal AsyncResult(AsyncCallback callback, object state)
  {
   this.state = state;
   this.callback = callback;

   // Starts unsignaled; SetComplete sets it exactly when the operation finishes.
   this.asyncWaitHandle = new ManualResetEvent(false);
  }

  #endregion Constructors

  // ----------------------------------------------------------------------

  #region Properties

  /// <summary>
  /// Gets a value indicating whether this instance is completed.
  /// </summary>
  public bool IsCompleted
  {
   get
   {
    return this.isCompleted;
   }
  }

  /// <summary>
  /// Gets the async wait handle.
  /// </summary>
  public WaitHandle AsyncWaitHandle
  {
   get
   {
    return this.asyncWaitHandle;
   }
  }

  /// <summary>
  /// Gets the state of the async.
  /// </summary>
  public object AsyncState
  {
   get
   {
    return this.state;
   }
  }

  /// <summary>
  /// Gets a value indicating whether [completed synchronously].
  /// </summary>
  public bool CompletedSynchronously
  {
   get
   {
    return this.completedSynchronously;
   }
  }

  /// <summary>
  /// Gets the exception.
  /// </summary>
  internal Exception Exception
  {
   get
   {
    return this.exception;
   }
  }

  /// <summary>
  /// Gets the callback.
  /// </summary>
  internal AsyncCallback Callback
  {
   get
   {
    return this.callback;
   }
  }

  #endregion Properties

  // ----------------------------------------------------------------------

  #region Methods

  #region IDisposable

  /// <summary>
  /// Finalizes an instance of the <see cref="AsyncResult"/> class.
  /// </summary>
  ~AsyncResult()
  {
   Dispose(false);
  }

  /// <summary>
  /// Performs application-defined tasks associated with freeing,
  /// releasing, or resetting unmanaged resources.
  /// </summary>
  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Releases unmanaged and - optionally - managed resources.
  /// </summary>
  /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
  protected internal virtual void Dispose(bool disposing)
  {
   // The finalizer path skips the handle, which is released only through Dispose(true) or
   // EndInvoke.
   if (disposing)
   {
    // Managed objects
    this.CloseWaitHandle();
   }
  }

  #endregion IDisposable

  /// <summary>
  /// Sets the complete.
  /// </summary>
  internal void SetComplete()
  {
   this.SetComplete((Exception)null, false);
  }

  /// <summary>
  /// Sets the complete.
  /// </summary>
  /// <param name="e">The e.</param>
  internal void SetComplete(Exception e)
  {
   this.SetComplete(e, false);
  }

  /// <summary>
  /// Sets the complete.
  /// </summary>
  /// <param name="e">The e.</param>
  /// <param name="completedSynced">if set to <c>true</c> [completed synced].</param>
  internal void SetComplete(Exception e, bool completedSynced)
  {
   // A null handle means the result was disposed or already ended, so completing it again throws.
   if (this.asyncWaitHandle == null)
   {
    throw new ObjectDisposedException(this.ObjectFullName);
   }

   this.exception = e;
   this.completedSynchronously = completedSynced;
   this.isCompleted = true;
   // The handle is set before the callback runs, so a callback that calls EndInvoke does not
   // block.
   this.asyncWaitHandle.Set();
   if (this.callback != null)
   {
    // The callback runs on the completing thread, and any exception from it propagates to that
    // thread.
    this.callback(this);
   }
  }

  /// <summary>
  /// Waits for completion and rethrows the operation's exception; unlike EndInvoke, the handle
  /// stays open.
  /// </summary>
  internal void WaitAndRethrow()
  {
   this.asyncWaitHandle.WaitOne();
   if (this.exception != null)
   {
    throw this.exception;
   }
  }

  /// <summary>
  /// Ends the invoke.
  /// </summary>
  internal void EndInvoke()
  {
   if (this.asyncWaitHandle == null)
   {
    throw new ObjectDisposedException(this.ObjectFullName);
   }

   // Closing the handle after the wait makes a second EndInvoke throw ObjectDisposedException.
   this.asyncWaitHandle.WaitOne();
   this.CloseWaitHandle();

   if (this.exception != null)
   {
    // Rethrows the stored exception on the caller's thread, which resets its stack trace.
    throw this.exception;
   }
  }

  /// <summary>
  /// Closes the wait handle.
  /// </summary>
  private void CloseWaitHandle()
  {
   if (this.asyncWaitHandle != null)
   {
    this.asyncWaitHandle.Dispose();
    this.asyncWaitHandle = null;
   }
  }

  #endregion Methods
 }

 internal class AsyncResult<T> : AsyncResult
 {
  #region Fields

  private T data = default(T);

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncResult&lt;T&gt;"/> class.
  /// </summary>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  internal AsyncResult(AsyncCallback callback, object state)
   : base(callback, state)
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncResult&lt;T&gt;"/> class.
  /// </summary>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  /// <param name="data">The data.</param>
  internal AsyncResult(AsyncCallback callback, object state, T data)
   : base(callback, state)
  {
   this.data = data;
  }

  #endregion Constructors

  // ----------------------------------------------------------------------

  #region Properties

  /// <summary>
  /// Gets the data.
  /// </summary>
  internal T Data
  {
   get
   {
    return this.data;
   }
   set
   {
    this.data = value;
   }
  }

  #endregion Properties

  // ----------------------------------------------------------------------

  #region Methods

  /// <summary>
  /// Sets the complete.
  /// </summary>
  /// <param name="data">The data.</param>
  internal void SetComplete(T data)
  {
   this.SetComplete(data, (Exception)null, false);
  }

  /// <summary>
  /// Sets the complete.
  /// </summary>
  /// <param name="data">The data.</param>
  /// <param name="e">The e.</param>
  internal void SetComplete(T data, Exception e)
  {
   this.SetComplete(data, e, false);
  }

  /// <summary>
  /// Sets the complete.
  /// </summary>
  /// <param name="data">The data.</param>
  /// <param name="e">The e.</param>
  /// <param name="completedSynced">if set to <c>true</c> [completed synced].</param>
  internal void SetComplete(T data, Exception e, bool completedSynced)
  {
   // Data is assigned before the base call signals the handle, so waiters never read a stale
   // value.
   this.Data = data;
   this.SetComplete(e, completedSynced);
  }

  /// <summary>
  /// Ends the invoke.
  /// </summary>
  /// <returns></returns>
  internal new T EndInvoke()
  {
   // Throws the operation's exception if there was one; otherwise returns the stored value.
   base.EndInvoke();
   return this.data;
  }

  #endregion Methods
 }
}

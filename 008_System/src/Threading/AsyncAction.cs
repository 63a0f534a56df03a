using System;

namespace System.Threading
{
 /// <summary>
 /// Creates delegates that can be used to run a method call asynchronously.
 /// </summary>
 internal class AsyncAction
 {
  #region Fields

  /// <summary>
  /// Each instance keeps one pending result, so a second BeginInvoke replaces the first and
  /// EndInvoke then accepts only the latest result.
  /// </summary>
  private Action operation;

  private AsyncResult asyncResult;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncAction"/> class.
  /// </summary>
  /// <param name="operation">The operation.</param>
  internal AsyncAction(Action operation)
  {
   this.operation = operation;
  }

  #endregion Constructors

  // ----------------------------------------------------------------------

  #region Methods

  /// <summary>
  /// Creates the specified operation.
  /// </summary>
  /// <param name="operation">The operation.</param>
  /// <returns></returns>
  internal static AsyncAction Create(Action operation)
  {
   return new AsyncAction(operation);
  }

  /// <summary>
  /// Begins the invoke.
  /// </summary>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  /// <returns></returns>
  internal AsyncResult BeginInvoke(AsyncCallback callback, object state)
  {
   this.asyncResult = new AsyncResult(callback, state);
   // The result object is created before queueing so the worker never sees it null when it
   // completes.
   ThreadPool.QueueUserWorkItem(new WaitCallback(RunOperationAsync), state);
   return this.asyncResult;
  }

  /// <summary>
  /// Ends the invoke.
  /// </summary>
  /// <param name="asyncResult">The async result.</param>
  internal void EndInvoke(IAsyncResult asyncResult)
  {
   if (asyncResult == null)
   {
    throw new ArgumentNullException();
   }
   if (this.asyncResult != asyncResult)
   {
    throw new ArgumentException();
   }

   // Waits for completion and rethrows a stored exception, but does not close the handle.
   this.asyncResult.WaitAndRethrow();
  }

  /// <summary>
  /// Runs the operation async.
  /// </summary>
  /// <param name="state">The state.</param>
  private void RunOperationAsync(object state)
  {
   try
   {
    // Any exception from the operation is captured in the result instead of escaping the pool
    // thread.
    this.operation();
    this.asyncResult.SetComplete();
   }
   catch (Exception e)
   {
    this.asyncResult.SetComplete(e);
   } 
  }

  #endregion Methods
 }
}

using System;

namespace System.Threading
{
 /// <summary>
 /// Arguments are stored in fields, so overlapping BeginInvoke calls on one instance overwrite each
 /// other's arguments.
 /// </summary>
 internal class AsyncAction<T1>
 {
  #region Fields

  private T1 arg1;

  private Action<T1> operation;

  private AsyncResult asyncResult;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncAction&lt;T1&gt;"/> class.
  /// </summary>
  /// <param name="operation">The operation.</param>
  internal AsyncAction(Action<T1> operation)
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
  internal static AsyncAction<T1> Create(Action<T1> operation)
  {
   return new AsyncAction<T1>(operation);
  }

  /// <summary>
  /// Begins the invoke.
  /// </summary>
  /// <param name="arg1">The arg1.</param>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  /// <returns></returns>
  internal AsyncResult BeginInvoke(T1 arg1, AsyncCallback callback, object state)
  {
   // Arguments must be stored before queueing, because the worker reads them from the fields.
   this.arg1 = arg1;
   this.asyncResult = new AsyncResult(callback, state);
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
   // Only the result returned by this instance's latest BeginInvoke is accepted; any other throws
   // ArgumentException.
   if (this.asyncResult != asyncResult)
   {
    throw new ArgumentException();
   }

   // Waits, then rethrows an exception stored by the operation.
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
    this.operation(this.arg1);
    this.asyncResult.SetComplete();
   }
   catch (Exception e)
   {
    this.asyncResult.SetComplete(e);
   }
  }

  #endregion Methods
 }

 /// <summary>
 /// Same pattern as the one-argument version, with two stored arguments.
 /// </summary>
 internal class AsyncAction<T1, T2>
 {
  #region Fields

  private T1 arg1;
  private T2 arg2;

  private Action<T1, T2> operation;

  private AsyncResult asyncResult;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncAction&lt;T1, T2&gt;"/> class.
  /// </summary>
  /// <param name="operation">The operation.</param>
  internal AsyncAction(Action<T1, T2> operation)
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
  internal static AsyncAction<T1, T2> Create(Action<T1, T2> operation)
  {
   return new AsyncAction<T1, T2>(operation);
  }

  /// <summary>
  /// Begins the invoke.
  /// </summary>
  /// <param name="arg1">The arg1.</param>
  /// <param name="arg2">The arg2.</param>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  /// <returns></returns>
  internal AsyncResult BeginInvoke(T1 arg1, T2 arg2, AsyncCallback callback, object state)
  {
   // Both arguments are stored before queueing, because the worker reads them from the fields.
   this.arg1 = arg1;
   this.arg2 = arg2;
   this.asyncResult = new AsyncResult(callback, state);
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
    this.operation(this.arg1, this.arg2);
    this.asyncResult.SetComplete();
   }
   catch (Exception e)
   {
    this.asyncResult.SetComplete(e);
   }
  }

  #endregion Methods
 }

 /// <summary>
 /// Same pattern as the one-argument version, with three stored arguments.
 /// </summary>
 internal class AsyncAction<T1, T2, T3>
 {
  #region Fields

  private T1 arg1;
  private T2 arg2;
  private T3 arg3;

  private Action<T1, T2, T3> operation;

  private AsyncResult asyncResult;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncAction&lt;T1, T2, T3&gt;"/> class.
  /// </summary>
  /// <param name="operation">The operation.</param>
  internal AsyncAction(Action<T1, T2, T3> operation)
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
  internal static AsyncAction<T1, T2, T3> Create(Action<T1, T2, T3> operation)
  {
   return new AsyncAction<T1, T2, T3>(operation);
  }

  /// <summary>
  /// Begins the invoke.
  /// </summary>
  /// <param name="arg1">The arg1.</param>
  /// <param name="arg2">The arg2.</param>
  /// <param name="arg3">The arg3.</param>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  /// <returns></returns>
  internal AsyncResult BeginInvoke(T1 arg1, T2 arg2, T3 arg3, AsyncCallback callback, object state)
  {
   // All three arguments are stored before queueing, because the worker reads them from the
   // fields.
   this.arg1 = arg1;
   this.arg2 = arg2;
   this.arg3 = arg3;
   this.asyncResult = new AsyncResult(callback, state);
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
    // The callback, if any, runs on the pool thread inside SetComplete after the handle is set.
    this.operation(this.arg1, this.arg2, this.arg3);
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

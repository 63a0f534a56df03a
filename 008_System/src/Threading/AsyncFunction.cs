using System;

namespace System.Threading
{
 internal class AsyncFunction
 {
 }

 /// <summary>
 /// Runs a function on the pool and keeps its return value in the result for EndInvoke.
 /// </summary>
 internal class AsyncFunction<TResult>
 {
  #region Fields

  private Func<TResult> operation;

  private AsyncResult<TResult> asyncResult;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncFunction&lt;TResult&gt;"/> class.
  /// </summary>
  /// <param name="operation">The operation.</param>
  internal AsyncFunction(Func<TResult> operation)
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
  internal static AsyncFunction<TResult> Create(Func<TResult> operation)
  {
   return new AsyncFunction<TResult>(operation);
  }

  /// <summary>
  /// Begins the invoke.
  /// </summary>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  /// <returns></returns>
  internal AsyncResult<TResult> BeginInvoke(AsyncCallback callback, object state)
  {
   // The result is created before queueing so the worker can always complete it.
   this.asyncResult = new AsyncResult<TResult>(callback, state);
   ThreadPool.QueueUserWorkItem(new WaitCallback(RunOperationAsync), state);
   return this.asyncResult;
  }

  /// <summary>
  /// Ends the invoke.
  /// </summary>
  /// <param name="asyncResult">The async result.</param>
  /// <returns></returns>
  internal TResult EndInvoke(IAsyncResult asyncResult)
  {
   if (asyncResult == null)
   {
    throw new ArgumentNullException();
   }
   if (this.asyncResult != asyncResult)
   {
    throw new ArgumentException();
   }

   // Blocks until completion; if the function threw, the exception is rethrown here.
   this.asyncResult.WaitAndRethrow();
   return this.asyncResult.Data;
  }

  /// <summary>
  /// Runs the operation async.
  /// </summary>
  /// <param name="state">The state.</param>
  private void RunOperationAsync(object state)
  {
   try
   {
    // Data is set in the same call that signals completion, so a waiter woken by the handle sees
    // the value.
    TResult result = this.operation();
    this.asyncResult.SetComplete(result);
   }
   catch (Exception e)
   {
    // On failure only the exception is stored and Data stays at its default.
    this.asyncResult.SetComplete(e);
   }
  }

  #endregion Methods
 }

 /// <summary>
 /// Arguments are stored in fields, so overlapping BeginInvoke calls on one instance overwrite each
 /// other's arguments.
 /// </summary>
 internal class AsyncFunction<T1, TResult>
 {
  #region Fields

  private T1 arg1;

  private Func<T1, TResult> operation;

  private AsyncResult<TResult> asyncResult;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncFunction&lt;T1, TResult&gt;"/> class.
  /// </summary>
  /// <param name="operation">The operation.</param>
  internal AsyncFunction(Func<T1, TResult> operation)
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
  internal static AsyncFunction<T1, TResult> Create(Func<T1, TResult> operation)
  {
   return new AsyncFunction<T1, TResult>(operation);
  }

  /// <summary>
  /// Begins the invoke.
  /// </summary>
  /// <param name="arg1">The arg1.</param>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  /// <returns></returns>
  internal AsyncResult<TResult> BeginInvoke(T1 arg1, AsyncCallback callback, object state)
  {
   // The argument is stored before queueing, because the worker reads it from the field.
   this.arg1 = arg1;
   this.asyncResult = new AsyncResult<TResult>(callback, state);
   ThreadPool.QueueUserWorkItem(new WaitCallback(RunOperationAsync), state);
   return this.asyncResult;
  }

  /// <summary>
  /// Ends the invoke.
  /// </summary>
  /// <param name="asyncResult">The async result.</param>
  /// <returns></returns>
  internal TResult EndInvoke(IAsyncResult asyncResult)
  {
   if (asyncResult == null)
   {
    throw new ArgumentNullException();
   }
   if (this.asyncResult != asyncResult)
   {
    throw new ArgumentException();
   }

   // Rethrows the exception when the function threw.
   this.asyncResult.WaitAndRethrow();
   return this.asyncResult.Data;
  }

  /// <summary>
  /// Runs the operation async.
  /// </summary>
  /// <param name="state">The state.</param>
  private void RunOperationAsync(object state)
  {
   try
   {
    TResult result = this.operation(this.arg1);
    this.asyncResult.SetComplete(result);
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
 internal class AsyncFunction<T1, T2, TResult>
 {
  #region Fields

  private T1 arg1;
  private T2 arg2;

  private Func<T1, T2, TResult> operation;

  private AsyncResult<TResult> asyncResult;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncFunction&lt;T1, T2, TResult&gt;"/> class.
  /// </summary>
  /// <param name="operation">The operation.</param>
  internal AsyncFunction(Func<T1, T2, TResult> operation)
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
  internal static AsyncFunction<T1, T2, TResult> Create(Func<T1, T2, TResult> operation)
  {
   return new AsyncFunction<T1, T2, TResult>(operation);
  }

  /// <summary>
  /// Begins the invoke.
  /// </summary>
  /// <param name="arg1">The arg1.</param>
  /// <param name="arg2">The arg2.</param>
  /// <param name="callback">The callback.</param>
  /// <param name="state">The state.</param>
  /// <returns></returns>
  internal AsyncResult<TResult> BeginInvoke(T1 arg1, T2 arg2, AsyncCallback callback, object state)
  {
   // Both arguments are stored before queueing, because the worker reads them from the fields.
   this.arg1 = arg1;
   this.arg2 = arg2;
   this.asyncResult = new AsyncResult<TResult>(callback, state);
   ThreadPool.QueueUserWorkItem(new WaitCallback(RunOperationAsync), state);
   return this.asyncResult;
  }

  /// <summary>
  /// Ends the invoke.
  /// </summary>
  /// <param name="asyncResult">The async result.</param>
  /// <returns></returns>
  internal TResult EndInvoke(IAsyncResult asyncResult)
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
   return this.asyncResult.Data;
  }

  /// <summary>
  /// Runs the operation async.
  /// </summary>
  /// <param name="state">The state.</param>
  private void RunOperationAsync(object state)
  {
   try
   {
    // A throw here leaves Data at default and records the exception instead.
    TResult result = this.operation(this.arg1, this.arg2);
    this.asyncResult.SetComplete(result);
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
 internal class AsyncFunction<T1, T2, T3, TResult>
 {
  #region Fields

  private T1 arg1;
  private T2 arg2;
  private T3 arg3;

  private Func<T1, T2, T3, TResult> operation;

  private AsyncResult<TResult> asyncResult;

  #endregion Fields

  // ----------------------------------------------------------------------

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="AsyncFunction&lt;T1, T2, T3, TResult&gt;"/> class.
  /// </summary>
  /// <param name="operation">The operation.</param>
  internal AsyncFunction(Func<T1, T2, T3, TResult> operation)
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
  internal static AsyncFunction<T1, T2, T3, TResult> Create(Func<T1, T2, T3, TResult> operation)
  {
   return new AsyncFunction<T1, T2, T3, TResult>(operation);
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
  internal AsyncResult<TResult> BeginInvoke(T1 arg1, T2 arg2, T3 arg3, AsyncCallback callback, object state)
  {
   // All three arguments are stored before queueing, because the worker reads them from the
   // fields.
   this.arg1 = arg1;
   this.arg2 = arg2;
   this.arg3 = arg3;
   this.asyncResult = new AsyncResult<TResult>(callback, state);
   ThreadPool.QueueUserWorkItem(new WaitCallback(RunOperationAsync), state);
   return this.asyncResult;
  }

  /// <summary>
  /// Ends the invoke.
  /// </summary>
  /// <param name="asyncResult">The async result.</param>
  /// <returns></returns>
  internal TResult EndInvoke(IAsyncResult asyncResult)
  {
   if (asyncResult == null)
   {
    throw new ArgumentNullException();
   }
   if (this.asyncResult != asyncResult)
   {
    throw new ArgumentException();
   }

   // The wait handle is left open here; only AsyncResult.EndInvoke or Dispose closes it.
   this.asyncResult.WaitAndRethrow();
   return this.asyncResult.Data;
  }

  /// <summary>
  /// Runs the operation async.
  /// </summary>
  /// <param name="state">The state.</param>
  private void RunOperationAsync(object state)
  {
   try
   {
    TResult result = this.operation(this.arg1, this.arg2, this.arg3);
    this.asyncResult.SetComplete(result);
   }
   catch (Exception e)
   {
    this.asyncResult.SetComplete(e);
   } 
  }

  #endregion Methods
 }
}

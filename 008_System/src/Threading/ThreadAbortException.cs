using System;

namespace System.Threading
{
 /// <summary>
 /// The exception that is thrown when a call is made to the <see cref="System.Threading.Thread.Abort()"/> method.
 /// This class cannot be inherited.
 /// </summary>
 internal sealed class ThreadAbortException : SystemException
 {
  /// <summary>
  /// Initializes a new instance of the <see cref="ThreadAbortException"/> class.
  /// </summary>
  public ThreadAbortException()
   : base()
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ThreadAbortException"/> class with a specified
  /// error message.
  /// </summary>
  /// <param name="message">The error message that explains the reason for the exception.</param>
  public ThreadAbortException(String message)
   : base(message)
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ThreadAbortException"/> class with a specified
  /// error message and a reference to the inner exception that is the cause of this
  /// exception.
  /// </summary>
  /// <param name="message">The error message string.</param>
  /// <param name="innerException">The inner exception reference.</param>
  public ThreadAbortException(String message, Exception innerException)
   : base(message, innerException)
  {
  }

 } // class ThreadAbortException
}

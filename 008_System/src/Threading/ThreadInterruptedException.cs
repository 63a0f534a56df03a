namespace System.Threading
{
 /// <summary>
 /// The exception that is thrown when a call is made to the <see cref="System.Threading.Thread.Interrupt()"/> method.
 /// This class cannot be inherited.
 /// </summary>
 public class ThreadInterruptedException : SystemException
 {
  // No special implementation required.

  /// <summary>
  /// Initializes a new instance of the <see cref="ThreadInterruptedException"/> class.
  /// </summary>
  public ThreadInterruptedException()
   : base()
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ThreadInterruptedException"/> class with a specified
  /// error message and a reference to the inner exception that is the cause of this
  /// exception.
  /// </summary>
  /// <param name="message">The error message string.</param>
  /// <param name="innerException">The inner exception reference.</param>
  internal ThreadInterruptedException(string message, Exception innerException)
   : base(message, innerException)
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="ThreadInterruptedException"/> class with a specified
  /// error message.
  /// </summary>
  /// <param name="message">The error message that explains the reason for the exception.</param>
  internal ThreadInterruptedException(string message)
   : base(message)
  {
  }

 } // class ThreadInterruptedException
}

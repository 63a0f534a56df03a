/*
 * Exception type for synchronization lock errors, carrying an optional message and inner
 * exception; each constructor forwards them unchanged to Exception.
 */
using System;
using System.Security;





namespace System.Threading
{
    public class SynchronizationLockException : Exception
    {
        public SynchronizationLockException()
            : base()
        {
        }

        public SynchronizationLockException(String message)
            : base(message)
        {
        }

        public SynchronizationLockException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

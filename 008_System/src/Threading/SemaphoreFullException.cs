/*
 * Exception thrown by Semaphore.Release and SemaphoreSlim.Release when their Add call reports
 * failure; each constructor forwards unchanged to SystemException.
 */
using System;





namespace System.Threading
{
    public class SemaphoreFullException : SystemException
    {
        public SemaphoreFullException()
            : base()
        {
        }

        public SemaphoreFullException(String message)
            : base(message)
        {
        }

        public SemaphoreFullException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

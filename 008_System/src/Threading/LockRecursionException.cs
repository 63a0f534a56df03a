/*
 * Exception type for lock recursion errors; each of its three constructors passes an optional
 * message and inner exception unchanged to the Exception base.
 */
using System;
using System.Threading;





namespace System.Threading
{
    public class LockRecursionException : Exception
    {
        public LockRecursionException()
            : base()
        {
        }

        public  LockRecursionException(String message)
            : base(message)
        {
        }

        public LockRecursionException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

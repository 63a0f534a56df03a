/*
 * Exception type for a named wait handle that cannot be opened; its constructors forward an
 * optional message to Exception.
 */
using System;
using System.Security;





namespace System.Threading
{
    public class WaitHandleCannotBeOpenedException : Exception
    {
        public WaitHandleCannotBeOpenedException()
            : base()
        {
        }

        public WaitHandleCannotBeOpenedException(string message):base(message)
        {
        }
    }
}

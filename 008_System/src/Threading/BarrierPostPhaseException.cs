/*
 * Wraps an exception thrown by a barrier's post-phase action, keeping the original failure as the
 * inner exception under a fixed message.
 */
using System;
using System.Security;
using System.Security.Permissions;





namespace System.Threading
{
    public class BarrierPostPhaseException : Exception
    {
       public BarrierPostPhaseException()
            : base()
        {
        }

        public BarrierPostPhaseException(Exception innerException)
            : base("BarrierPostPhaseException", innerException)
        {
        }
    }
}

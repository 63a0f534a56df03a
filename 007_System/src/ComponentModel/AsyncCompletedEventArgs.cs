/*
 * Immutable event data for a finished asynchronous operation: the error, if any, whether it was
 * cancelled, and the caller's state object, all fixed at construction.
 */
using System;

namespace System.ComponentModel
{
    /// <summary>
    /// EditorBrowsableState.Never hides the type from editor member listings.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AsyncCompletedEventArgs : EventArgs
    {
        readonly bool cancelled;
        readonly Exception error;
        readonly Object userState;

        public AsyncCompletedEventArgs(Exception error, bool cancelled, object userState) 
        {
            this.error = error;
            this.cancelled = cancelled;
            this.userState = userState;
        }

        protected void RaiseExceptionIfNecessary() 
        { 
        }

        public bool Cancelled
        {
            get { return (cancelled); }
        }

        public Exception Error
        {
            get { return (error); }
        }

        public object UserState
        {
            get { return (userState); }
        }
    }
}

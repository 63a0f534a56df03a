using System;
using System.Diagnostics.Contracts;
using System.Security.Permissions;





namespace System.Threading
{
    /// <summary>
    /// Participants block on a shared event until the last one of the phase arrives and releases
    /// them.
    /// </summary>
    public class Barrier : IDisposable
    {
        // This is the ManualResetEvent used to block during Add/Signal phases Remove phase
        private ManualResetEvent m_manualResetEvent;

        // the event of the previous phase, reused for the next phase
        private ManualResetEvent m_nextPhaseEvent;

        // stores the user-supplied Action that is run after each phase
        private Action<Barrier> m_postPhaseAction;

        // stores the exception thrown from the post-phase action. This is later wrapped into a BarrierPostPhaseException and rethrown.
        private Exception m_postPhaseException;

        private long m_currentPhase; //BarrierState view of the current phase; 

        // for senderWakeupCounter
        private int m_currentCount; // number of remaining count until senderWakeupCounter event is being signaled 

        private int m_participantCount; // number of participants in the barrier

        // remembers whether we are currently running the post phase action, or waiting for it to complete
        private bool m_actionRunning;

        public Barrier(int participantCount)
            : this(participantCount, null)
        {
        }

        public Barrier(int participantCount, Action<Barrier> postPhaseAction)
        {
            // Zero participants is accepted; 32767 is the upper bound here and in AddParticipants.
            if (participantCount<0 || participantCount > 32767 )
                AppDomain.ThrowArgumentOutOfRangeException();

            m_participantCount = participantCount;

            m_currentCount = m_participantCount;

            m_manualResetEvent = new ManualResetEvent(false);
            m_nextPhaseEvent = new ManualResetEvent(false);

            //
            // Action
            //
            m_postPhaseAction = postPhaseAction;

            // Default value for m_actionRunning is false to allow users to add/remove participants in the post phase action.
            lock (this)
            {
            }
        }

        /// <summary>
        /// A count that would exceed the limit is reported as InvalidOperationException for the
        /// single add.
        /// </summary>
        public long AddParticipant()
        {
            try
            {
                return AddParticipants(1);
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new InvalidOperationException();
            }
        }

        public long AddParticipants(int participantCount)
        {
            ThrowIfDisposed();

            if (participantCount < 1 || participantCount + m_participantCount > 32767)
                AppDomain.ThrowArgumentOutOfRangeException();

            // Participants cannot change while the post-phase action runs.
            if(m_actionRunning)
                AppDomain.ThrowInvalidOperationException();
            
            // The remaining count of the current phase is not changed; the new total applies from
            // the next phase.
            Interlocked.Add(ref m_participantCount, participantCount);
            return m_currentPhase;
        }
        
        public void RemoveParticipant()
        {
            RemoveParticipants(1);
        }

        public void RemoveParticipants(int participantCount)
        {
            ThrowIfDisposed();

            if (participantCount < 0 || m_participantCount - participantCount < 0)
                AppDomain.ThrowArgumentOutOfRangeException();
            
            if (m_actionRunning)
                AppDomain.ThrowInvalidOperationException();

            lock (this)
            {
                Interlocked.Add(ref m_participantCount, -participantCount);

                // Removed participants no longer hold up the current phase.
                m_currentCount -= participantCount;
                if (participantCount > 0 && m_currentCount <= 0)
                {
                    m_postPhaseException = null;
                    if (ExecutePostPhaseAction())
                        OpenNextPhase();
                }
            }
       
        }

        public int ParticipantsRemaining
        {
            get
            {
                return m_currentCount;
            }
        }

        public int ParticipantCount
        {
            get
            {
                return m_participantCount;
            }
        }

        public long CurrentPhaseNumber
        {
            get
            {
                return this.m_currentPhase;
            }
        }

        public void SignalAndWait()
        {
            SignalAndWait(-1);
        }

        /// <summary>
        /// This is the real meat of the Barrier.  Most other methods simply call this one.
        /// </summary>
        public bool SignalAndWait(int millisecondsTimeout)
        {
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            // local variable that remembers whether this participant has to wait for the phase to complete
            bool waitResult = false;

            // the event of the phase this participant waits on
            ManualResetEvent localEvent = null;

            // The count and phase change under one lock so only one caller becomes the last
            // participant.
            lock (this)
            {
                // Every arrival but the last decrements the count and will wait; the last runs the
                // action and opens the next phase.
                if (m_currentCount > 1)
                {
                    m_currentCount--;
                    waitResult = true;
                    localEvent = m_manualResetEvent;
                }
                else if (m_currentCount > 0)
                {
                    //
                    // Action
                    //

                    // Cleared on each run so only a failure from this phase's action is reported.
                    m_postPhaseException = null;

                    // Raise the event for this current phase (sender thread) 
                    if (ExecutePostPhaseAction())
                    {
                        OpenNextPhase();
                    }
                }
                else
                {
                    // Signalling with no remaining participants is a misuse and throws.
                    AppDomain.ThrowInvalidOperationException();
                }
            }


            //
            // If we're not the last participant, we wait until the current phase completes
            // 
            

            bool localSenderWakeup = true;
            if (waitResult)
            {
                if (!localEvent.WaitOne(millisecondsTimeout))
                {
                    lock (this)
                    {
                        // A timed-out participant gives its arrival back so the phase still needs
                        // it, unless the phase was released in the meantime.
                        if (!localEvent.WaitOne(0))
                        {
                            m_currentCount++;
                            localSenderWakeup = false;
                        }
                    }
                }
            }

            if (m_postPhaseException != null)
                CheckPostPhaseException();

            // return our local wakeup value
            return localSenderWakeup;
        }


        public bool SignalAndWait(TimeSpan timeout)
        {
            // Validate the timeout
            Int64 totalMilliseconds = (Int64)timeout.TotalMillisecondsAsLong;
            if (totalMilliseconds < -1 || totalMilliseconds > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();

            return SignalAndWait((int)totalMilliseconds);
        }


        public void SignalAndWait(CancellationToken cancellationToken)
        {
            SignalAndWait(-1, cancellationToken);
        }

        public bool SignalAndWait(TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Validate the timeout
            Int64 totalMilliseconds = (Int64)timeout.TotalMillisecondsAsLong;
            if (totalMilliseconds < -1 || totalMilliseconds > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();

            return SignalAndWait((int)totalMilliseconds, cancellationToken);
        }

        public bool SignalAndWait(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            ThrowIfDisposed();

            // Throw OCE if the token is canceled.
            cancellationToken.ThrowIfCancellationRequested();

            // This overload only checks cancellation and disposal; it never joins the phase and
            // always returns false.
            return false;
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this); //Prevent the object from being placed on the finalization queue
        }

        /// <summary>
        /// Frees any unmanged resources
        /// </summary>
        /// <param name="disposing">Whether we are disposing or finalizing</param>
        protected virtual void Dispose(bool disposing)
        {
           
            m_manualResetEvent.Dispose();
            m_nextPhaseEvent.Dispose();

        }

        private void ThrowIfDisposed()
        {
            // Disposal is detected through the event.
            this.m_manualResetEvent.CheckDisposed();
        }

        /// <summary>
        /// Resets the count, advances the phase and releases the waiters of the finished phase.
        /// </summary>
        private void OpenNextPhase()
        {
            // Setting up the new count
            m_currentCount = m_participantCount;

            // Change the BarrierState
            m_currentPhase++;

            // Set the event; it stays set until the next phase completes, so no waiter misses it
            m_manualResetEvent.Set();

            // The other event, unused since the previous phase, serves the next phase
            ManualResetEvent nextEvent = m_nextPhaseEvent;
            nextEvent.Reset();
            m_nextPhaseEvent = m_manualResetEvent;
            m_manualResetEvent = nextEvent;
        }

        /// <summary>
        /// Executes the PhaseTransitionAction when it is available. 
        /// </summary>
        /// <returns>Whether the caller needs to signal the continuation event.</returns>
        private bool ExecutePostPhaseAction()
        {
            Exception exception = null;
            // Set while the user action runs so AddParticipants and RemoveParticipants refuse to
            // change counts from inside it.
            m_actionRunning = true;

            if (this.m_postPhaseAction != null)
            {
                try
                {
                    // call the action passing the Barrier as the parameter
                    this.m_postPhaseAction(this);
                }

                // if the action fails we need to propagate the exception to all threads in all subsequent phases, as the postPhase action is required to run before we move to next phase
                catch (Exception ex)
                {
                    exception = ex;
                }
            }

            m_actionRunning = false;
            bool setEventsNeeded = true;

            if (exception != null)
            {
                this.m_postPhaseException = exception;

                // here we are notifying all participants of the failure of post phase action; the
                // phase still ends, so the count is reset and the next phase opens
                OpenNextPhase();

                // the caller does not need to finish the phase as we have just finished it here
                setEventsNeeded = false;
            }

            return setEventsNeeded;

        }

        private void CheckPostPhaseException()
        {
            Exception ex = this.m_postPhaseException;
            // The user exception is wrapped so callers can tell it came from the post-phase
            // action.
            if (ex != null)
            {
                // wrap the exception thrown by the post phase action
                throw new BarrierPostPhaseException(ex);
            }
        }

    }
}

using System;
using System.Diagnostics.Contracts;
using System.Security.Permissions;





namespace System.Threading
{
    // This is a relatively simple coordination data structure that blocks until a given # of signals has been seen.
    // Usage:
    //     var c = CountdownEvent(numSignalsToWaitFor)
    //           // numSignalsToWaitFor signals can be sent to this object via calls to Signal() methods.
    //     c.Signal()
    //           // c.Wait() blocks until all numSignalsToWaitFor are sent to c.
    //     c.Wait();
    // IMPORTANT: CountdownEvent.Signal() is a strange api since the call that triggers the latch is the one for instance that 
    // decrements the counter to zero. This means that a 
    // call to WaitHandle.WaitOne followed by c.Signal() may timeout even tho all threads signalled on CountdowEvent.
    // If you want different semantics you can do something like the following :
    //
    // var countdownEvent = CountdownEvent(30);
    // var manualResetEventSignaller = new ManualResetEvent(false);
    // Replace wait with the following code in every thread that needs to notify the CountdownEvent.
    //
    // if (countdownEvent.Signal())
    //     manualResetEventSignaller.Set();
    // 
    // Use the following call to waitHandle in order to wait.
    // manualResetEventSignaller.WaitOne();
    // 
    // This way the thread that triggers the latch will not be required to notify other threads that it has signalled.
    public class CountdownEvent : IDisposable
    {
        /// <summary>
        /// The event mirrors the count: it is set exactly when the count has reached zero, so
        /// waiters can block on it without taking the mutex.
        /// </summary>
        private ManualResetEvent m_event; // Used to block and release threads upon signal.

        private int m_initialCount; // The original # of signals that the latch was instantiated with.
        private int m_currentCount; // The current count for the latch that is decremented by Signal calls and incremented by AddCount calls.

        #region constructors
        /// <summary>
        /// Sets the the current count of the CountdownEvent to the value specified.
        /// </summary>
        /// <param name="initialCount">A non-negative integer for initial count of latch.</param>
        public CountdownEvent(int initialCount)
        {
            if (initialCount < 0)
                AppDomain.ThrowArgumentOutOfRangeException();

            // A count of zero is allowed and yields a latch that is already set, so Wait returns
            // at once.
            m_initialCount = initialCount;
            m_currentCount = initialCount;

            if (initialCount > 0)
                m_event = new ManualResetEvent(false);
            else
                m_event = new ManualResetEvent(true);
        }
        #endregion
        #region properties
        /// <summary>
        /// Returns the current count of the latch, essentially the # of signals before threads are released.
        /// </summary>
        public int CurrentCount
        {

            get
            {
                return m_currentCount;
            }

        }

        /// <summary>
        /// Gets the initial number of signals required to set the latch.
        /// </summary>
        public int InitialCount
        {
            get
            {
                return m_initialCount;
            }
        }

        /// <summary>
        /// Returns true if the event is set, false otherwise.
        /// </summary>
        public bool IsSet
        {
            get
            {
                // Reads the event state rather than comparing the count, so it follows the last
                // Set or Reset call.
                return m_event.IsSet();
            }
        }

        public WaitHandle WaitHandle
        {
            get
            {
                return m_event;
            }
        }
        #endregion

        #region Public members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Disposing the event is what ThrowIfDisposed detects; there is no separate disposed
            // flag.
            m_event.Dispose();
        }

        public bool Signal()
        {
            return Signal(1);
        }

        /// <summary>
        /// Returns true when the decrement brought the count to zero; the event is set only by the call whose
        /// decrement lands exactly on zero.
        /// </summary>
        public bool Signal(int signalCount)
        {
            // Zero or negative counts are rejected so a signal always moves the latch toward zero.
            if (signalCount <= 0)
                AppDomain.ThrowArgumentOutOfRangeException();

            ThrowIfDisposed();

            bool set = false;
            bool ret = false;

            // The check and the decrement must happen under the mutex, otherwise two signallers
            // could both see a positive count and drive it below zero.
            Monitor.FastMutexEnter();
            // Computed before the checks so it can be tested after the mutex is released; for
            // example a count of 3 and a signal of 5 gives -2 and is rejected.
            int newCount = m_currentCount - signalCount;
            // if it's already zero or there aren't enough counts for it to reach zero, then throw.
            if (m_currentCount <= 0)
            {
                set = true;
            }
            else if (newCount >= 0)
            {
                m_currentCount = newCount;
                ret = (newCount == 0);
            }
            else
            {
                set = true;
            }
            // The mutex is released before throwing so a failed signal never leaves it held.
            Monitor.FastMutexLeave();
            if (set)
                AppDomain.ThrowInvalidOperationException();

            //latch triggered
            if (newCount == 0)
                m_event.Set();

            return ret;
        }

        public void AddCount()
        {
            AddCount(1);
        }

        public void AddCount(int signalCount)
        {
            if (!TryAddCount(signalCount))
                AppDomain.ThrowInvalidOperationException();
        }

        /// <summary>
        /// Attempts to increment <see cref="CurrentCount"/> of the <see
        /// cref="CountdownEvent"/> by one.
        /// </summary>
        /// <returns>True if the increment succeeded; otherwise, false.</returns>
        public bool TryAddCount()
        {
            return TryAddCount(1);
        }

        /// <summary>
        /// Attempts to increment <see cref="CurrentCount"/> of the <see
        /// cref="CountdownEvent"/> by a specified value.
        /// </summary>
        /// <returns>True if the increment succeeded; otherwise, false.</returns>
        /// <param name="signalCount">The value by which to increase <see cref="CurrentCount"/>.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">The <paramref
        /// name="signalCount"/> is less than 0.</exception>
        /// <exception cref="System.InvalidOperationException">Increasing <see
        /// cref="CurrentCount"/> by <paramref name="signalCount"/> would cause
        /// <see cref="CurrentCount"/> to overflow.</exception>
        /// <exception cref="System.ObjectDisposedException">The <see
        /// cref="CountdownEvent"/> has been disposed.</exception>
        public bool TryAddCount(int signalCount)
        {
            // Zero or negative increments are rejected before any state is touched.
            if (signalCount <= 0)
                AppDomain.ThrowArgumentOutOfRangeException();

            ThrowIfDisposed();

            bool ret = false;
            bool set = false;

            Monitor.FastMutexEnter();
            // A latch already at zero cannot be re-armed by adding; the call returns false and
            // AddCount turns that into an exception.
            if (m_currentCount > 0)
            {
                int checkedCount = m_currentCount + signalCount;
                // If the sum does not grow the count, the addition wrapped past Int32.MaxValue, so
                // it is treated as overflow.
                if (checkedCount > m_currentCount)
                {
                    m_currentCount = checkedCount;
                    ret = true;
                }
                else
                {
                    set = true;

                }
            }

            // The mutex is released before the overflow exception is raised.
            Monitor.FastMutexLeave();    
            

            if (set)
                AppDomain.ThrowInvalidOperationException();

            return ret;
        }

        /// <summary>
        /// Resets the <see cref="CurrentCount"/> to the value of <see
        /// cref="InitialCount"/>.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">The event has been
        /// disposed.</exception>
        public void Reset()
        {
            ThrowIfDisposed();

            Monitor.FastMutexEnter();
            // Copied under the mutex so the decision about resetting the event uses the value just
            // stored.
            m_currentCount = m_initialCount;
            int resetCount = m_currentCount;
            Monitor.FastMutexLeave();

            // With an initial count of zero the event is left as it is, so a latch reset to zero
            // stays or remains in its prior signalled state.
            if (resetCount > 0)
                m_event.Reset();
        }

        /// <summary>
        /// Resets the <see cref="CurrentCount"/> to a specified value.
        /// </summary>
        /// <param name="count">The number of signals required to set the <see
        /// cref="CountdownEvent"/>.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="count"/> is
        /// less than 0.</exception>
        /// <exception cref="System.ObjectDisposedException">The event has been
        /// disposed.</exception>
        public void Reset(int count)
        {
            if (count < 0)
                AppDomain.ThrowArgumentOutOfRangeException();

            ThrowIfDisposed();

            Monitor.FastMutexEnter();
            // Reset(count) also replaces the initial count, so a later Reset() returns to this
            // value.
            m_initialCount = count;
            int priorCount = m_currentCount;
            m_currentCount = m_initialCount;
            Monitor.FastMutexLeave();

            // A zero count sets the event; otherwise the event is cleared only if the latch had
            // already fired, so waiters of an armed latch are not disturbed.
            if (count == 0)
                m_event.Set();
            else if (priorCount == 0)
                m_event.Reset();
        }
        #endregion

        #region Wait Methods
        /// <summary>
        /// Blocks the current thread until the timeout occurs.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">The event has been
        /// disposed.</exception>
        public void Wait()
        {
            Wait(Timeout.Infinite);
        }

        /// <summary>
        /// Blocks the current thread until the timeout occurs, while observing a
        /// <see
        /// cref="System.Threading.CancellationToken">CancellationToken</see>.
        /// </summary>
        /// <param name="cancellationToken">The <see
        /// cref="System.Threading.CancellationToken">CancellationToken</see> to
        /// observe.</param>
        /// <exception cref="System.OperationCanceledException"><paramref
        /// name="cancellationToken"/> has been canceled.</exception>
        /// <exception cref="System.ObjectDisposedException">The event has been
        /// disposed.</exception>
        public void Wait(CancellationToken cancellationToken)
        {
            Wait(Timeout.Infinite, cancellationToken);
        }


        /// <summary>
        /// Blocks the current thread until the timeout occurs.
        /// </summary>
        /// <param name="timeout">The number of milliseconds to wait, or <see
        /// cref="System.Threading.Timeout.Infinite">Timeout.Infinite</see> (-1) to
        /// wait indefinitely.</param>
        /// <returns>true if the <see cref="CountdownEvent"/> was set; otherwise,
        /// false.</returns>
        /// <exception cref="System.ObjectDisposedException">The event has been
        /// disposed.</exception>
        public bool Wait(TimeSpan timeout)
        {
            // Validate the timeout
            Int64 totalMilliseconds = (Int64)timeout.TotalMillisecondsAsLong;
            // Only -1 (infinite) and values that fit in an int are accepted before narrowing to
            // milliseconds.
            if (totalMilliseconds < -1 || totalMilliseconds > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();

            return Wait((int)totalMilliseconds);

        }
        /// <summary>
        /// Blocks the current thread until the timeout occurs, while observing a
        /// <see
        /// cref="System.Threading.CancellationToken">CancellationToken</see>.
        /// </summary>
        /// <param name="timeout">The number of milliseconds to wait, or <see
        /// cref="System.Threading.Timeout.Infinite">Timeout.Infinite</see> (-1) to
        /// wait indefinitely.</param>
        /// <param name="cancellationToken">The <see
        /// cref="System.Threading.CancellationToken">CancellationToken</see> to
        /// observe.</param>
        /// <returns>true if the <see cref="CountdownEvent"/> was set; otherwise,
        /// false.</returns>
        /// <exception cref="System.OperationCanceledException"><paramref
        /// name="cancellationToken"/> has been canceled.</exception>
        /// <exception cref="System.ObjectDisposedException">The event has been
        /// disposed.</exception>
        public bool Wait(TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Validate the timeout
            Int64 totalMilliseconds = timeout.TotalMillisecondsAsLong;
            if (totalMilliseconds < -1 || totalMilliseconds > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();


            return Wait((int)totalMilliseconds, cancellationToken);
        }

        /// <summary>
        /// Blocks the current thread until the timeout occurs, while observing a
        /// <see
        /// cref="System.Threading.CancellationToken">CancellationToken</see>.
        /// </summary>
        /// <param name="millisecondsTimeout">The number of milliseconds to wait, or <see
        /// cref="System.Threading.Timeout.Infinite">Timeout.Infinite</see> (-1) to
        /// wait indefinitely.</param>
        /// <returns>true if the <see cref="CountdownEvent"/> was set; otherwise,
        /// false.</returns>
        /// <exception cref="System.ObjectDisposedException">The event has been
        /// disposed.</exception>
        public bool Wait(int millisecondsTimeout)
        {
            // This overload does not check for disposal itself; it relies on the event's own wait.
            return m_event.WaitOne(millisecondsTimeout);
        }

        /// <summary>
        /// Blocks the current thread until the timeout occurs, while observing a
        /// <see cref="System.Threading.CancellationToken">CancellationToken</see>.
        /// </summary>
        /// <param name="millisecondsTimeout">The number of milliseconds to wait, or <see
        /// cref="System.Threading.Timeout.Infinite">Timeout.Infinite</see> (-1) to
        /// wait indefinitely.</param>
        /// <param name="cancellationToken">The <see
        /// cref="System.Threading.CancellationToken">CancellationToken</see> to
        /// observe.</param>
        /// <returns>true if the <see cref="CountdownEvent"/> was set; otherwise,
        /// false.</returns>
        /// <exception cref="System.OperationCanceledException"><paramref
        /// name="cancellationToken"/> has been canceled.</exception>
        /// <exception cref="System.ObjectDisposedException">The event has been
        /// disposed.</exception>
        public bool Wait(int millisecondsTimeout, CancellationToken cancellationToken)
        {

            bool rval = true;

            // Throw OCE if the token is already canceled
            cancellationToken.ThrowIfCancellationRequested();

            // Waits on both the latch and the token so cancellation ends the wait early.
            int waitHandleIndex = WaitHandle.WaitAny2(m_event, cancellationToken.WaitHandle, millisecondsTimeout);

            // 258 is the value this wait layer returns on timeout; any other index means one of
            // the two handles was signalled.
            if (waitHandleIndex == 258)
            {
                // Timed out
                rval = false;
            }

            // If the wait didn't set the event but the cancellation was requested, throw OCE.
            cancellationToken.ThrowIfCancellationRequested();

            // Return true if the wait was ended due to signal.
            return rval;
        }
        #endregion

        #region private helpers
        private void ThrowIfDisposed()
        {
            // Disposal is detected through the event, so this must run before any use of it.
            if (m_event.IsDisposed())
                AppDomain.ThrowObjectDisposedException();
        }
        #endregion
    }
}

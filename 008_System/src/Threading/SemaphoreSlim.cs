/*
 * A semaphore whose count is held in a WaitHandle made by CreateNew, with the maximum count capped
 * at 32767. The Wait overloads without a token map straight onto WaitOne. The token overloads use
 * WaitAny2 to wait on the semaphore and the token's handle together. If cancellation is seen after
 * the wait and the semaphore's handle ended it, the count just taken is given back with Add(1)
 * before OperationCanceledException is thrown.
 */
using System;





namespace System.Threading
{
    public class SemaphoreSlim : IDisposable
    {
        private WaitHandle m_waitHandle;

        public SemaphoreSlim(int initialCount)
            : this(initialCount, 32767)
        {
        }

        public SemaphoreSlim(int initialCount, int maxCount)
        {
            // initialCount is checked against maxCount before maxCount itself is checked. For
            // example, (5, 3) and (0, 0) both fail, while SemaphoreSlim(4) means (4, 32767) and
            // passes.
            if (initialCount < 0 || initialCount > maxCount)
                AppDomain.ThrowArgumentOutOfRangeException();

            if (maxCount <= 0 || maxCount > 32767)
                AppDomain.ThrowArgumentOutOfRangeException();

            m_waitHandle = WaitHandle.CreateNew(null, 4, initialCount, maxCount, true, false);
        }

        public int Release()
        {
            return Release(1);
        }

        public int Release(int releaseCount)
        {
            if (releaseCount < 1)
                AppDomain.ThrowArgumentOutOfRangeException();

            if (!m_waitHandle.Add(releaseCount))
                throw new SemaphoreFullException();

            return 0;
        }

        public int CurrentCount
        {
            get
            {
                return m_waitHandle.CurrentCount();
            }
        }

        public void Wait()
        {
            m_waitHandle.WaitOne();
        }

        public bool Wait(int millisecondsTimeout)
        {
            return m_waitHandle.WaitOne(millisecondsTimeout);
        }

        public bool Wait(TimeSpan timeout)
        {
            return m_waitHandle.WaitOne(timeout);
        }

        public void Wait(CancellationToken cancellationToken)
        {
            int waitHandleIndex = WaitHandle.WaitAny2(m_waitHandle, cancellationToken.WaitHandle, -1);

            // If the wait was ended by the cancellation, throw OCE.
            if (cancellationToken.IsCancellationRequested)
            {
                // Index 0 means the semaphore's own handle ended the wait, so a count was taken.
                // It is put back because the caller gets an exception instead of the slot.
                if (waitHandleIndex == 0)
                    m_waitHandle.Add(1);
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        public bool Wait(TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Validate the timeout
            Int64 totalMilliseconds = timeout.TotalMillisecondsAsLong;
            if (totalMilliseconds > Int32.MaxValue || totalMilliseconds < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            return Wait((int)totalMilliseconds, cancellationToken);
        }

        public bool Wait(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            if (millisecondsTimeout < -1)
                AppDomain.ThrowArgumentOutOfRangeException();

            bool acquired = true;

            int waitHandleIndex = WaitHandle.WaitAny2(m_waitHandle, cancellationToken.WaitHandle, millisecondsTimeout);

            if (waitHandleIndex == 258)
            {
                // Timed out
                acquired = false;
            }

            // Cancellation is checked after both a successful and a timed-out wait, so a token
            // canceled during the wait takes precedence over either result.
            if (cancellationToken.IsCancellationRequested)
            {
                if (waitHandleIndex == 0)
                    m_waitHandle.Add(1);
                cancellationToken.ThrowIfCancellationRequested();
            }

            return acquired;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            m_waitHandle.Dispose();
        }

        public WaitHandle AvailableWaitHandle
        {
            get
            {
                // Disposal is checked before the handle is handed out, so callers can wait on it
                // directly, but not once Dispose has run.
                if (m_waitHandle.IsDisposed())
                    AppDomain.ThrowObjectDisposedException();

                return m_waitHandle;
            }
        }
    }
}

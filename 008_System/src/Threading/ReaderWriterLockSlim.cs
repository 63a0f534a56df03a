/*
 * A reader/writer lock whose work is done by a WaitHandle made with CreateNew and kept in
 * m_waitHandle. The Enter methods wait with no time limit and discard the result. The Try methods
 * pass the timeout through and return whether the lock was taken. The Exit methods report a false
 * result through WaitHandle.ErrorHandler, using the same code for all three lock kinds.
 * Upgradeable mode is the read-lock call with its flag set to true. Waiting counts come from
 * GetState3, while recursion counts and held flags come from GetState2, and each property reads
 * the native state afresh.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;





namespace System.Threading
{
    public class ReaderWriterLockSlim : IDisposable
    {
        private WaitHandle m_waitHandle;

        public ReaderWriterLockSlim()
        {
            // The last argument is false here, the same value the policy constructor passes for
            // any policy other than SupportsRecursion, so both constructors create the same kind
            // of handle.
            m_waitHandle = WaitHandle.CreateNew(null, 11, 1, 1, true, false);
        }

        public ReaderWriterLockSlim(LockRecursionPolicy recursionPolicy)
        {
            bool supportsRecursion = false;
            // Only LockRecursionPolicy.SupportsRecursion sets the flag; any other value leaves it
            // false.
            if (recursionPolicy == LockRecursionPolicy.SupportsRecursion)
                supportsRecursion = true;

            m_waitHandle = WaitHandle.CreateNew(null, 11, 1, 1, true, supportsRecursion);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
        }

        public void EnterReadLock()
        {
           // Waits with -1, meaning no limit, as a plain reader; the false flag separates this
           // from the upgradeable entry.
           m_waitHandle.EnterReadLock(-1,false);
        }

        public bool TryEnterReadLock(int millisecondsTimeout)
        {
            bool acquired = m_waitHandle.EnterReadLock(millisecondsTimeout, false);

            return acquired;
        }

        public void ExitReadLock()
        {
            if (!m_waitHandle.ExitReadLock(false))
            {
                WaitHandle.ErrorHandler(0xA);
            }
        }

        public void EnterUpgradeableReadLock()
        {
            // The same call as EnterReadLock except for the true flag, which is how every
            // upgradeable method in this class selects that mode.
            m_waitHandle.EnterReadLock(-1, true);
        }

        public bool TryEnterUpgradeableReadLock(int millisecondsTimeout)
        {
            return m_waitHandle.EnterReadLock(millisecondsTimeout, true);
        }

        public void ExitUpgradeableReadLock()
        {
            if (!m_waitHandle.ExitReadLock(true))
            {
                WaitHandle.ErrorHandler(0xA);
            }
        }

        public void EnterWriteLock()
        {
            m_waitHandle.EnterWriteLock(-1);
        }

        public bool TryEnterWriteLock(int millisecondsTimeout)
        {
            return m_waitHandle.EnterWriteLock(millisecondsTimeout);
        }

        public void ExitWriteLock()
        {
            if (!m_waitHandle.ExitWriteLock())
            {
                WaitHandle.ErrorHandler(0xA);
            }
        }

        /// <summary>
        /// GetState3 fills all three waiting counts in one call, and each property keeps one and
        /// discards the rest. Reading two of these properties therefore gives two separate
        /// snapshots, which may not agree.
        /// </summary>
        public unsafe int WaitingReadCount
        {
            get {
                void* waitHandle = m_waitHandle.waitHandleInternal;
                int reader = 0;
                int writer = 0;
                int upgrade = 0;

                WaitHandleInternal.GetState3(waitHandle , ref reader, ref writer, ref upgrade);

                return reader;
            }
        }

        public unsafe int WaitingWriteCount
        {
            get {
                void* waitHandle = m_waitHandle.waitHandleInternal;
                int reader = 0;
                int writer = 0;
                int upgrade = 0;

                WaitHandleInternal.GetState3(waitHandle, ref reader, ref writer, ref upgrade);

                return writer;
            }
        }

        public unsafe int WaitingUpgradeCount
        {
            get {
                void* waitHandle = m_waitHandle.waitHandleInternal;
                int reader = 0;
                int writer = 0;
                int upgrade = 0;

                WaitHandleInternal.GetState3(waitHandle, ref reader, ref writer, ref upgrade);

                return upgrade;
            }
        }

        /// <summary>
        /// Recursion counts come from GetState2, with the first output used as the read count, the
        /// second as the write count and the third as the upgrade count. If the query fails, each
        /// property returns 0.
        /// </summary>
        public unsafe int RecursiveReadCount
        {
            get {
                int numReleases = 0;
                int index = 0;
                int threadOwnerShip = 0;
                int result = 0;

                if (WaitHandleInternal.GetState2(m_waitHandle.waitHandleInternal, out index, out numReleases, out threadOwnerShip))
                    result = index;
                return result;
            }
        }

        public unsafe int RecursiveWriteCount
        {
            get {
                int numReleases = 0;
                int index = 0;
                int threadOwnerShip = 0;
                int result = 0;

                if (WaitHandleInternal.GetState2(m_waitHandle.waitHandleInternal, out index, out numReleases, out threadOwnerShip))
                    result = numReleases;
                return result;
            }
        }

        public unsafe int RecursiveUpgradeCount
        {
            get {           
                int numReleases = 0;
                int index = 0;
                int threadOwnerShip = 0;
                int result = 0;

                if (WaitHandleInternal.GetState2(m_waitHandle.waitHandleInternal, out index, out numReleases, out threadOwnerShip))
                    result = threadOwnerShip;
                return result;
            }
        }

        public unsafe bool IsReadLockHeld
        {
            get
            {
                bool result = false;
                int numReleases = 0;
                int index = 0;
                int threadOwnerShip = 0;

                // Held for reading whenever the read count is positive, without the
                // zero-write-count condition that ReaderWriterLock.IsReaderLockHeld adds.
                if (WaitHandleInternal.GetState2(m_waitHandle.waitHandleInternal, out index, out numReleases, out threadOwnerShip) && index > 0)
                    result = true;
                return result;

            }
        }

        public unsafe bool IsWriteLockHeld
        {
            get
            {
                bool result = false;
                int numReleases = 0;
                int index = 0;
                int threadOwnerShip = 0;

                // Only the write count decides the result, and a failed query reports false.
                if (WaitHandleInternal.GetState2(m_waitHandle.waitHandleInternal,out index,out numReleases,out threadOwnerShip) && numReleases > 0)
                    result = true;
                return result;
            }
        }
    }
}

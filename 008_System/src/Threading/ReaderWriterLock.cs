/*
 * A reader/writer lock layered on the WaitHandle base, whose EnterReadLock, EnterWriteLock and
 * matching Exit calls do the locking. This class adds timeout checks, turns false results into
 * exceptions and keeps a writer sequence number. Lock state is read back through GetState2, whose
 * first two outputs are used as reader and writer counts. Every writer acquisition, including an
 * upgrade, increments m_writerSeqNum so AnyWritersSince can tell whether a writer ran after a
 * saved WriterSeqNum. ReleaseLock and RestoreLock work as a pair through a LockCookie that records
 * the handle and the released counts.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;





namespace System.Threading
{
	public sealed class ReaderWriterLock : WaitHandle
	{
        private unsafe void* m_writerThreadId;
        private int m_writerSeqNum;

        public unsafe ReaderWriterLock()
        {
            Create(null, 10, 1, 1, true, true);
            // The sequence starts at 1, so AnyWritersSince(0) is already true before any writer
            // has acquired the lock.
            m_writerSeqNum = 1;
            m_writerThreadId = ThreadInternal.GetCurrentThreadId();
        }
		
		public unsafe bool IsReaderLockHeld
		{
			get
			{

                bool result = false;
                int numReleases = 0;
                int index = 0;
                int threadOwnerShip = 0;

                // The lock counts as held for reading only when the query succeeds, the first
                // count is positive and the second is zero, so a thread holding both read and
                // write levels gets false here.
                if (WaitHandleInternal.GetState2(waitHandleInternal, out index, out numReleases, out threadOwnerShip) && numReleases == 0 && index > 0)
                    result = true;
                return result;

			}
		}

		public unsafe bool IsWriterLockHeld
		{
			get
			{
                bool result = false;
                int numReleases = 0;
                int index = 0;
                int threadOwnerShip = 0;

                // Only the second count is checked, so readers have no effect on the result.
                if (WaitHandleInternal.GetState2(waitHandleInternal, out index, out numReleases, out threadOwnerShip) && numReleases > 0)
                    result = true;
                return result;
			}
		}

		public int WriterSeqNum
		{
			get
			{
				return m_writerSeqNum;
			}
		}
		
		
		public void AcquireReaderLock(int millisecondsTimeout)
		{
            // A false result from EnterReadLock is turned into an exception, so callers never see
            // a plain failure return.
            if (!EnterReadLock(millisecondsTimeout, false))
                WaitHandle.ThrowApplicationException();
            return;
		}
		
        public void AcquireReaderLock(TimeSpan timeout)
        {
            // Validate the timeout
            Int64 totalMilliseconds = (Int64)timeout.TotalMillisecondsAsLong;
            // The range check comes before the narrowing cast, so a span longer than
            // Int32.MaxValue milliseconds is rejected instead of wrapping to a wrong int.
            if (totalMilliseconds < -1 || totalMilliseconds > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();

            AcquireReaderLock((int)totalMilliseconds);
        }
 
		public void ReleaseReaderLock()
		{
            if (!ExitReadLock(false))
                WaitHandle.ThrowApplicationException();
		}
		
		
		/// <summary>
		/// Releases the upgradeable read side taken by UpgradeToWriterLock; the true argument
		/// selects the upgradeable variant.
		/// </summary>
		private void ReleaseUgradeReaderLock()
		{            
            if (!ExitReadLock(true))
                WaitHandle.ThrowApplicationException();
		}

        private void EnterUgradeReaderLock()
        {
            if (!EnterReadLock(-1, true))
                WaitHandle.ThrowApplicationException();
        }
		
		
		public void AcquireWriterLock(int millisecondsTimeout)
		{
            if (!EnterWriteLock(millisecondsTimeout))
                WaitHandle.ThrowApplicationException();

            // Records this writer so that AnyWritersSince reports true for any sequence number
            // read before it.
            m_writerSeqNum++;
		}
		
		public void AcquireWriterLock(TimeSpan timeout)
		{
            Int64 totalMilliseconds = (Int64)timeout.TotalMillisecondsAsLong;
            if (totalMilliseconds > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();

            AcquireWriterLock((int)totalMilliseconds);
		}
		
		public void ReleaseWriterLock()
		{
            if (!ExitWriteLock())
                WaitHandle.ThrowApplicationException();
		}
		
		public LockCookie UpgradeToWriterLock(TimeSpan timeout)
		{
            // Validate the timeout
            Int64 totalMilliseconds = (Int64)timeout.TotalMillisecondsAsLong;
            if (totalMilliseconds < -1 || totalMilliseconds > Int32.MaxValue)
                AppDomain.ThrowArgumentOutOfRangeException();

            return UpgradeToWriterLock((int)totalMilliseconds);
		}
		
		
		public unsafe LockCookie UpgradeToWriterLock(int millisecondsTimeout)
		{
			if (millisecondsTimeout < -1)
				AppDomain.ThrowArgumentException();

            // The upgrade takes an upgradeable read lock, then the write lock, and is counted as a
            // writer for sequence purposes.
            if(!EnterReadLock(millisecondsTimeout,true))
                WaitHandle.ThrowApplicationException();

            // If the write lock cannot be taken, the upgradeable read lock acquired just before is
            // released, so a failed upgrade does not keep it.
            if (!EnterWriteLock(millisecondsTimeout))
            {
                ExitReadLock(true);
                WaitHandle.ThrowApplicationException();
            }

            m_writerSeqNum++;

            return new LockCookie(waitHandleInternal);
		}
		
		
		public unsafe void DowngradeFromWriterLock(ref LockCookie lockCookie)
		{
			if (!lockCookie.IsWaitHandle(waitHandleInternal)) 
				WaitHandle.ThrowApplicationException();

            // Undoes UpgradeToWriterLock in reverse order: first the write lock, then the
            // upgradeable read lock taken before it.
            if(!ExitWriteLock())
                WaitHandle.ThrowApplicationException();

            ReleaseUgradeReaderLock();
		}
		
        public unsafe LockCookie ReleaseLock()
        {
            int readerCount = 0;
            int writerCount = 0;
            int threadOwnerShip = 0;
            // The first two outputs give the reader and writer counts to release; a positive third
            // output makes the call refuse with InvalidOperationException.
            WaitHandleInternal.GetState2(waitHandleInternal, out readerCount, out writerCount, out threadOwnerShip);

            if (threadOwnerShip > 0)
                AppDomain.ThrowInvalidOperationException();
            
            //there might thread contension risk if hold read lock is released but the following
            //actions are not protected with a lock
            for (int i = 0; i < readerCount; i++)
            {
                // Each recursion level is released once, readers before writers. For example, two
                // read levels and one write level give two ReleaseReaderLock calls and one
                // ReleaseWriterLock call, and the cookie stores 2 and 1.
                ReleaseReaderLock();
            }

            for (int i = 0; i < writerCount; i++) 
            {
                ReleaseWriterLock();
            }

            return new LockCookie(waitHandleInternal,readerCount, writerCount);
        }
		
        public unsafe void RestoreLock(ref LockCookie lockCookie)
        {
            if (!lockCookie.IsWaitHandle(waitHandleInternal)) 
				WaitHandle.ThrowApplicationException();

            int toRestoreReaderReclusionCount = 0;
            int toRestoreWriterReclusionCount = 0;

            // Restores levels in the reverse order of ReleaseLock, writer levels first and then
            // reader levels, each waiting without a timeout.
            lockCookie.GetRecursion(out toRestoreReaderReclusionCount, out toRestoreWriterReclusionCount);


            //there might thread contension risk if hold read lock is released but the following
            //actions are not protected with a lock
            for (int i = 0; i < toRestoreWriterReclusionCount; i++) 
            {
                AcquireWriterLock(-1);
            }

            for (int i = 0; i < toRestoreReaderReclusionCount; i++)
            {
                AcquireReaderLock(-1);
            }
        }
		
		public bool AnyWritersSince(int seqNum)
		{
			// The comparison is strict, so passing the current WriterSeqNum returns false until
			// another writer acquires the lock.
			return m_writerSeqNum > seqNum;
		}
    }
}

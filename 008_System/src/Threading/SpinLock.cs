using System;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using System.Security.Permissions;





namespace System.Threading
{
	/// <summary>
	/// Provides a mutual exclusion lock primitive where a thread trying to acquire the lock waits in a loop repeatedly checking 
	/// until the lock becomes available.
	/// </summary>
	/// <remarks>
	/// <para>
	/// "Spinning" can be an efficient way of acquiring a lock when contention is low and the 
	/// lock is held by another thread for only a very short amount of time.  Spinning, however, can be
	/// very inefficient when the lock is held for "long" periods of time and other threads are contending for
	/// the lock.  
	/// </para>
	/// <para>The <see cref="SpinLock"/> structure is a value type for performance reasons. 
	/// This means that 
	/// you should never copy an instance of a <see cref="SpinLock"/>.  Doing so will create a new, 
	/// independent <see cref="SpinLock"/> which does not interact with the original.
	/// For this reason, <see cref="SpinLock"/> does not
	/// provide the <see cref="object.ToString"/> method, as users might inadvertently expect
	/// object identity based on the <see cref="object.ToString"/> and string
	/// equality tests.
	/// </para>
	/// <para>
	/// There are two versions of this lock.  One that tracks thread ownership and one that doesn't.
	/// </para>
	/// <para>
	/// <see cref="SpinLock"/> should be used sparingly and only in the cases where you've measured perf wins 
	/// using it instead of one of the other synchronization primitives.
	/// </para>
	/// <para>
	/// NOTES TO CALLERS<br></br>
	/// Since <see cref="SpinLock"/> is a value type. You must never make copies of a <see cref="SpinLock"/> instance (by
	/// for example passing it by value to another method). Otherwise you will get a new lock which is not a copy of the original
	/// but completely unrelated.
	/// </para>
	/// </remarks>
	/// <seealso cref="SpinWait"/>
	/// <seealso cref="System.Threading.Monitor"/>
	/// <seealso cref="System.Threading.Interlocked"/>
	public struct SpinLock
	{
		/// <summary>
		/// All lock state lives in the native handle; copying the struct copies the reference, so
		/// copies share one handle.
		/// </summary>
		private WaitHandle m_waitHandle; 

		public SpinLock(bool enableThreadOwnerTracking)
		{
			// A handle with count 1 and maximum 1 acts as the lock: a successful wait takes it,
			// adding 1 releases it.
			m_waitHandle = WaitHandle.CreateNew(null, 12, 1, 1, true, enableThreadOwnerTracking);
			m_waitHandle.m_isOwnershipTracking = enableThreadOwnerTracking;
		}

		public bool IsHeld
		{
			get
			{
                unsafe{

				    bool ret = false;				
				    int index = -1;
                    void* threadIdPtr = null;
                    WaitHandleInternal.GetState1(m_waitHandle.waitHandleInternal, ref index, ref threadIdPtr);
                    // An index of 0 from the state query means the handle is currently taken.
                    if (index == 0)
    					ret = true;
				
				    return ret;
                }
			}
		}

		public bool IsHeldByCurrentThread
		{
			get
			{
                unsafe{

				    // Owner queries are only meaningful when the lock was created with tracking,
				    // so other locks throw.
				    if (!m_waitHandle.m_isOwnershipTracking)
					    AppDomain.ThrowInvalidOperationException();

				    bool ret=false;				
				    int index = -1;
    				void* threadIdPtr = null;
    				WaitHandleInternal.GetState1(m_waitHandle.waitHandleInternal, ref index, ref threadIdPtr);
    				// Held by the caller only when taken and the recorded owner id matches this
    				// thread.
    				if (index == 0 && threadIdPtr == ThreadInternal.GetCurrentThreadId() )
    					ret = true;

				    return ret;
                }
			}
		}

		public  bool IsThreadOwnerTrackingEnabled
        {
            get
            {
                return m_waitHandle.m_isOwnershipTracking;
            }
        }




		#region Enter methods

		/// <summary>
		/// <para>
		/// Acquires the lock in a reliable manner, such that even if an exception occurs within the method call, 
		/// <paramref name="lockTaken"/> can be examined reliably to
		/// determine whether the lock was acquired.
		/// </para>
		/// </summary>
		/// <param name="lockTaken">
		/// True if the lock is acquired; otherwise, false. <paramref name="lockTaken"/> must be initialized to false prior to calling this method.
		/// </param>
		/// <exception cref="System.Threading.LockRecursionException">
		/// The current thread has already acquired the lock.
		/// </exception>
		public void Enter(ref bool lockTaken)
		{
			TryEnter(-1, ref lockTaken);
		}

		/// <summary>
		/// <para>
		/// Attempts to acquire the lock in a reliable manner, such that even if an
		/// exception occurs within the method call, <paramref name="lockTaken"/> can be examined reliably to
		/// determine whether the lock was acquired.
		/// </para>
		/// </summary>
		/// <param name="lockTaken">
		/// True if the lock is acquired; otherwise, false. <paramref name="lockTaken"/>
		/// must be initialized to false prior to calling this method.
		/// </param>
		/// <exception cref="System.Threading.LockRecursionException">
		/// The current thread has already acquired the lock.
		/// </exception>
		public void TryEnter(ref bool lockTaken)
		{
			TryEnter(0, ref lockTaken);
		}

		/// <summary>
		/// <para>
		/// Attempts to acquire the lock in a reliable manner
		/// </para>
		/// </summary>
		/// <param name="timeout">
		/// A <see cref="System.TimeSpan"/> that represents the number of milliseconds to wait, or a <see
		/// cref="System.TimeSpan"/> that represents -1 milliseconds to wait indefinitely.
		/// </param>
		/// <param name="lockTaken">
		/// True if the lock is acquired; otherwise, false. <paramref name="lockTaken"/>
		/// must be initialized to false prior to calling this method.
		/// </param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="timeout"/> is a negative number other than -1 milliseconds, which represents an
		/// infinite time-out -or- timeout is greater than
		/// <seealso cref="int.MaxValue"/>.
		/// </exception>
		/// <exception cref="System.Threading.LockRecursionException">
		/// The current thread has already acquired the lock.
		/// </exception>
		public void TryEnter(TimeSpan timeout, ref bool lockTaken)
		{
			// Validate the timeout
			Int64 totalMilliseconds = (Int64)timeout.TotalMillisecondsAsLong;
			if (totalMilliseconds < -1 || totalMilliseconds > Int32.MaxValue)
				AppDomain.ThrowArgumentOutOfRangeException();

			TryEnter((int)totalMilliseconds, ref lockTaken);
		}

		/// <summary>
		/// <para>
		/// Attempts to acquire the lock in a reliable manner
		/// </para>
		/// </summary>
		/// <param name="millisecondsTimeout">
		/// The number of milliseconds to wait, or <see cref="System.Threading.Timeout.Infinite"/> (-1) to wait indefinitely.
		/// </param>
		/// <param name="lockTaken">
		/// True if the lock is acquired; otherwise, false. <paramref name="lockTaken"/> must be initialized to false.
		/// </param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="millisecondsTimeout"/> is a negative number other than -1, which represents an
		/// infinite time-out.
		/// </exception>
		/// <exception cref="System.Threading.LockRecursionException">
		/// The current thread has already acquired the lock.
		/// </exception>
		public void TryEnter(int millisecondsTimeout, ref bool lockTaken)
		{

			// Validate inputs
			if(millisecondsTimeout < Timeout.Infinite)
				AppDomain.ThrowArgumentOutOfRangeException();

			// lockTaken must start false so that on return it alone tells whether this call took
			// the lock.
			if(lockTaken)
				AppDomain.ThrowArgumentException();
			
			//
			// Check whether lock is already held
			//
			if (m_waitHandle.m_isOwnershipTracking)
			{
				
				//
				// We are in thread tracking mode
				//
				if(IsHeldByCurrentThread)
					AppDomain.ThrowLockRecursionException();
			} 

			// Ten zero-timeout attempts spin briefly before falling back to a blocking wait.
			for (int i = 0; i < 10; i++){
                if (m_waitHandle.WaitOne(0))
                {
                    lockTaken = true;
                    return;
                }
            }

            // A zero timeout means try only; the spin above was the whole attempt.
            if (millisecondsTimeout != 0 && m_waitHandle.WaitOne(millisecondsTimeout))
            {
                lockTaken = true;
            }
		}
		#endregion

		#region Exit methods
		public void Exit()
		{

			if (m_waitHandle.m_isOwnershipTracking){
				// With tracking, only the owning thread may release; without it any thread can.
				if (!IsHeldByCurrentThread)
					AppDomain.ThrowSynchronizationLockException();
			}

	
			// Adding 1 to the handle returns it to its free state and wakes one waiter.
			m_waitHandle.Add(1);
			
			// From here on the lock is released
		}
		
		/// <summary>
		/// This version provides the same functionality as <see cref="SpinLock.Exit()"/>.
		/// </summary>
		public void Exit(bool useMemoryBarrier)
		{
			// The barrier flag is ignored; both overloads release the same way.
			Exit();
		}
		#endregion
	}
}

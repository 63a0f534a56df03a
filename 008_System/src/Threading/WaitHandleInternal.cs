/*
 * Declares entry points behind wait handles, each addressed by an untyped implementation pointer.
 * They cover creating or opening a named handle in a domain, setting its counts and reset mode,
 * and waiting on one, all or any handles. They also cover adding to and releasing its count,
 * entering and exiting reader and writer locks, and querying state. The class carries the Native
 * attribute; its managed bodies return null or false.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Eclr.Internal;

namespace System.Threading {
[Native]
internal static class WaitHandleInternal
{
	internal unsafe static void* Create (void* pDomainHandle, object parent, 
		string name, int waitHandleType)
	{
		// There is only EClrWaitHandle implementation
		// there is no need to implement waitHandleType
		return null;
	}

	internal unsafe static void* Open (void* pDomainHandle, object parent, 
		string name, ref int waitHandleType, ref int refcount)
	{
		// There is only EClrWaitHandle implementation
		// there is no need to implement waitHandleType
		return null;
	}

	        internal static unsafe bool SetProperties (void* pWaitHandleImpl, int initialCount, int maximumCount, bool autoReset, bool threadIdentity)
        {
            return false;
        }

	internal static unsafe void Destroy (void* pWaitHandleImpl)
	{
		// We don't destroying handle with explicit method.
		// Instead we just given up or set ClosebaleWaitHandle
		// marker interface and implemented ReleaseHandle
	}

	internal static unsafe void Interrupt (void* pWaitHandleImpl)
	{
	}


	
        /// <summary>
        /// exccode comes back by ref as an error code. ManualResetEventSlim ignores code 21 and
        /// passes any other positive code to WaitHandle.ErrorHandler. It also calls this with a
        /// timeout of 0 to poll without blocking and -1 to wait with no limit.
        /// </summary>
        internal static unsafe bool WaitOne (void* pWaitHandleImpl, int timeout_ms, 
                                                      ref int exccode)
	{
            return false;
	}

	        internal static unsafe bool EnterReadLock(void* pWaitHandleImpl, int timeout_ms, ref int exccode, bool upgradeable)
        {
            return false;
        }

	        internal static unsafe bool EnterWriteLock(void* pWaitHandleImpl, int timeout_ms, ref int exccode)
        {
            return false;
        }
	        /// <summary>
	        /// ManualResetEventSlim's Set calls Add with a count of 1, and its Reset calls Release
	        /// with a count of 1.
	        /// </summary>
	        internal static unsafe bool Add(void* pWaitHandleImpl, int addCount)
        {
            return false;
        }
	        internal static unsafe bool Add2(void* pWaitHandleImpl, int addCount, ref int prevCount)
        {
            return false;
        }
		        internal static unsafe bool ExitReadLock(void* pWaitHandleImpl, bool upgradeable)
        {
            return false;
        }
	        internal static unsafe bool ExitWriteLock(void* pWaitHandleImpl)
        {
            return false;
        }

	        internal static unsafe bool Release(void* pWaitHandleImpl, 
            int releaseCount)
        {
            return false;
        }

	        internal static unsafe bool Release2(void* pWaitHandleImpl, 
            int releaseCount, ref int prevCount)
        {
            return false;
        }

	        /// <summary>
	        /// ppWaitHandle points to an array of count implementation pointers.
	        /// </summary>
	        internal static unsafe bool WaitAll(void** ppWaitHandle, 
            int count, int timeout_ms, 
            ref int exccode)
        {
            return false;
        }

	        internal static unsafe bool WaitAny(void** ppWaitHandle, 
            int count, int timeout_ms, 
            ref int index, ref int exccode)
        {
            return false;
        }

		        internal unsafe static bool GetState1 (void* pWaitHandleImpl, ref int count, ref void* threadId) {
            return false;
        }
        /// <summary>
        /// All three outputs are assigned before returning, as C# requires of out parameters.
        /// </summary>
        internal unsafe static bool GetState2 (void* pWaitHandleImpl, out int readRecursion, out int writeRecursion, out int upgradeRecursion ) {
            readRecursion = 0; writeRecursion = 0; upgradeRecursion = 0;
            return false;
        }
        internal unsafe static bool GetState3 (void* pWaitHandleImpl, 
            ref int waitingReadCount, ref int waitingWriteCount, ref int waitingUpgradeCount) {
            return false;
        }
    }
}

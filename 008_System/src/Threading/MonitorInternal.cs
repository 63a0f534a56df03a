/*
 * Declares entry points for monitor locking, waiting and pulsing on an object, a fast mutex keyed
 * by a GC heap pointer, and standalone mutexes created, entered, left and destroyed by pointer.
 * Interlocked and Volatile bracket their accesses with FastMutexEnter and FastMutexLeave. The
 * class carries the Native attribute; its managed bodies return false, null or nothing.
 */
using System.Runtime.CompilerServices;
using Eclr.Internal;

namespace System.Threading
{

[Native]
internal static class MonitorInternal {

	internal static bool Enter(object lockObj)
	{
		return false;
	}

	internal static bool Leave(object lockObj)
	{
		return false;
	}

	internal static bool Leave2(object lockObj)
	{
		return false;
	}

	internal static bool Enter3(object lockObj, int timeout_ms,
                                	  ref int exccode)
	{
		return false;
	}

	internal static bool Wait(object lockObj, int timeout_ms,
                                	  ref int exccode)
	{
		return false;
	}

	internal static bool Pulse(object lockObj, bool pulseAll)
	{
		return false;
	}

	internal static bool IsEntered(object lockObj)
	{
		return false;
	}

	internal unsafe static void* GetWaitHandle(object lockObj)
	{
		return null;
	}

	internal unsafe static void FastMutexEnter(void* pGcHeap) {
		return;
	}

	internal unsafe static void FastMutexLeave(void* pGcHeap) {
		return;
	}

	internal unsafe static void* MutexCreate() {
		return null;
	}
	internal unsafe static void MutexEnter(void* pMutex) {
	}
	
	internal unsafe static void MutexLeave(void* pMutex) {
	}
	
	internal unsafe static void MutexDestroy(void* pMutex) {
	}

}

}

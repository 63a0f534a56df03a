/*
 * Declares entry points for threads. A thread is created from a thread object, a start delegate
 * and a stack size. It is then started, suspended, resumed, interrupted, aborted and released
 * through the returned pointer. The class also covers sleeping, setting priority and queries about
 * state and the current thread. The class carries the Native attribute; its managed bodies return
 * null, false, 0, -1 or nothing.
 */
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using Eclr.Internal;

namespace System.Threading {
[Native]
internal static class ThreadInternal
{
	
	internal unsafe static void* Create(object threadObject, 
		object start, int maxStackSize)
	{
		return null;
	}
	internal unsafe static void Release(void* pThreadimpl)
	{
	}
	
	internal unsafe static void Start(void* pThreadimpl)
	{
	}
	internal unsafe static void Resume(void* pThreadimpl)
	{
	}
	internal unsafe static void Suspend(void* pThreadimpl)
	{
	}
	internal unsafe static void Interrupt(void* pThreadimpl)
	{
	}
	internal unsafe static void Abort(void* pThreadimpl)
	{
	}
	internal static bool Sleep(int ms_sleep)
	{
		return false;
	}
	internal static void NanoSleep(int nano_sleep)
	{
	}
	//recursion problem - use = IsAlive
	internal unsafe static int GetState(void* pThreadimpl)
	{
		return 0;
	}
	//recursion problem - use = CurrentThread
	internal static object GetCurrentThread()
	{
		return null;
	}
	internal unsafe static void* GetCurrentThreadId()
	{
		return null;
	}
	internal static int GetCurrentThreadHandle()
	{
		return 0;
	}
	internal unsafe static int GetHandle(void* pThreadimpl)
	{
		return -1;
	}
	internal unsafe static int SetPriority(void* pThreadimpl, int prio)
	{
		return 0;
	}

	internal static bool IsCurrentThreadAborted()
	{
		return false;
	}
}
}

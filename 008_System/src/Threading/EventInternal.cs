/*
 * Declares entry points for an event object addressed by the untyped pointer that Create returns:
 * set, reset, wait with a millisecond timeout and an interrupted flag, and release. The class
 * carries the Native attribute; its managed bodies return null, false or nothing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Eclr.Internal;

namespace System.Threading {
[Native]
internal static class EventInternal
{
	internal unsafe static void* Create(object eventObject, 
		bool initialState, bool autoResetMode)
	{
		return null;
	}
	internal unsafe static bool Set(void* pEventimpl)
	{
		return false;
	}
	internal unsafe static bool Reset(void* pEventimpl)
	{
		return false;
	}
	internal unsafe static bool WaitOne(void* pEventimpl, int timeout, 
					    ref bool interrupted)
	{
		return false;
	}
	internal unsafe static void Release(void* pEventimpl)
	{
	}
}

}

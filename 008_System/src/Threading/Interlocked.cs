/*
 * Provides read-modify-write operations on ints, longs, floats, doubles, native ints and
 * references. Each locking operation brackets a plain read and write with FastMutexEnter and
 * FastMutexLeave on AppDomain.GCHeapHandle. That makes them exclusive only with other code that
 * holds the same mutex, such as Volatile's 64-bit accesses. Exchange and CompareExchange return
 * the old value, while Add, Increment and Decrement return the new one.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using Eclr.Internal;

namespace System.Threading
{

public static class Interlocked {
	/* for now just hack in a global locking mechanism since mono doesn't support .net 4 atomic instructions yet */
	public unsafe static int Exchange(ref int location1, int value) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			// Returns the value held before the write: with location1 = 5 and value 9, location1
			// becomes 9 and 5 is returned.
			int ret = location1;
			location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static long Exchange(ref long location1, long value) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			long ret = location1;
			location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static float Exchange(ref float location1, float value) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			float ret = location1;
			location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static double Exchange(ref double location1, double value) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			double ret = location1;
			location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static nint Exchange(ref nint location1, nint value) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			nint ret = location1;
			location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	[SkipLocalRoot]
	public unsafe static object Exchange(ref object location1, object value)
	{
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			object ret = location1;
			location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}
 
	public static T Exchange<T>(ref T location1, T value)
		where T : class
	{
		T ret = location1;
		location1 = value;
		return ret;
	}
  
	/// <summary>
	/// Stores value only when location1 equals comparand, and always returns what was there. With
	/// location1 = 3, comparand 3 and value 7, 7 is stored and 3 returned; with comparand 4, 3
	/// stays and 3 is returned. A caller knows it won by comparing the result with comparand.
	/// </summary>
	public unsafe static int CompareExchange(ref int location1, int value, int comparand) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			int ret = location1;
			if (location1 == comparand)
				location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static long CompareExchange(ref long location1, long value, long comparand) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			long ret = location1;
			if (location1 == comparand)
				location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	/// <summary>
	/// Float == means a NaN in location1 never matches, not even a NaN comparand, so no swap
	/// happens; 0.0 and -0.0 compare equal and do swap.
	/// </summary>
	public unsafe static float CompareExchange(ref float location1, float value, float comparand) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			float ret = location1;
			if (location1 == comparand)
				location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static double CompareExchange(ref double location1, double value, double comparand) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			double ret = location1;
			if (location1 == comparand)
				location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	/// <summary>
	/// Compares references, not Equals: two equal strings held in different objects do not match.
	/// </summary>
	[SkipLocalRoot]
	public unsafe static object CompareExchange(ref object location1, object value, object comparand)
	{
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			object ret = location1;
			if (location1 == comparand)
				location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}
    
	public unsafe static T CompareExchange<T>(ref T location1, T value, T comparand)
		where T : class
	{
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			T ret = location1;
			if ((object)location1 == (object)comparand)
				location1 = value;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);

		return ret;
	}
  
	/// <summary>
	/// Returns the sum after the add: location1 = 10 and value -3 store and return 7.
	/// </summary>
	public unsafe static int Add(ref int location1, int value) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			location1 += value;
			int ret = location1;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static long Add(ref long location1, long value) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			location1 += value;
			long ret = location1;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	/// <summary>
	/// Returns the value after the step: 0 becomes 1 and 1 is returned.
	/// </summary>
	public unsafe static int Increment(ref int location) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			location++;
			int ret = location;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static long Increment(ref long location) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			location++;
			long ret = location;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static int Decrement(ref int location) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			location--;
			int ret = location;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public unsafe static long Decrement(ref long location) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			location--;
			long ret = location;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	/// <summary>
	/// Taking the mutex keeps this 64-bit read from interleaving with the locked writes of the
	/// other long overloads.
	/// </summary>
	public unsafe static long Read(ref long location) {
		MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
			long ret = location;
		MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		
		return ret;
	}

	public static void MemoryBarrier() {
	}
}

}

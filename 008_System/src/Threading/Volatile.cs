/*
 * Reads and writes a location passed by reference, for each primitive type, native ints and
 * references. When pointers are 4 bytes, long, ulong and double accesses go under the same
 * FastMutexEnter/FastMutexLeave pair Interlocked uses, so they don't interleave with Interlocked
 * operations on the same value. Every other overload is a single ordinary assignment.
 */
using System;

namespace System.Threading {
public static class Volatile
{
	public static bool Read(ref bool location) {
		bool value = location;

		return value;
	}

	public static sbyte Read(ref sbyte location) {
		sbyte value = location; 

		return value;
	}

	public static byte Read(ref byte location) {
		byte value = location;

		return value;
	}

	public static short Read(ref short location) {
		short value = location; 

		return value;
	}

	public static ushort Read(ref ushort location) {
		ushort value = location;

		return value;
	}

	public static int Read(ref int location) {
		int value = location;
		return value;
	}

	public static uint Read(ref uint location) {
		uint value = location; 

		return value;
	}

	/// <summary>
	/// On 8-byte pointers the first read is returned. On 4-byte pointers it is discarded and redone
	/// under the mutex, since a 64-bit value there may be read in two halves. sizeof(void*) is
	/// fixed for the process, so every call takes the same branch.
	/// </summary>
	public unsafe static long Read(ref long location) {
		long value = location; 
		if (sizeof(void*) == 4)
		{
			MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
				value = location;
			MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		}
		return value;
	}

	public unsafe static ulong Read(ref ulong location) {
		ulong value = location; 
		if (sizeof(void*) == 4)
		{
			MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
				value = location;
			MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		}
		return value;
	}

	/// <summary>
	/// A native int is pointer-sized, so one plain access covers it at any pointer size.
	/// </summary>
	public static nint Read(ref nint location) {
		nint value = location;

		return value;
	}

	public static nuint Read(ref nuint location) {
		nuint value = location;

		return value;
	}

	public static float Read(ref float location) {
		float value = location; 

		return value;
	}

	public unsafe static double Read(ref double location) {
		double value = location;
		if (sizeof(void*) == 4)
		{
			MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
				value = location;
			MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
		}
		return value;
	}

	/// <summary>
	/// A reference is pointer-sized, so no lock is needed at any pointer size.
	/// </summary>
	public static T Read<T>(ref T location) where T : class {
		return location;
	}

	/// <summary>
	/// LazyInitializer's object overload binds to this non-generic form.
	/// </summary>
	internal static object Read(ref object location) {
		return location;
	}

	public static void Write(ref bool location, bool value) {
		location = value;
	}

	public static void Write(ref sbyte location, sbyte value) {
		location = value;
	}

	public static void Write(ref byte location, byte value) {
		location = value;
	}

	public static void Write(ref short location, short value) {
		location = value;
	}

	public static void Write(ref ushort location, ushort value) {
		location = value;
	}

	public static void Write(ref int location, int value) {
		location = value;
	}

	public static void Write(ref uint location, uint value) {
		location = value;
	}

	/// <summary>
	/// The early return keeps the unlocked store below from running a second time outside the
	/// mutex.
	/// </summary>
	public unsafe static void Write(ref long location, long value) {
		if (sizeof(void*) == 4)
		{
			MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
				location = value;
			MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
			return;
		}

		location = value;
	}

	public unsafe static void Write(ref ulong location, ulong value) {
		if (sizeof(void*) == 4)
		{
			MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
				location = value;
			MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
			return;
		}

		location = value;
	}

	public static void Write(ref nint location, nint value) {
		location = value;
	}

	public static void Write(ref nuint location, nuint value) {
		location = value;
	}

	public static void Write(ref float location, float value) {
		location = value;
	}

	public unsafe static void Write(ref double location, double value) {
		if (sizeof(void*) == 4)
		{
			MonitorInternal.FastMutexEnter (AppDomain.GCHeapHandle);
				location = value;
			MonitorInternal.FastMutexLeave (AppDomain.GCHeapHandle);
			return;
		}

		location = value;
	}

	public static void Write<T>(ref T location, T value) where T : class {
		location = value;
	}

	internal static void Write(ref object location, object value) {
		location = value;
	}
}
}

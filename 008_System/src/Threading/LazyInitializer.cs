/*
 * Fills a reference once: the private overload calls the factory only while target is null, throws
 * on a null result and publishes the value with CompareExchange.
 */
using System;

namespace System.Threading
{

public static class LazyInitializer
{
	public static T EnsureInitialized<T> (ref T target, Func<T> valueFactory) where T : class {
		/* implementing this seems to break pretty much everything else */
		return target;
	}

	private static object EnsureInitialized(ref object target, Func<object> valueFactory)
	{
		if (Volatile.Read(ref target) != null)
		{
			return target;
		}

		object value = valueFactory();
		if (value == null)
		{
			throw new InvalidOperationException();
		}

		// A value stored first by another thread wins, and that value is what this call returns.
		Interlocked.CompareExchange(ref target, value, null);
		return target;
	}
}

}

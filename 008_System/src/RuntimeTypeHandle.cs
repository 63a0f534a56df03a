/*
 * Wraps a runtime type pointer and compares two handles by that pointer alone.
 */
using System;
using System.Runtime.CompilerServices;

namespace  System
{
	public struct RuntimeTypeHandle
	{
		unsafe internal void* m_ptr;

		public unsafe override bool Equals(object obj)
		{
			// The is test rejects any other type before the unboxing cast, so an object of another
			// type gives false instead of throwing.
			if (obj is RuntimeTypeHandle && ((RuntimeTypeHandle)obj).m_ptr == m_ptr) 
			{
				return true;
			}

			return false;
		}

		public unsafe bool Equals(RuntimeTypeHandle handle)
		{
			return handle.m_ptr == m_ptr;
		}

		/// <summary>
		/// The hash is the pointer truncated to int.
		/// </summary>
		public unsafe override int GetHashCode() { return (int)m_ptr; }
	}
}

/*
 * Wraps a raw pointer so it can be carried as a struct, converted to an integer of either width
 * and hashed.
 */
using System;

namespace System
{
	public struct IntPtr
	{
		unsafe private void* m_value;

		/// <summary>
		/// Never assigned, so it holds the default value, a null pointer.
		/// </summary>
		public static readonly IntPtr Zero;

		public unsafe IntPtr(void* pointer)
		{
			m_value = pointer;
		}

		public static unsafe explicit operator IntPtr(void* pointer)
		{
			return new IntPtr(pointer);
		}

		/// <summary>
		/// When pointers are 8 bytes, this cast keeps only the low 32 bits.
		/// </summary>
		public unsafe int ToInt32()
		{
			return (int)m_value;
		}

		public unsafe long ToInt64()
		{
			return (long)m_value;
		}

		public unsafe void* ToPointer()
		{
			return m_value;
		}

		static unsafe public int Size
		{
			get
			{
				return sizeof(void*);
			}
		}

		public override unsafe int GetHashCode()
		{
			return ((int)m_value);
		}
	}
}

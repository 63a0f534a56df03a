namespace PLCnextBase.Commons.Util
{
	using System;

	/// <summary>
	/// A collection of utility methods to work with pointers.
	/// </summary>
	public abstract class PointerUtils
	{
		#region methods

		/// <summary>
		/// Adds a offset to a pointer
		/// </summary>
		/// <param name="pointer">base address</param>
		/// <param name="offset">offset in number of bytes</param>
		/// <returns>new pointer</returns>
		public static unsafe UIntPtr Add(UIntPtr pointer, uint offset)
		{
			return new UIntPtr((void*)((Byte*)pointer.ToPointer() + offset));
		}

		/// <summary>
		/// Adds a offset to a pointer
		/// </summary>
		/// <param name="pointer">base address</param>
		/// <param name="offset">offset in number of bytes</param>
		/// <returns>new pointer</returns>
		public static unsafe UIntPtr Add(UIntPtr pointer, int offset)
		{
			// Byte pointer arithmetic keeps the full pointer width and allows negative offsets.
			return new UIntPtr((void*)((Byte*)pointer.ToPointer() + offset));
		}

		/// <summary>
		/// Adds a offset to a pointer
		/// </summary>
		/// <param name="pointer">base address</param>
		/// <param name="offset">offset in number of bytes</param>
		/// <returns>new pointer</returns>
		public static unsafe IntPtr Add(IntPtr pointer, uint offset)
		{
			return new IntPtr((void*)((Byte*)pointer.ToPointer() + offset));
		}

		/// <summary>
		/// Adds a offset to a pointer
		/// </summary>
		/// <param name="pointer">base address</param>
		/// <param name="offset">offset in number of bytes</param>
		/// <returns>new pointer</returns>
		public static unsafe IntPtr Add(IntPtr pointer, int offset)
		{
			return new IntPtr((void*)((Byte*)pointer.ToPointer() + offset));
		}

		/// <summary>
		/// Returns the difference of two pointers which points to an element in an array.
		/// </summary>
		/// <param name="left">left pointer</param>
		/// <param name="right">right pointer</param>
		/// <returns>difference between left and right</returns>
		public static unsafe UInt64 Substract(UIntPtr left, UIntPtr right)
		{
			// Division by one leaves the byte difference; if left is below right the result wraps
			// to a large value.
			return unchecked((UInt64)((Byte*)left.ToPointer() - (Byte*)right.ToPointer()) / 1ul);
		}

		#endregion methods

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PointerUtils"/> class.
		/// </summary>
		protected PointerUtils()
		{
		}

		#endregion constructors
	}
}

/*
 * Wraps a raw pointer, with Zero holding null. The hash is the pointer cast to int, so with 64-bit
 * addresses only the low 32 bits count.
 */
using System.Runtime.Versioning;
namespace System {
	[CLSCompliant (false)]
	[ComVisible (true)]
	[Serializable]
	[StructLayout (LayoutKind.Sequential)]
	public struct UIntPtr
	{
		unsafe void *m_value;

		public static readonly unsafe UIntPtr Zero = new UIntPtr (null);

		public unsafe UIntPtr (void *pointer) {
			m_value = pointer;
		}

		[CLSCompliant (false)]
		public static unsafe explicit operator UIntPtr (void *pointer) {
			return new UIntPtr (pointer);
		}

		[CLSCompliant (false)]
		public unsafe void *ToPointer () {
			return m_value;
		}

		[CLSCompliant (false)]
		public override unsafe int GetHashCode () {
			return (int) m_value;
		}
	}
}

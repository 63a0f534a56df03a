/*
 * IEC BYTE array indexed 0 to 35, laid out as one explicit 36-byte block. The indexer pins Anchor,
 * the byte at offset 0, and reads or writes at that address plus the index, so the declared size
 * of 36 must match UB + 1.
 */
namespace PLCnextBase.Commons.Types
{
	using global::Iec61131.Engineering.Prototypes.Common;
	using global::Iec61131.Engineering.Prototypes.Types;
	using System.Runtime.InteropServices;
	
	
	[StructLayout(LayoutKind.Explicit, Size=36)]
	[Array(1)]
	[ArrayDimension(0, 0, 35)]
	[DataType("BYTE")]
	public unsafe struct PBCL_ARR_BYTE_0_35
	{
		
		public const int ByteSize = 36;
		
		[FieldOffset(0)]
		public byte Anchor;
		
		public const int LB = 0;
		
		public const int UB = 35;
		
		
		private struct ArrayProperties
		{
			
			public const int LowerBound = 0;
			
			public const int UpperBound = 35;
			
			public const int ByteSize = 36;
		}
		
		public byte this[int index]
		{
			get
			{
				// Both bounds are checked before any pointer access; index -1 or 36 throws
				// IndexOutOfRangeException instead of reaching memory outside the struct.
				if (((index >= 0) 
							&& (index <= UB)))
				{
					fixed (byte* e = &Anchor)
					{
						return e[index];
					}
				}
				throw new System.IndexOutOfRangeException();
			}
			set
			{
				if (((index >= 0) 
							&& (index <= UB)))
				{
					fixed (byte* e = &Anchor)
					{
						e[index] = value;
					}
					return;
				}
				throw new System.IndexOutOfRangeException();
			}
		}
	}
}

//------------------------------------------------------------------------------
using System;
using System.Iec61131Lib;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Eclr;
using PLCnextBase.Commons.Util;
//------------------------------------------------------------------------------

namespace PLCnextBase.Conversion
{

/// <F>
/// Copies an array to a value
/// <F>
[Function]
public static class PBCL_ConvArrayToAny_1
{

	/// <summary>
	/// Copies anyDst.nLength bytes out of anySrc, starting at the byte offset. It returns the byte
	/// count, or 0 when out of range.
	/// </summary>
	[Execution]
	public static void __Process(

	/// <DR>
	/// Number of copied bytes
	/// <DR>
	[Output]
	[DataType("UDINT")]
	 ref UInt32 PBCL_ConvArrayToAny_1, 

	/// <DR>
	/// Source array; may be oversized
	/// <DR>
	[Input]
	[DataType("ANY")]
	 ref Any anySrc, 

	/// <DR>
	/// Offset in the source array in bytes
	/// <DR>
	[Input]
	[DataType("ANY_INT")]
	 ref Any anyiOffset, 

	/// <DR>
	/// Destination value
	/// <DR>
	[Input]
	[DataType("ANY")]
	 ref Any anyDst)
	{
		/* Cast offset to long */
		try 
		{
			long off = 0;

			unsafe {
				// Only integer offsets are read. Any other type means offset 0.
				Eclr.TypeCode typ = (Eclr.TypeCode)TypeInfo.GetType(anyiOffset.pRuntimeTypeHandle);
				switch (typ) 
				{
					case Eclr.TypeCode.TYPE_INT8:
						off = *(sbyte*)anyiOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_UINT8:
						off = *(byte*)anyiOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_INT16:
						off = *(short*)anyiOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_INT32:
						off = *(int*)anyiOffset.pValue;  
						break;
					case Eclr.TypeCode.TYPE_INT64:
						off = *(long*)anyiOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_UINT16:
						off = *(ushort*)anyiOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_UINT32:
						off = *(uint*)anyiOffset.pValue;  
						break;
					case Eclr.TypeCode.TYPE_UINT64:
						off = *(long*)anyiOffset.pValue;  
						break;
					default:
						off = 0;
						break;
				}
			}
			
			// The bytes read must lie inside anySrc. For example, an offset of 8 with a 4-byte
			// destination needs a source of at least 12 bytes.
			if(off >= 0 && anyDst.nLength + off <= anySrc.nLength) {
				unsafe
				{
					byte* src = (byte*)anySrc.pValue;
					src += (int)off;
				
					MemoryUtils.Memcpy(anyDst.pValue, src, anyDst.nLength);
				}
				
			}
			else {
				PBCL_ConvArrayToAny_1 = 0;
				return;
			}
			
			PBCL_ConvArrayToAny_1 = anyDst.nLength;
		}
		catch(Exception e) 
		{
			Log.Info(e.Message);
		}
	}
}
}
//------------------------------------------------------------------------------

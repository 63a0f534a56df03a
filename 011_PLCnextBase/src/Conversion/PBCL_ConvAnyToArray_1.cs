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
/// Copies a value to an array
/// <F>
[Function]
public static class PBCL_ConvAnyToArray_1
{

	/// <summary>
	/// Copies all bytes of anySrc into anyDst at the byte offset. It returns the byte count, or 0
	/// when the source would not fit.
	/// </summary>
	[Execution]
	public static void __Process(

	/// <DR>
	/// Number of copied bytes
	/// <DR>
	[Output]
	[DataType("UDINT")]
	 ref UInt32 PBCL_ConvAnyToArray_1, 

	/// <DR>
	/// Source value to be copied
	/// <DR>
	[Input]
	[DataType("ANY")]
	 ref Any anySrc, 

	/// <DR>
	/// Offset in the destination array in bytes
	/// <DR>
	[Input]
	[DataType("ANY_INT")]
	 ref Any anyDstOffset, 

	/// <DR>
	/// Destination array (numerical only); may have any size but has to match the start of the destination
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
				// An offset type that is not handled below is treated as 0.
				Eclr.TypeCode typ = (Eclr.TypeCode)TypeInfo.GetType(anyDstOffset.pRuntimeTypeHandle);
				switch (typ) 
				{
					case Eclr.TypeCode.TYPE_INT8:
						off = *(sbyte*)anyDstOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_UINT8:
						off = *(byte*)anyDstOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_INT16:
						off = *(short*)anyDstOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_INT32:
						off = *(int*)anyDstOffset.pValue;  
						break;
					case Eclr.TypeCode.TYPE_INT64:
						off = *(long*)anyDstOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_UINT16:
						off = *(ushort*)anyDstOffset.pValue;
						break;
					case Eclr.TypeCode.TYPE_UINT32:
						off = *(uint*)anyDstOffset.pValue;  
						break;
					case Eclr.TypeCode.TYPE_UINT64:
						off = *(long*)anyDstOffset.pValue;  
						break;
					default:
						off = 0;
						break;
				}	
			}
			
			// Requires offset plus source length to fit within anyDst. A negative offset is
			// rejected.
			if(off >= 0 && anyDst.nLength >= anySrc.nLength + off) {
				unsafe
				{
					byte* dst = (byte*)anyDst.pValue;
					dst += (int)off;
				
					MemoryUtils.Memcpy(dst, anySrc.pValue, anySrc.nLength);
				}
				
			}
			else {
				PBCL_ConvAnyToArray_1 = 0;
				return;
			}
			
			PBCL_ConvAnyToArray_1 = anySrc.nLength;
		}
		catch(Exception e) 
		{
			Log.Info(e.Message);
		}
	}
}
}
//------------------------------------------------------------------------------

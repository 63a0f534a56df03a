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
/// Copies an elementary value to an array
/// <F>
[Function]
public static class PBCL_ConvElementaryToArray_1
{

	/// <summary>
	/// Copies the elementary value's bytes into anyDst starting at the byte offset. It returns the
	/// number of bytes copied, or 0 when the value would not fit.
	/// </summary>
	[Execution]
	public static void __Process(

	/// <DR>
	/// Number of copied bytes
	/// <DR>
	[Output]
	[DataType("UDINT")]
	 ref UInt32 PBCL_ConvElementaryToArray_1, 

	/// <DR>
	/// Elementary type value to be copied
	/// <DR>
	[Input]
	[DataType("ANY_ELEMENTARY")]
	 ref Any anyElementary, 

	/// <DR>
	/// Endianness of the source array
	/// <DR>
	[Input]
	[DataType("PBCL_enEndian")]
	 ref PBCL_enEndian enEndian, 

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
				// The offset may be any integer type. An unlisted type falls back to offset 0.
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
			
			// The copy runs only if the value ends within the destination. For example, a 4-byte
			// value at offset 6 needs nLength of at least 10.
			if(off >= 0 && anyDst.nLength >= anyElementary.nLength + off) {
				unsafe
				{
					byte* dst = (byte*)anyDst.pValue;
					dst += (int)off;
				
					// Big mode reverses the byte order by walking the source from its last byte to
					// its first.
					if(enEndian == PBCL_enEndian.Big) {
						byte* srcEnd = (byte*)((byte*)anyElementary.pValue + anyElementary.nLength) - 1;
				
						for(int i = 0; i < anyElementary.nLength; i++) {
							*(dst++) = *srcEnd--;
						}
					}
					else {
						MemoryUtils.Memcpy(dst, anyElementary.pValue, anyElementary.nLength);
					}
				}	
			}
			else {
				PBCL_ConvElementaryToArray_1 = 0;
				return;
			}
			
			PBCL_ConvElementaryToArray_1 = anyElementary.nLength;
		}
		catch(Exception e) 
		{
			Log.Info(e.Message);
		}
	}
}
}
//------------------------------------------------------------------------------

/*
 * Memory figures as seven 32-bit unsigned IEC UDINT fields: total, used, free, shared, buffers,
 * cached and available, with no relation among them enforced here.
 */
namespace PLCnextBase.SystemFunctions
{
	using Iec61131.Engineering.Prototypes.Common;
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Structure()]
	public struct PBCL_udtMemory_1
	{
		
		[DataType("UDINT")]
		public uint udiTotal;
		
		[DataType("UDINT")]
		public uint udiUsed;
		
		[DataType("UDINT")]
		public uint udiFree;
		
		[DataType("UDINT")]
		public uint udiShared;
		
		[DataType("UDINT")]
		public uint udiBuffers;
		
		[DataType("UDINT")]
		public uint udiCached;
		
		[DataType("UDINT")]
		public uint udiAvailable;
	}
}

/*
 * Settings and state of a network load limiter as IEC fields: a byte limit and a packet limit,
 * each with an enabled flag and an active flag.
 */
namespace PLCnextBase.SystemFunctions
{
	using Iec61131.Engineering.Prototypes.Common;
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Structure()]
	public struct PBCL_udtNetlaodLimiterInformation_1
	{
		
		[DataType("UINT")]
		public ushort uiByteLimit;
		
		[DataType("BOOL")]
		public bool xByteLimiterEnabled;
		
		[DataType("UINT")]
		public ushort uiPacketLimit;
		
		[DataType("BOOL")]
		public bool xPacketLimitEnabled;
		
		[DataType("BOOL")]
		public bool xByteLimiterActive;
		
		[DataType("BOOL")]
		public bool xPacketLimiterActive;
	}
}

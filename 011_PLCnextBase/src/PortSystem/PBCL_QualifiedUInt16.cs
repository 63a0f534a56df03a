/*
 * IEC structure pairing an unsigned 16-bit value with a quality record and a 64-bit timestamp.
 */
namespace PLCnextBase.PortSystem
{
	using Iec61131.Engineering.Prototypes.Types;
	using PLCnextBase.QualitySystem;
	
	
	[Structure()]
	public struct PBCL_QualifiedUInt16
	{
		public ulong Timestamp;
		public PBCL_QualityValue Quality;
		public ushort Value;
	}
}

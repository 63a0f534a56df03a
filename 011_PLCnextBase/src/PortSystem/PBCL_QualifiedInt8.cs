/*
 * IEC structure pairing a signed 8-bit value with a quality record and a 64-bit timestamp.
 */
namespace PLCnextBase.PortSystem
{
	using Iec61131.Engineering.Prototypes.Types;
	using PLCnextBase.QualitySystem;
	
	
	[Structure()]
	public struct PBCL_QualifiedInt8
	{
		public ulong Timestamp;
		public PBCL_QualityValue Quality;
		
		public sbyte Value;
	}
}

/*
 * IEC structure pairing a 32-bit float value with a quality record and a 64-bit timestamp.
 */
namespace PLCnextBase.PortSystem
{
	using Iec61131.Engineering.Prototypes.Types;
	using PLCnextBase.QualitySystem;
	
	
	[Structure()]
	public struct PBCL_QualifiedFloat32
	{
		public ulong Timestamp;
		public PBCL_QualityValue Quality;
		public float Value;
	}
}

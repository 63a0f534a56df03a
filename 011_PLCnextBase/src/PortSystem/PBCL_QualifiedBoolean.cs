/*
 * IEC structure pairing a Boolean value with a quality record and a 64-bit unsigned timestamp.
 */
namespace PLCnextBase.PortSystem
{
	using Iec61131.Engineering.Prototypes.Types;
	using PLCnextBase.QualitySystem;
	
	
	[Structure()]
	public struct PBCL_QualifiedBoolean
	{
		public ulong Timestamp;
		public PBCL_QualityValue Quality;
		
		public bool Value;
	}
}

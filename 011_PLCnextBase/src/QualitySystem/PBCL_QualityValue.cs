/*
 * Quality of a value in two parts: a combinable set of quality flag bits and a single overall
 * quality state.
 */
namespace PLCnextBase.QualitySystem
{
	using Iec61131.Engineering.Prototypes.Common;
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Structure()]
	public struct PBCL_QualityValue
	{
		
		[DataType("PBCL_enQualityFlags")]
		public PBCL_enQualityFlags enFlags;
		
		[DataType("PBCL_enQualityState")]
		public PBCL_enQualityState enState;
	}
}

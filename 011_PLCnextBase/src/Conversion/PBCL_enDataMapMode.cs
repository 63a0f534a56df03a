/*
 * Data mapping modes: natural layout, alignments whose values equal their byte counts, or a map
 * file.
 */
namespace PLCnextBase.Conversion
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enDataMapMode
	{
		
		Naturally = 0,
		
		Align1 = 1,
		
		Align2 = 2,
		
		Align4 = 4,
		
		Align8 = 8,
		
		MapFile = 1025,
	}
}

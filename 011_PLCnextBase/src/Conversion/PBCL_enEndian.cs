/*
 * Byte order choice stored as a signed byte, with Default at 0.
 */
namespace PLCnextBase.Conversion
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enEndian : sbyte
	{
		
		Default = 0,
		
		Little = 1,
		
		Big = 2,
	}
}

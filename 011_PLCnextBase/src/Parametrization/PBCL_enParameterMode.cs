/*
 * Parameter access mode, with ReadAll at 0 as its only value.
 */
namespace PLCnextBase.Parametrization
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enParameterMode
	{
		
		ReadAll = 0,
	}
}

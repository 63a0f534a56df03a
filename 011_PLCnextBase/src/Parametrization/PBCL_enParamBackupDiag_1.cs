/*
 * Diagnostic states of a parameter backup, where values 3 and 4 mark its two error cases.
 */
namespace PLCnextBase.Parametrization
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enParamBackupDiag_1
	{
		
		Active = 0,
		
		Inactive = 1,
		
		Busy = 2,
		
		ErrorCreateLocalDataSet = 3,
		
		ErrorLoadValue = 4,
	}
}

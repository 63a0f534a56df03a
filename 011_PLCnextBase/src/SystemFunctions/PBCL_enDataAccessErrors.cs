/*
 * Data access error codes from 49409 to 49412, held as 16-bit unsigned values.
 */
namespace PLCnextBase.SystemFunctions
{
	public enum PBCL_enDataAccessErrors : ushort
	{
		
		InvalidAccessPath = 49409,
		
		DatatypeMismatch = 49410,
		
		SizeMismatch = 49411,
		
		AccessFailure = 49412,
	}
}

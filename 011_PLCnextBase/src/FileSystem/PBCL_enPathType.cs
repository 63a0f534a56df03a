/*
 * Kind of a file system path: none, unknown, file or directory.
 */
namespace PLCnextBase.FileSystem
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Enumeration()]
	public enum PBCL_enPathType
	{
		
		None = 0,
		
		Unknown = 1,
		
		File = 2,
		
		Directory = 3,
	}
}

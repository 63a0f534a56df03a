/*
 * Tells whether a path exists and whether it is a file or a directory. It asks the file service
 * first and the directory service second, both through RscServiceProvider. Reset clears both
 * outputs. Any exception from the services sets enPathType to Unknown and state 50016 instead of
 * Done.
 */
using Arp.System.Commons.Services.Io;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Internals.PLCnext;


namespace PLCnextBase.FileSystem
{
	[FunctionBlock]
	public class PBCL_FileExists_1 : AbstractServicePou
	{
		[Input]
		[DataType("PBCL_STR_500")]
		public PBCL_STR_500 strPath;
		[Output]
		[DataType("BOOL")]
		public bool xExists;
		
		[Output]
		[DataType("PBCL_enPathType")]
		public PBCL_enPathType enPathType;
		
		
		
		
		public override void __Init()
		{
			strPath.Init();
		}
		
		protected override void Reset()
		{
			base.Reset();
			xExists = false;
			enPathType = PBCL_enPathType.None;
		}
		
		protected override void AsyncExecute(object threadInfo)
		{
			string path = strPath.ToString();
			
			try
			{
				// Because the file check comes first, a path that both services report is given as
				// File.
				if (RscServiceProvider.FileService.Exists(path))
				{
					xExists = true;
					enPathType = PBCL_enPathType.File;
				}
				else if (RscServiceProvider.DirectoryService.Exists(path))
				{
					xExists = true;
					enPathType = PBCL_enPathType.Directory;
				}
				else
				{
					xExists = false;
					enPathType = PBCL_enPathType.None;
				}
				
				Done();
			}
			catch
			{
				enPathType = PBCL_enPathType.Unknown;
				xExists = false;
				SetState(50016, (ushort)(0 | 4096));
				return;
			}
		}
	}
}

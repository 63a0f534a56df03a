/*
 * Renames a file or directory within its own directory. The new path is the source's parent joined
 * with strNewName, and the move goes through the file service or the directory service depending
 * on what the source is. The FileSystemError from the move is mapped to Done, a thrown
 * PouException or a diagnostic state.
 */
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.PLCnext;
using PLCnextBase.Services.CommandLine;
using PLCnextBase.Commons.Util;

namespace PLCnextBase.FileSystem
{
	[FunctionBlock]
	public class PBCL_FileRename_1 : AbstractServicePou
	{
		[Input]
		[DataType("PBCL_STR_500")]
		public PBCL_STR_500 strPath;
		[Input]
		[DataType("PBCL_STR_500")]
		public PBCL_STR_500 strNewName;
		
		private string srcPath;
		private string dstPath;
		private string newName;
		
		public override void __Init()
		{
			strPath.Init();
			strNewName.Init();
		}
		
		protected override void AsyncExecute(object threadInfo)
		{
			srcPath = strPath.ToString();
			newName = strNewName.ToString();
			// GetDirectoryName of /data/a.txt is /data, so a new name of b.txt gives /data/b.txt.
			dstPath = FileSystemUtils.PathCombine(System.IO.Path.GetDirectoryName(srcPath), newName);
			
			var dirService = (Arp.System.Commons.Services.Io.IDirectoryService)RscServiceProvider.GetService(typeof(Arp.System.Commons.Services.Io.IDirectoryService), "Arp");
			var fileService = (Arp.System.Commons.Services.Io.IFileService)RscServiceProvider.GetService(typeof(Arp.System.Commons.Services.Io.IFileService), "Arp");
			
			// A source that the file service reports is moved as a file, even if the directory
			// service reports it too.
			bool srcIsDir = dirService.Exists(srcPath);
			bool srcIsFile = fileService.Exists(srcPath);
			
			bool dstIsDir = dirService.Exists(dstPath);
			bool dstIsFile = fileService.Exists(dstPath);
			
			var fsError = Arp.System.Commons.Services.Io.FileSystemError.None;
			
			if (srcIsFile)
			{
				fsError = fileService.Move(true, false, srcPath, dstPath);
			}
			else if (srcIsDir)
			{
				fsError = dirService.Move(srcPath, dstPath, false);
			}
			else
			{
				fsError = Arp.System.Commons.Services.Io.FileSystemError.SourceNotExist;
			}
			
			switch (fsError)
			{
				case Arp.System.Commons.Services.Io.FileSystemError.None:
					Done();
					return;
				case Arp.System.Commons.Services.Io.FileSystemError.ParentNotExist:
					// PathIsValid picks which path to name in the message. All three cases throw
					// 50176 with additional code 2.
					if (!FileSystemUtils.PathIsValid(srcPath))
					{
						throw new PouException(string.Format("Source path `{0}` is invalid", srcPath), 50176, 2);
					}
					if (!FileSystemUtils.PathIsValid(dstPath))
					{
						throw new PouException(string.Format("Destination path `{0}` is invalid", dstPath), 50176, 2);
					}
					throw new PouException(string.Format("Source path `{0}` or destination path `{1}` is invalid", srcPath, dstPath), 50176, 2);
				case Arp.System.Commons.Services.Io.FileSystemError.SourceNotExist:
					// A missing source and an existing destination throw with 49408, rather than
					// setting the state as the cases below do.
					throw new PouException(string.Format("Source path `{0}` does not exist", srcPath), 49408, 1);
				case Arp.System.Commons.Services.Io.FileSystemError.ReplaceOrInsertNotAllowed:
					throw new PouException(string.Format("Destination path `{0}` already exists", dstPath), 49408, 3);
				case Arp.System.Commons.Services.Io.FileSystemError.NoAccess:
					SetState(50176, 5);
					return;
				case Arp.System.Commons.Services.Io.FileSystemError.Exists:
					SetState(50176, 6);
					return;
				default:
					// Any other error gives 50176 with additional code 0.
					SetState(50176, 0);
					return;
			}
		}
	}
}

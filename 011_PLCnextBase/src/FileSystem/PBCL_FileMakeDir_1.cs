/*
 * Creates a directory at the given path through the "Arp" directory service from
 * RscServiceProvider. Each FileSystemError result becomes either Done or a PouException carrying a
 * diagnostic code and an additional code. An empty path is rejected before the service is called.
 * A directory that already exists counts as success, so repeating the call for the same path ends
 * with Done. Argument problems use 49424, and unknown, access and memory failures use 49968. A
 * result that is not listed in the switch leaves the block with neither Done nor an exception.
 */
namespace PLCnextBase.FileSystem {
  using Arp.Plc.Gds.Services;
  using PLCnextBase;
  using Arp.System.Commons.Services.Io;
  using PLCnextBase.Internals.Iec61131;
  using Arp.System.Rsc.Services.Proxies;
  using Iec61131.Engineering.Prototypes.Attributes;
  using Iec61131.Engineering.Prototypes.Common;
  using Iec61131.Engineering.Prototypes.Types;
  using Iec61131.Engineering.Prototypes.Variables;
  using PLCnextBase.Commons.Types;

  /// <summary>
  /// Creates a empty directory on the PLC.
  /// </summary>
  [FunctionBlock]
  public class PBCL_FileMakeDir_1 : PLCnextBase.Internals.Iec61131.AbstractServicePou { 

    /// <summary>
    /// The path of the directory to create.
    /// </summary>
    [Input]
    [DataType("PBCL_STR_500")]
    public PBCL_STR_500 strPath;

    /// <summary>
    /// Initializes the current instance.
    /// </summary>
    public override void __Init() {
      this.strPath.Init();
    }

    protected override void AsyncExecute(object stateInfo) {
      string path = this.strPath.ToString();
      if (string.IsNullOrEmpty(path)) {
        throw new PouException("PBCL_FileMakeDir_1: Empty path", 49424, 1);
      }
      FileSystemError fileSystemError = ((IDirectoryService)PLCnextBase.Internals.PLCnext.RscServiceProvider.GetService(typeof(IDirectoryService), "Arp")).Create(path);
      switch (fileSystemError) {
        case FileSystemError.Success: {
          this.Done();
          break;
        }
        case FileSystemError.Unknown: {
          throw new PouException("PBCL_FileMakeDir_1: Unknown error", 49968, 1);
        }
        case FileSystemError.InvalidArgument: {
          throw new PouException(string.Format("PBCL_FileMakeDir_1: Invalid path `{0}`", path), 49424, 1);
        }
        case FileSystemError.PathNotFound: {
          throw new PouException(string.Format("PBCL_FileMakeDir_1: Path does not exist `{0}`", path), 49424, 2);
        }
        // Existing directories are accepted as a successful result rather than an error.
        case FileSystemError.AlreadyExists: {
          this.Done();
          break;
        }
        case FileSystemError.AccessDenied: {
          throw new PouException(string.Format("PBCL_FileMakeDir_1: Access denied to create `{0}`", path), 49968, 2);
        }
        case FileSystemError.OutOfMemory: {
          throw new PouException(string.Format("PBCL_FileMakeDir_1: Out of memory to create `{0}`", path), 49968, 3);
        }
      }
    }
  }
}

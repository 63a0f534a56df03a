/*
 * Reads the Unix permission bits of a path by running "ls -ld" on it through the shell and parsing
 * the mode string it prints. The structure returns the path together with nine flags, read, write
 * and execute for owner, group and others. The execution's text output arrives in the variable
 * named error. If it contains "cannot access" the block sets state 49408 with 2; otherwise
 * characters 1 to 9 of that text become the flags and Done is signalled.
 */
namespace PLCnextBase.FileSystem {
  using Arp.Plc.Gds.Services;
  using PLCnextBase;
  using PLCnextBase.Internals.Iec61131;
  using Iec61131.Engineering.Prototypes.Types;
  using Iec61131.Engineering.Prototypes.Variables;
  using Iec61131.Engineering.Prototypes.Common;
  using PLCnextBase.Commons.Types;
  using System;
  using Eclr;
  using Eclr.Pcos;
  using PLCnextBase.Services.CommandLine;
  using PLCnextBase.Internals;
  
  [StructureAttribute]
  public struct PBCL_udtPathPermission_1 {
    public PBCL_STR_500 strDirectory;
    public bool xOwnerRead;
    public bool xOwnerWrite;
    public bool xOwnerExecute;
    public bool xGroupRead;
    public bool xGroupWrite;
    public bool xGroupExecute;
    public bool xOthersRead;
    public bool xOthersWrite;
    public bool xOthersExecute;
    public void Init() {
      this.strDirectory.Init();
    }
  }

  [FunctionBlock]
  public class PBCL_FileGetPermissions_1 : PLCnextBase.Internals.Iec61131.AbstractServicePou {

    [Input]
    [DataType("PBCL_STR_500")]
    public PBCL_STR_500 strPath;

    [Output]
    [DataType("PBCL_udtPathPermission_1")]
    public PBCL_udtPathPermission_1 udtPermission;

    string directory ;
    string command;

    public override void __Init() {
      this.strPath.Init();
      this.udtPermission.Init();
    }
    protected override void AsyncExecute(object threadInfo) {
      this.directory = strPath.ToString();
      // The path is put inside single quotes, with each inner quote written as '\'', so the shell
      // sees it as a single argument.
      this.command = "ls -ld '" + (this.directory ?? string.Empty).Replace("'", "'\\''") + "'";
      string error;
      ShellInterfaceClient.Local.Execute(this.command, out error, 60000);
      // The text checked here is the output captured by Execute; a missing path shows up as
      // "cannot access" in it.
      if (!error.Contains("cannot access")) {
          this.udtPermission.strDirectory.s.Init(this.directory);
          // Index 0 of the mode string is the entry type, and indices 1 to 9 hold the owner, group
          // and others triplets. For example, "drwxr-x---" sets all three owner flags, group read
          // and execute, and no flags for others.
          this.udtPermission.xOwnerRead = error[1] == 'r';
          this.udtPermission.xOwnerWrite = error[2] == 'w';
          this.udtPermission.xOwnerExecute = error[3] == 'x';
          this.udtPermission.xGroupRead = error[4] == 'r';
          this.udtPermission.xGroupWrite = error[5] == 'w';
          this.udtPermission.xGroupExecute = error[6] == 'x';
          this.udtPermission.xOthersRead = error[7] == 'r';
          this.udtPermission.xOthersWrite = error[8] == 'w';
          this.udtPermission.xOthersExecute = error[9] == 'x';
          this.Done();
          return;
      }
      else {
          this.SetState(49408, 2);
      }
    }
  }
}

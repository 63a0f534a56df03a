/*
 * Compresses a file or a whole directory on the controller by running shell commands. When the
 * path names a directory it is first packed into "<path>.tar" with tar, and gzip is then run on
 * that archive instead, with the user's option placed before the path. The outcome is read only
 * from the first line of gzip's error stream and mapped to Done or a diagnostic state. An empty
 * path makes the block do nothing and set no state.
 */
namespace PLCnextBase.FileSystem {
  using Arp.Plc.Gds.Services;
  using PLCnextBase;
  using PLCnextBase.Commons.Types;
  using PLCnextBase.Internals;
  using PLCnextBase.Internals.Iec61131;
  using PLCnextBase.Internals.PLCnext;
  using Iec61131.Engineering.Prototypes.Attributes;
  using Iec61131.Engineering.Prototypes.Common;
  using Iec61131.Engineering.Prototypes.Types;
  using Iec61131.Engineering.Prototypes.Variables;
  using System.IO;
  using System.Text;
  using PLCnextBase.Services.CommandLine;
  using System.Iec61131Lib;
  
  [FunctionBlock]
  public class PBCL_FileCompression_1 : AbstractServicePou { 
    /// <summary>
    /// Holds the path gzip gets, which gains ".tar" once a directory has been archived, so the
    /// archive is what gets compressed.
    /// </summary>
    string strPathLo = "";
    string strOptionLo = "";

    [Input]
    [DataType("PBCL_STR_500")]
    public PBCL_STR_500 strFile;

    [Input]
    [DataType("STRING")]
    public IecString80 strOption;

    private string command;

    public override void __Init() {
      base.__Init();
      this.strFile.Init();
      this.strOption.ctor();
    }

    protected override void AsyncExecute(object stateInfo) {
      this.strOptionLo = this.strOption.ToString();
      this.strPathLo = this.strFile.ToString();
      if (!string.IsNullOrEmpty(this.strPathLo)) {
        // The option is inserted into the command unquoted, so only letters, digits, '-', space,
        // '.' and '=' pass; anything else ends with InvalidParameter 2 before any command runs.
        if (!IsValidOption(this.strOptionLo)) {
          this.SetState(PBCL_enDiagPou.InvalidParameter, 2);
          return;
        }
        // Archiving happens only for a path that exists as a directory and not as a file; tar
        // writes the archive beside the directory as "<path>.tar".
        if (RscServiceProvider.DirectoryService.Exists(this.strPathLo) && !RscServiceProvider.FileService.Exists(this.strPathLo)) {
          this.command = string.Format("tar -cf {0}.tar {0}", QuoteArgument(this.strPathLo));
          Stream output = (Stream) new MemoryStream();
          Stream error = (Stream) new MemoryStream();
          Stream input = (Stream) new MemoryStream();
          ShellInterfaceClient.Local.Execute(this.command, ref output, ref error, ref input, 60000);
          this.strPathLo += ".tar";
        }
        this.command = "gzip " + this.strOptionLo + " " + QuoteArgument(this.strPathLo);
        Stream output1 = (Stream) new MemoryStream();
        Stream error1 = (Stream) new MemoryStream();
        Stream input1 = (Stream) new MemoryStream();
        ShellInterfaceClient.Local.Execute(this.command, ref output1, ref error1, ref input1, 60000);
        // Only the first line of the error stream decides the result: "OK" at its start gives
        // Done, "invalid option" gives InvalidParameter 2, "No such file or directory" gives
        // InvalidParameter 1, and anything else sets the generic state. IndexOf > 0 only matches
        // text that does not start the line.
        string str = new StreamReader(error1, Encoding.Default).ReadLine();
        if (str.StartsWith("OK"))
          this.Done();
        else if (str.IndexOf("invalid option") > 0)
          this.SetState(PBCL_enDiagPou.InvalidParameter, 2);
        else if (str.IndexOf("No such file or directory") > 0)
          this.SetState(PBCL_enDiagPou.InvalidParameter, 1);
        else
          this.SetState(49681, 0);
      }
    }

    private static bool IsValidOption(string option) {
      if (option == null)
        return true;
      foreach (char c in option) {
        if (!char.IsLetterOrDigit(c) && c != '-' && c != ' ' && c != '.' && c != '=')
          return false;
      }
      return true;
    }

    private static string QuoteArgument(string value) {
      // Wraps the value in single quotes and turns each inner quote into '\'' so the shell reads
      // it as one word; for example a'b becomes 'a'\''b'.
      return "'" + value.Replace("'", "'\\''") + "'";
    }
  }
}

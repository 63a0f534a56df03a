/*
 * Uploads every file in a directory that matches a shell pattern to an FTP server, and deletes
 * each local file once its upload succeeds. AsyncExecute turns the IEC string inputs into .NET
 * strings. It writes a shell script that runs find and curl, but only when an input differs from
 * the values cached at the last generation or the script file is missing. It then runs the script
 * through the local shell client. The script's echoed text is the only channel back: AsyncExecute
 * scans it for the failure and completion markers and maps them to Done or a diagnostic state.
 */
namespace PLCnextBase.FileSystem
{
    using System;
    using System.IO;
    using System.Iec61131Lib; //IecString, IecDateTime, IecTime
    using Iec61131.Engineering.Prototypes.Common; 
    using Iec61131.Engineering.Prototypes.Types;
    using Iec61131.Engineering.Prototypes.Variables;  //OutputAttribute
    using PLCnextBase.Commons.Types;
    using System.Net;
    using PLCnextBase.Internals.Iec61131; //FunctionBlockBase, FunctionBase, IecStringConverter, StructureSerializer
    using Eclr.Pcos;
    using Eclr;
    using PLCnextBase.Services.CommandLine;

    [FunctionBlock]
    public class PBCL_FileCopyFtp_1 : AbstractServicePou
    {
        [Input, DataType("STRING")]
        public IecString80 strFtpHostAddress;

        [Input, DataType("STRING")]
        public IecString80 strUser;

        [Input, DataType("STRING")]
        public IecString80 strPassword;

        [Input, DataType("PBCL_STR_500")]
        public PBCL_STR_500 strPath;

        [Input, DataType("STRING")]
        public IecString80 strFilter;		

        /// <summary>
        /// Communication code: carries curl's exit status as the additional code, or 1 when the
        /// output has neither marker. Transfer code: a failure marker with no line to parse. Filter
        /// code: thrown when the filter is blank.
        /// </summary>
        const ushort FtpCommunicationErrorCode = 51456;
        const ushort FtpTransferErrorCode = 51457;
        const ushort FtpFilterErrorCode = 51458;
         
        /// <summary>
        /// Current inputs as .NET strings, overwritten at the start of each execution.
        /// </summary>
        string FtpIp = "";
        string User = "";
        string Password = "";
        string Path = "";
        string Filter = "";

        /// <summary>
        /// Inputs the existing script was generated from; the empty start values mean the first run
        /// with any non-empty input regenerates.
        /// </summary>
        string FtpIpLo = "";
        string UserLo = "";
        string PasswordLo = "";
        string PathLo = "";
        string FilterLo = "";

        static int instanceCounter = 0;
        /// <summary>
        /// Interlocked.Increment gives each instance its own number even under concurrent
        /// construction, e.g. the first instance writes ftpCommandFile1.sh, so instances never
        /// share a script.
        /// </summary>
        readonly int scriptId = System.Threading.Interlocked.Increment(ref instanceCounter);

        #region PUBLIC METHODS

        /// <summary> 
        /// initializes an new instance of the class used by Iec61131.NET.Engineering,
        /// Do not use in your own source code
        /// </summary>
        public PBCL_FileCopyFtp_1()
        {
        }
        

        /// <summary> 
        /// Navigates to the IEC 61131 prototype class and executes the original Init() method. 
        /// Do not change anything in this method. 
        /// </summary>  
        public override void __Init()
        {
            strFtpHostAddress.ctor();
            strUser.ctor(); 
            strPassword.ctor(); 
            strPath.Init();
            strFilter.ctor(); 
        }
        #endregion

        #region PRIVATE METHODS

        protected override unsafe void AsyncExecute(object stateInfo)
        {
            // The name is relative, so it resolves against the working directory of both the file
            // writer here and the "./" call below.
            string shellScriptFile = "ftpCommandFile" + scriptId + ".sh";

            //Translate IecString to .net string.
            FtpIp = new string((sbyte*)strFtpHostAddress.s.GetIecString());
            // The pointer from GetIecString is read as a null-terminated sbyte string.
            User = new string((sbyte*)strUser.s.GetIecString());
            Password = new string((sbyte*)strPassword.s.GetIecString());
            Path = new string((sbyte*)strPath.s.GetIecString());
            Filter = new string((sbyte*)strFilter.s.GetIecString());

            // A whitespace-only filter counts as empty and aborts before any script is written or
            // run, with additional code 1.
            if (string.IsNullOrEmpty(Filter.Trim()))
            {
                throw new PouException("Filter is empty", FtpFilterErrorCode, 1);
            }

            //parameter changed.. creating new shell script supporting ftp transfer
            if (FtpIp != FtpIpLo || User != UserLo || Password != PasswordLo || Path != PathLo || Filter != FilterLo || !File.Exists(shellScriptFile))
            {

                // Reached only when some input changed or the script is missing; otherwise the
                // existing script is reused as is.
                StreamWriter commandFile = new StreamWriter(shellScriptFile); 

                // ShellQuote keeps spaces and metacharacters literal in the assignments, e.g. a
                // path /data/my dir becomes cd '/data/my dir'.
                commandFile.Write("IPAddress=" + ShellQuote(FtpIp) + "\n");
                commandFile.Write("username=" + ShellQuote(User) + "\n");
                commandFile.Write("password=" + ShellQuote(Password) + "\n");
                commandFile.Write("filter=" + ShellQuote(Filter) + "\n");
                commandFile.Write("cd " + ShellQuote(Path) + "\n");
                commandFile.Write("find $filter > filename.txt\n");
                // The loop takes the names written by find one whitespace-separated word at a
                // time.
                commandFile.Write("for i in $(cat filename.txt); do\n");
                commandFile.Write("echo \"${i} gefunden\"\n");
                commandFile.Write("curl --silent -u $username:$password -T ${i} ftp://$IPAddress/${i}\n");
                // The exit status is saved at once, because $? is overwritten by the next command.
                commandFile.Write("err=$?\n");
                commandFile.Write("if [ $err -ne 0 ]\n");
                // This exact wording is parsed by AsyncExecute; changing it breaks the error
                // mapping. The local file is removed only on exit status 0.
                commandFile.Write("then\techo \"Transmission failed with error code = $err\"\n");
                commandFile.Write("else\trm ${i}\n");
                commandFile.Write("echo \"${i} transfer to server and deleted on target\"\n");
                commandFile.Write("fi\n");
                commandFile.Write("done;\n");
                commandFile.Write("rm filename.txt\n");
                
                // The script prints this marker even after failed uploads, which is why the
                // failure check comes first.
                commandFile.Write("echo \"Transmission done\"\n");
                // The script must be complete on disk before chmod and execution.
                commandFile.Flush();
				commandFile.Close();
				commandFile.Dispose();

                String chmodCommand = "chmod +x " + shellScriptFile;
                String result;
                // The execute bit lets the script be run as ./name; the chmod output is not
                // checked.
                ShellInterfaceClient.Local.Execute(chmodCommand, out result, 60000);
                // The cache is updated only after the script has been written.
                FtpIpLo = FtpIp;
                UserLo = User;
                PasswordLo = Password;
                PathLo = Path;
                FilterLo = Filter;
            }

            String shellCommand = "./" + shellScriptFile;
            String shellResult;
            // The script runs with a 60000 ms timeout.
            ShellInterfaceClient.Local.Execute(shellCommand, out shellResult, 60000);

            // The failure check takes precedence over the "Transmission done" marker.
            if (shellResult.IndexOf("Transmission failed with error code") >= 0)
            {
                string[] lines = shellResult.Split('\n');
                foreach (var item in lines)
                { 
                    if (item.Contains("Transmission failed with error code")) {
                        ushort curlResult;
                        // The text after '=' is parsed; leading and trailing spaces are allowed,
                        // so "code = 7" gives 7, and an unparsable value leaves 0. Only the first
                        // failing file is reported.
                        ushort.TryParse(item.Split('=')[1], out curlResult);

                        SetState(FtpCommunicationErrorCode, curlResult);
                        return;
                    }
                }

                //transfer failed due to an unknown error
                SetState(FtpTransferErrorCode, 1);
                return;
            }

            // Done is signalled only when no upload reported a failure.
            if (shellResult.IndexOf("Transmission done") >= 0)
            {
                Done();
                return;
            }

            //transfer failed due to an unknown error
            SetState(FtpCommunicationErrorCode, 1);
            // Reached when the output contains neither marker.
            return;
        }

        /// <summary>
        /// Wraps the value in single quotes and turns each embedded quote into '\'' (close, escaped
        /// quote, reopen), e.g. a'b becomes 'a'\''b'. Null becomes ''.
        /// </summary>
        static string ShellQuote(string value)
        {
            if (value == null)
                return "''";
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        #endregion
    }
}

/*
 * Deletes a path through a shell command run by the local shell interface. With a positive uiAge
 * it runs find on the path and removes only regular files changed more than that many minutes ago.
 * Otherwise rm -r removes the path itself. The age comes from an integer input of any width, read
 * by its runtime type code, and the command output is matched against known error texts to choose
 * the state.
 */
using Eclr;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Services.CommandLine;
using System;
using Iec61131Lib = System.Iec61131Lib;

namespace PLCnextBase.FileSystem
{
	[FunctionBlock]
	public class PBCL_FileDelete_1 : AbstractServicePou
	{
		[Input]
		[DataType("ANY_INT")]
		public Iec61131Lib.Any uiAge;
		[Input]
		[DataType("PBCL_STR_500")]
		public PBCL_STR_500 strPath;
		
		public override void __Init()
		{
			strPath.Init();
		}
		
		protected override unsafe void AsyncExecute(object stateInfo)
		{
			string cmd = "";
			string cmd_out;
			string path = strPath.ToString();
			string file = "";
			
			// An empty path gives InvalidParameter 1 before any command runs.
			if (path == "")
			{
				SetState(PBCL_enDiagPou.InvalidParameter, 1);
				return;
			}
			
			// Without a wildcard, find receives this form, where a relative path such as logs
			// becomes ./logs.
			if (path.Substring(0, 1) == "/")
			{
				file = path;
			}
			else if (file == "")
			{
				file = "./" + path;
			}
			
			string[] words;
			// A '*' within the last five characters stays outside the quotes so the shell expands
			// it: /tmp/log*.txt becomes '/tmp/log'*'.txt'.
			if (path.Substring(Math.Max(0, path.Length - 5)).Contains("*"))
			{
				words = path.Split('*');
				file = QuoteForShell(words[0]) + "*" + QuoteForShell(words[1]);
			}
			else
			{
				file = QuoteForShell(file);
			}
			
			ulong age = 0;
			try
			{
				// check incoming TCs
				Eclr.TypeCode tcUIAge;
				// A zero-length ANY is treated as Empty, which gives age 0 and selects rm -r.
				if (uiAge.nLength > 0) 
					tcUIAge = (Eclr.TypeCode)Eclr.TypeInfo.GetType(uiAge.pRuntimeTypeHandle);
				else tcUIAge = Eclr.TypeCode.Empty;
				
				// here we handle TypeCode 
				switch	(tcUIAge) 
				{
					
					case Eclr.TypeCode.UInt16:
						age = *(UInt16*)uiAge.pValue;
						break;
					
					case Eclr.TypeCode.UInt32	:
						age = *(UInt32*)uiAge.pValue;
						break;
					
					case Eclr.TypeCode.UInt64	:
						age = (UInt64)(*(Int64*)uiAge.pValue);
						break;
					
					case Eclr.TypeCode.Int16	:
						age = (UInt64)(*(Int16*)uiAge.pValue);
						break;
					
					case Eclr.TypeCode.Int32	:
						age = (UInt64)(*(Int32*)uiAge.pValue);
						break;
					
					case Eclr.TypeCode.Int64	:
						age = (UInt64)(*(Int64*)uiAge.pValue);
						break;
					
					case Eclr.TypeCode.Empty	:
						age = 0;
						break;
		
					// Other types, such as REAL, end with InvalidParameter 2 before any command
					// runs.
					default	:
						SetState(PBCL_enDiagPou.InvalidParameter, 2);
						return;
					}
			}
			catch (Exception excep)
			{
					// An exception while reading the age is only logged. Age stays 0, so rm -r
					// runs afterwards.
					Log.Info(excep.Message);
			}
			
			string ageStr = "";
			
			if (age>0)
			{	
				// With an age of 30 the command is find 'path' -mmin +30 -type f -exec rm {} \;
				// and directories themselves are left in place.
				ageStr = " -mmin +"+age.ToString();
				cmd = "find " + file + ageStr+ " -type f -exec rm {} \\;";
			}
			else
			{
				cmd = "rm -r " + QuoteForShell(path);
			}
			
			ShellInterfaceClient.Local.Execute(cmd, out cmd_out, 60000);
			
			// Here success needs the output to start with OK, not merely to contain it.
			if (cmd_out.StartsWith("OK"))
			{
				Done();
				return;
			}
			
			if (cmd_out.Contains("Operation not permitted"))
			{
				SetState(49968, 1);
				return;
			}
			if (cmd_out.Contains("Permission denied"))
			{
				SetState(49968, 1);
				return;
			}
			if (cmd_out.Contains("No such file or directory"))
			{
				SetState(PBCL_enDiagPou.InvalidParameter, 1);
				return;
			}
			
			// Output matching none of the known texts gives 49968 with additional code 4096.
			SetState(49968, (ushort)(0 | 4096));
			return;
		}

		private static string QuoteForShell(string value)
		{
			return "'" + value.Replace("'", "'\\''") + "'";
		}
	}
}

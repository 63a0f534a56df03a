/*
 * Copies or moves files, or the contents of a directory, by building one shell command line and
 * running it through the local shell interface. The command's text output then picks Done or an
 * error state. AsyncExecute reads both path inputs, then chooses cp or mv from xDeleteSrc and -n
 * or -f from xOverwrite. It changes into the source directory first, so the destination is given
 * relative to that directory. Every literal path piece goes through QuoteForShell, while
 * QuoteKeepingWildcards leaves each '*' outside the quotes so the shell can still expand it.
 */
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Services.CommandLine;
using System;

namespace PLCnextBase.FileSystem
{
	[FunctionBlock]
	public class PBCL_FileCopy_1 : AbstractServicePou
	{
		[Input]
		[DataType("PBCL_STR_500")]
		public PBCL_STR_500 strSrcPath;
		[Input]
		[DataType("PBCL_STR_500")]
		public PBCL_STR_500 strDstPath;
		[Input]
		[DataType("BOOL")]
		public bool xDeleteSrc;
		[Input]
		[DataType("BOOL")]
		public bool xOverwrite;
		
		private string sourcePath;
		private string destinationPath;
		
		public override void __Init()
		{
			strSrcPath.Init();
			strDstPath.Init();
		}
		
		protected override void AsyncExecute(object threadInfo)
		{
			string command;
			string command_out;
			command = "";
			string shellOpCmd = "";
			string ownCmd = "";
			
			sourcePath = strSrcPath.ToString();
			destinationPath = strDstPath.ToString();
			
			// Overwrite ?
			if (!xOverwrite)
			{
				// -n makes cp and mv keep existing destination files, and -f replaces them without
				// asking.
				ownCmd = "-n ";	
			}
			else
			{
				ownCmd = "-f ";
			}
			
			// It is a dir with trailing slash
			if (sourcePath.Substring(sourcePath.Length - 1) == "/")
			{
				// We want to copy the dir into a dir, so also with trailing slash
				if (destinationPath.Substring(destinationPath.Length - 1) == "/")
				{
					// One ../ per slash takes the shell from the source directory back up to the
					// root, and the destination is resolved from there. For example, /a/b/ splits
					// into four parts, which gives ../../../ followed by the destination.
					string[] arr = sourcePath.Split('/');
					string relDst = "";
					for (int i = 0; i < arr.Length - 1; i++)
					{
						relDst += "../";
					}
					relDst += destinationPath;
					
					if (xDeleteSrc)
					{
						shellOpCmd = "mv ";
					}
					else
					{
						shellOpCmd = "cp ";
					}
					
					// -r lets cp or mv take subdirectories too. The command runs the operation on
					// * inside the source directory, so the shell glob chooses the entries.
					ownCmd += "-r ";
					
					// The mkdir command is performed in case the destination dir doesn't exist yet
					command = "mkdir -p " + QuoteForShell(destinationPath) + 
							" && " +
							"cd " + QuoteForShell(sourcePath) + 
							" && " +
							shellOpCmd + ownCmd + " * " + QuoteForShell(relDst);
				}
			}
			else     // It is louse files with a wildcard maybe
			{
				// For /a/b/f.txt the parts are "", a, b and f.txt. dirStr becomes /a/b/ for the
				// cd, relDst gets three ../ before the destination, and the last part is the file
				// name or pattern.
				string[] words = sourcePath.Split('/');
				string relDst = "";
				string dirStr = "";
				string fileStr;
				string fileCopy = words[words.Length-1];
				
				for (int i = 0; i < words.Length - 1; i++)
				{
					relDst += "../";
					if ( i < words.Length - 1)
					{
						dirStr = dirStr + words[i] + "/";
					}
				}
				
				relDst += destinationPath;
				
				if (xDeleteSrc)
				{
					shellOpCmd = "mv ";
				}
				else
				{
					shellOpCmd = "cp ";
				}
				
				// We have a space in the filename
				if (words[words.Length-1].Contains(" "))
				{
					
					// A '*' within the last five characters stays unquoted between the quoted text
					// around it, so "my file*.txt" becomes 'my file'*'.txt'.
					if (fileCopy.Substring(Math.Max(0, fileCopy.Length - 5)).Contains("*"))
					{
						String[] parts = fileCopy.Split('*');
						fileStr = QuoteForShell(parts[0]) + "*" + QuoteForShell(parts[1]);
					}
					else
					{
						fileStr = QuoteForShell(words[words.Length-1]);
					}
				}
				else
				{
						// Each '*' stays a glob, so a*b*c becomes 'a'*'b'*'c'.
						fileStr = QuoteKeepingWildcards(words[words.Length-1]);
				}
				
				
				// The mkdir command is performed in case the destination dir doesn't exist yet
				command = "mkdir -p " + QuoteForShell(destinationPath) + 
						" && " +
						"cd " + QuoteForShell(dirStr) + 
						" && " +
						shellOpCmd + ownCmd + fileStr + " " + QuoteForShell(relDst);
				
			}			

			// The checks below run in order, so output containing OK counts as success even if it
			// also holds an error text.
			ShellInterfaceClient.Local.Execute(command, out command_out, 60000);
			
			if (command_out.Contains("OK"))
			{
				Done();
				return;
			}
			if (command_out.Contains("Permission denied"))
			{
				SetState(49994, 0);
				return;
			}
			if (command_out.Contains("No such file or directory"))
			{
				SetState(49994, 1);
				return;
			}
			if (command_out.Contains("Not a directory"))
			{
				SetState(49994, 2);
				return;
			}
			
			// Output matching none of the known texts gives 51456 with additional code 0.
			SetState(51456, 0);
			return;
		}

		/// <summary>
		/// Wraps the value in single quotes and turns each embedded quote into '\'' so the shell
		/// reads it literally: it's becomes 'it'\''s'.
		/// </summary>
		private static string QuoteForShell(string value)
		{
			return "'" + value.Replace("'", "'\\''") + "'";
		}

		private static string QuoteKeepingWildcards(string value)
		{
			string[] parts = value.Split('*');
			string quoted = "";
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0)
				{
					quoted += "*";
				}
				quoted += QuoteForShell(parts[i]);
			}
			return quoted;
		}

		/// <summary>
		/// Returns the index of the first non-space character at or after inputIndex. If only
		/// spaces follow, the indexer runs past the end and throws.
		/// </summary>
		public int RubberBlanks(string inputString, int inputIndex)
		{
			while (inputString[inputIndex] == ' ')
			{
				inputIndex++;
			}
			return inputIndex;
		}
		
		/// <summary>
		/// Splits a line into nine space-separated fields and skips runs of blanks between them.
		/// Slots 0 to 7 get single words, and slot 8 gets everything from the ninth word to the
		/// end, so a last field containing spaces stays whole. Slot 9 is left null.
		/// </summary>
		public string[] ExtractStringComponents(string inputString)
		{
			string[] components = new string[10];
			int start = 0;
			int end = 0;
			int component = 0;
			
			while (component <= 7)
			{
				while (inputString[end + 1] != ' ')
				{
					end++;
				}
				components[component] = inputString.Substring(start, end - start + 1);
				start = RubberBlanks(inputString, end + 1);
				end = start;
				component++;
			}
			while (end < inputString.Length-1)
				end ++;
			
			components[8] = inputString.Substring(start, end - start + 1);
			return components;
		}
	}
}

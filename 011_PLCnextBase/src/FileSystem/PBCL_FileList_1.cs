/*
 * Lists a file or directory, optionally recursively, by running ls -l --full-time through the
 * local shell interface. Each output line is parsed into a PathInformation holding type, owner,
 * modification time and path. AsyncExecute collects the entries in a linked list and then moves
 * them into pathInformationArray. Once xDone is set, __Process reads that array every cycle and
 * copies the entry chosen by udiElement into udtPathInformation. In a recursive listing, header
 * lines ending in ':' set the directory for the entries that follow. Reset clears the outputs and
 * both collections.
 */
using Arp.System.Commons.Services.Io;
using Eclr;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using PLCnextBase.Commons.Util;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Internals.PLCnext;
using PLCnextBase.Services.CommandLine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;


namespace PLCnextBase.FileSystem
{
	[FunctionBlock]
	public class PBCL_FileList_1 : AbstractServicePou
	{
		/// <summary>
		/// Every 2500 entries the listing thread sleeps 5 ms. The test also matches a count of 0,
		/// so each line read before the first entry causes a sleep.
		/// </summary>
		private const int ShellSleepStepSize = 2500;
		
		private const int ShellSleepMs = 5;

		private static int fileCountWarning = 15000;

		[Input]
		[DataType("PBCL_STR_500")]
		public PBCL_STR_500 strPath;

		[Input]
		[DataType("BOOL")]
		public bool xEnableRecursive;

		[Input]
		[DataType("UDINT")]
		public uint udiElement;

		[Output]
		[DataType("PBCL_udtPathInformation_1")]
		public PBCL_udtPathInformation_1 udtPathInformation;

		[Output]
		[DataType("UINT")]
		public ushort uiFileCount;

		private LinkedList<PathInformation> pathInformationList;

		/// <summary>
		/// Starts as an empty array and is set to null by Reset; __Process guards against both.
		/// </summary>
		private PathInformation[] pathInformationArray = new PathInformation[0];

		public PBCL_FileList_1()
		{
			pathInformationList = new LinkedList<PathInformation>();
		}

		public override void __Init()
		{
			strPath.Init();
			udtPathInformation.Init();
		}

		public override void __Process()
		{
			base.__Process();
			
			if (xDone && pathInformationArray != null && pathInformationArray.Length > 0)
			{
				// udiElement is clamped to the range 1 to count, so 0 shows the first entry and
				// 500 with 12 entries shows the twelfth. udiIndex reports the clamped value.
				uint index = Math.Max(1u, Math.Min(udiElement, (uint)pathInformationArray.Length));
				PathInformation pathInfo = pathInformationArray[index - 1];
				udtPathInformation.strPath.s.Init(pathInfo.Path);
				udtPathInformation.strOwner.s.Init(pathInfo.Owner);
				udtPathInformation.enPathType = pathInfo.PathType;
				udtPathInformation.diChangeYear = pathInfo.Modified.Year;
				udtPathInformation.diChangeMonth = pathInfo.Modified.Month;
				udtPathInformation.diChangeDay = pathInfo.Modified.Day;
				udtPathInformation.diChangeHour = pathInfo.Modified.Hour;
				udtPathInformation.diChangeMinute = pathInfo.Modified.Minute;
				udtPathInformation.udiIndex = index;
				uiFileCount = (ushort)pathInformationArray.Length;
			}
		}

		protected override void Reset()
		{
			base.Reset();
			ClearPathInformation();
			uiFileCount = 0;
			pathInformationList.Clear();
			pathInformationArray = null;
		}

		private void ClearPathInformation()
		{
			udtPathInformation.strPath.s.Init("");
			udtPathInformation.strOwner.s.Init("");
			udtPathInformation.enPathType = PBCL_enPathType.None;
			udtPathInformation.diChangeYear = 0;
			udtPathInformation.diChangeMonth = 0;
			udtPathInformation.diChangeDay = 0;
			udtPathInformation.diChangeHour = 0;
			udtPathInformation.diChangeMinute = 0;
			udtPathInformation.udiIndex = 0u;
		}

		protected override unsafe void AsyncExecute(object threadInfo)
		{
			uiFileCount = 0;
			string basePath = "";
			basePath = new string((sbyte*)strPath.s.GetIecString());
			IFileService fileService = RscServiceProvider.FileService;
			IDirectoryService directoryService = RscServiceProvider.DirectoryService;
			// A missing path gives InvalidParameter 1 without running ls.
			if (!fileService.Exists(basePath) && !directoryService.Exists(basePath))
			{
				SetState(PBCL_enDiagPou.InvalidParameter, 1);
				return;
			}
			try
			{
				string command = "";
				string path = "";
				if (basePath != "")
				{
					// The quoted path comes before the options, giving for example ls '/data' -l
					// --full-time -R.
					command = "ls " + QuoteForShell(basePath) + " -l --full-time ";
				}
				else
				{
					command = "ls -l --full-time ";
				}
				if (xEnableRecursive)
				{
					command += "-R ";
				}
				path = basePath;
				Stream inputStream = new MemoryStream();
				Stream outputStream = new MemoryStream();
				Stream errorStream = new MemoryStream();
				ShellInterfaceClient.Local.Execute(command, ref inputStream, ref outputStream, ref errorStream, 60000);
				StreamReader streamReader = new StreamReader(outputStream, Encoding.Default);

				// The first line is checked for an error message; it is parsed as an entry only
				// when the path is not a directory, since a directory listing starts with "total".
				string firstLine = "";
				if (!streamReader.EndOfStream)
				{
					firstLine = streamReader.ReadLine();
				}
				if (firstLine.Contains("No such file or directory"))
				{
					SetState(PBCL_enDiagPou.InvalidParameter, 1);
					return;
				}
				if (!directoryService.Exists(basePath) && !string.IsNullOrEmpty(firstLine.Trim()))
				{
					ParseCommandResponseLine(firstLine.Trim(), "");
				}
				while (!streamReader.EndOfStream)
				{
					string line = streamReader.ReadLine().Trim();
					if (!string.IsNullOrEmpty(line))
					{
						// A line such as /data/sub: names the directory of the entries below it,
						// and "." becomes the empty prefix.
						if (line.EndsWith(":"))
						{
							path = line.Substring(0, line.Length - 1);
							if (path == ".")
							{
								path = "";
							}
						}
						else
						{
							ParseCommandResponseLine(line, path);
						}
					}
					if (pathInformationList.Count % ShellSleepStepSize == 0)
					{
						Thread.Sleep(ShellSleepMs);
					}
				}
				pathInformationArray = new PathInformation[pathInformationList.Count];
				int arrayIndex = 0;
				// Moving the entries one by one while removing them keeps their order and leaves
				// the list empty for the next run.
				while (pathInformationList.Count > 0)
				{
					pathInformationArray[arrayIndex] = pathInformationList.First.Value;
					pathInformationList.RemoveFirst();
					arrayIndex++;
					if (pathInformationList.Count % ShellSleepStepSize == 0)
					{
						Thread.Sleep(ShellSleepMs);
					}
				}
				uiFileCount = (ushort)pathInformationArray.Length;
				outputStream.Close();
				outputStream.Dispose();
				streamReader.Close();
				streamReader.Dispose();
				Done();
			}
			catch (Exception ex)
			{
				Log.Error("EXCEPTION: " + ex.Message);
				Log.Error("EXCEPTION: " + ex.ToString());
				// Handed on, so the base class reports the error instead of Done.
				throw;
			}
		}

		private static string QuoteForShell(string value)
		{
			return "'" + value.Replace("'", "'\\''") + "'";
		}

		/// <summary>
		/// Parses one ls -l line with a state machine. State 0 takes the type from the first
		/// letter. Then alternating space and non-space states skip the link count, take the owner,
		/// and skip group and size. The date and time are read up to the '.' of the fractional
		/// seconds, and the fraction and time zone are skipped. Everything from the next word to
		/// the end is the name, so names with spaces stay whole.
		/// </summary>
		private void ParseCommandResponseLine(string line, string path)
		{
			PathInformation pathInformation = new PathInformation();
			int state = 0;
			int start = 0;
			bool found = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				switch (state)
				{
				case 0:
					if (c == 'd')
					{
						pathInformation.PathType = PBCL_enPathType.Directory;
					}
					else
					{
						pathInformation.PathType = PBCL_enPathType.File;
					}
					state++;
					break;
				case 1:
					if (c == ' ')
					{
						state++;
					}
					break;
				case 2:
					if (c != ' ')
					{
						state++;
					}
					break;
				case 3:
					if (c == ' ')
					{
						state++;
					}
					break;
				case 4:
					if (c != ' ')
					{
						start = i;
						state++;
					}
					break;
				case 5:
					if (c == ' ')
					{
						pathInformation.Owner = line.Substring(start, i - start);
						state++;
					}
					break;
				case 6:
					if (c != ' ')
					{
						start = i;
						state++;
					}
					break;
				case 7:
					if (c == ' ')
					{
						state++;
					}
					break;
				case 8:
					if (c != ' ')
					{
						state++;
					}
					break;
				case 9:
					if (c == ' ')
					{
						state++;
					}
					break;
				case 10:
					if (c != ' ')
					{
						start = i;
						state++;
					}
					break;
				case 11:
					if (c == ' ')
					{
						state++;
					}
					break;
				case 12:
					if (c != ' ')
					{
						state++;
					}
					break;
				case 13:
					if (c == '.')
					{
						// The text must match yyyy-MM-dd HH:mm:ss. If it does not, TryParseExact
						// leaves Modified at DateTime.MinValue, and the entry is still kept.
						DateTime.TryParseExact(line.Substring(start, i - start).Trim(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out pathInformation.Modified);
						state++;
					}
					break;
				case 14:
					if (c == ' ')
					{
						start = i;
						state++;
					}
					break;
				case 15:
					if (c != ' ')
					{
						start = i;
						state++;
					}
					break;
				case 16:
					if (c == ' ')
					{
						state++;
					}
					break;
				case 17:
					if (c != ' ')
					{
						pathInformation.Path = FileSystemUtils.PathCombine(true, path, line.Substring(i));
						found = true;
						state++;
					}
					break;
				}
				if (found)
				{
					break;
				}
			}
			// A line where parsing never reaches the name, such as the "total" line of a directory
			// listing, adds no entry.
			if (!string.IsNullOrEmpty(pathInformation.Path))
			{
				pathInformationList.AddLast(pathInformation);
			}
		}
		
		private class PathInformation
		{
			public PBCL_enPathType PathType;
			public DateTime Modified;
			public string Path = "";
			public string Owner = "";
		}
	}
}

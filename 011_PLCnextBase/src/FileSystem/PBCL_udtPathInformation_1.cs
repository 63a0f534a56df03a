/*
 * Holds one listing entry as PBCL_FileList_1 hands it out. It carries the 1-based index, path,
 * type and owner, and splits the modification time into year, month, day, hour and minute; seconds
 * are not kept.
 */
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using PLCnextBase.Commons.Types;
using Iec61131Lib = System.Iec61131Lib;

namespace PLCnextBase.FileSystem
{
	[Structure]
	public struct PBCL_udtPathInformation_1
	{
		[DataType("UDINT")]
		public uint udiIndex;

		public PBCL_STR_500 strPath;

		public PBCL_enPathType enPathType;

		public Iec61131Lib.IecString80 strOwner;

		[DataType("DINT")]
		public int diChangeYear;

		[DataType("DINT")]
		public int diChangeMonth;

		[DataType("DINT")]
		public int diChangeDay;

		[DataType("DINT")]
		public int diChangeHour;

		[DataType("DINT")]
		public int diChangeMinute;

		/// <summary>
		/// Sets up the two string members, as the owning block does in __Init; the integer fields
		/// need no setup.
		/// </summary>
		public void Init()
		{
			strPath.Init();
			strOwner.ctor();
		}
	}
}

using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using System;
using System.IO;
using Iec61131Lib = System.Iec61131Lib;

namespace PLCnextBase.FileSystem
{
	/// <summary>
	/// Reads CSV rows into the ANY table connected to anyTable, using the column types named in
	/// strDataTypes.
	/// </summary>
	[FunctionBlock]
	public class PBCL_FileCsvRead_1 : AbstractServicePou
	{
		private struct DataTypes
		{
			public PBCL_FileCsvWrite_1.TypeCode Type;

			public int Paddings;

			public int Length;
		}

		private enum Errors
		{
			FileOpenErr,
			anyTableNc,
			TypeNotSupported,
			anyTableToSmall,
			TryPars,
			WrongDelimiter
		}

		private struct TimeSpanLo
		{

			public int milliseconds;

			public int seconds;

			public int minutes;

			public int hours;

			public int days;
		}

		private struct UdtErrors
		{
			public Errors errors;

			public ushort AddError;
		}

		private string Path = "Testfile.csv";

		[Input]
		[DataType("UINT")]
		public ushort uiOffset;

		[Input]
		[DataType("PBCL_STR_500")]
		public PBCL_STR_500 strFileName;

		[Input]
		[DataType("PBCL_STR_2500")]
		public PBCL_STR_2500 strDataTypes;

		[Input]
		[DataType("STRING")]
		public Iec61131Lib.IecString80 strDelimiter;

		[Output]
		[DataType("UDINT")]
		public uint udiRowCnt;

		[InOut]
		[DataType("ANY")]
		public Iec61131Lib.Any anyTable;

		private StreamReader myReader;

		private int ColumnCounter;

		private string[] Column;

		private string Types = ",";

		private string Delimiter;

		private UdtErrors ErrorInformation;

		private string Line = "";

		private char[] delimiter;

		private bool showConnectedDatatypeWarning = true;

		public void __Init()
		{
			strDataTypes.Init();
			strDelimiter.ctor();
			strFileName.Init();
		}

		private unsafe bool CheckBufferSize(byte* myBytePoint, ref UdtErrors ErrorInformation, int TypeSize)
		{
			// Rejects a write whose last byte would fall at or past the end of the connected
			// table, so an element must fit entirely before pValue + nLength.
			if (myBytePoint + TypeSize - 1 >= (byte*)anyTable.pValue + anyTable.nLength)
			{
				SetState((ushort)49424u, (ushort)2);
				return false;
			}
			return true;
		}

		private void TryParsError(int RowPos, ref UdtErrors ErrorInformation)
		{
			SetState((ushort)51457u, (ushort)RowPos);
		}

		/// <summary>
		/// Returns a result from the first type name only, because every branch returns on the
		/// first element. An empty string yields false.
		/// </summary>
		public static bool CheckTypes(string DataTypes, char[] delimiter)
		{
			if (DataTypes.Length != 0)
			{
				string[] types = DataTypes.Split(delimiter);
				for (int i = 0; i < types.Length; i++)
				{
					switch (types[i])
					{
					default:
						return false;
					case "BOOL":
					case "BYTE":
					case "SINT":
					case "UINT":
					case "DINT":
					case "LINT":
					case "LTOD":
					case "WORD":
					case "TIME":
					case "REAL":
					case "USINT":
					case "UDINT":
					case "LDATE":
					case "ULINT":
					case "DWORD":
					case "LWORD":
					case "LTIME":
					case "LREAL":
					case "INT":
					case "LDT":
					case "STRING":
						return true;
					}
				}
			}
			return false;
		}
	}
}

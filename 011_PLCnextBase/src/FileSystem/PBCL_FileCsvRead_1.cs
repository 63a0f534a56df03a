/*
 * Reads a delimited text file into the array connected at anyTable and converts each column by the
 * type names in strDataTypes. It reuses TypeCode and NewPos from PBCL_FileCsvWrite_1 so both
 * blocks share one record layout. AsyncExecute first checks the inputs and works out each column's
 * type, padding and the row size, then opens the file. After that it writes one record per line
 * through a raw byte pointer. Any failure sets a diagnostic state and stops: a row that no longer
 * fits, a line with too few values, or a value that does not parse. Rows already written stay in
 * the table and are counted.
 */
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using System;
using System.Globalization;
using System.IO;
using Iec61131Lib = System.Iec61131Lib;

namespace PLCnextBase.FileSystem
{
	[FunctionBlock]
	public class PBCL_FileCsvRead_1 : AbstractServicePou
	{
		/// <summary>
		/// Layout of one column. Paddings is the byte count inserted before the field. Length is
		/// the alignment from GetDataType, which is also the byte size for every type except
		/// STRING.
		/// </summary>
		private struct DataTypes
		{
			public PBCL_FileCsvWrite_1.TypeCode Type;

			public int Paddings;

			public int Length;
		}

		/// <summary>
		/// The last failure kind is kept in ErrorInformation next to the state set with SetState.
		/// </summary>
		private enum Errors
		{
			FileOpenErr,
			anyTableNc,
			TypeNotSupported,
			anyTableToSmall,
			TryPars,
			WrongDelimiter
		}

		/// <summary>
		/// Holds the parts of a parsed duration inside TryParseTime before they are summed into
		/// nanoseconds.
		/// </summary>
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

		/// <summary>
		/// Overwritten from strFileName at the start of each execution.
		/// </summary>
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

		/// <summary>
		/// Only the first character of Delimiter, which is used to split strDataTypes.
		/// </summary>
		private char[] delimiter;

		/// <summary>
		/// Cleared after the first warning, so a non-array anyTable is logged once per instance
		/// rather than on every execution.
		/// </summary>
		private bool showConnectedDatatypeWarning = true;

		public void __Init()
		{
			strDataTypes.Init();
			strDelimiter.ctor();
			strFileName.Init();
		}

		/// <summary>
		/// Reads the rows of the file into anyTable, laid out as PBCL_FileCsvWrite_1 reads them: the
		/// columns in the order of strDataTypes, each at its alignment, each row rounded up to the
		/// largest alignment. The first uiOffset lines are skipped. udiRowCnt gives the rows read.
		/// </summary>
		protected override unsafe void AsyncExecute(object threadInfo)
		{
			// Largest alignment among the columns; the row size is padded to a multiple of it.
			int maxLength = 0;
			int structSize = 0;
			this.udiRowCnt = 0;
			this.Delimiter = new string((sbyte*)this.strDelimiter.s.GetIecString());
			this.Types = new string((sbyte*)this.strDataTypes.s.GetIecString());
			this.Path = new string((sbyte*)this.strFileName.s.GetIecString());
			UIntPtr size = UIntPtr.Zero;
			int TypeSize = 0;
			int Arrays = 0;
			// This check only logs a warning. Execution continues and relies on anyTable.nLength
			// for the bounds.
			if (this.showConnectedDatatypeWarning && !Eclr.Pcos.TypeInfo.GetIecArrayProperty(this.anyTable.pRuntimeTypeHandle, out size, out TypeSize, out Arrays))
			{
				string name = new string((sbyte*)Eclr.TypeInfo.GetName(this.anyTable.pRuntimeTypeHandle));
				string text = string.Format("PBCL_FileCsvRead_1: Connected datatype {0} is not an array", name);
				Eclr.Log.Warning(text, new object[0]);
				Eclr.ErrorLog.SetWarning(text);
				this.showConnectedDatatypeWarning = false;
			}
			// As in PBCL_FileCsvWrite_1, an empty delimiter falls back to ';' and the type list is
			// split at its first character, while the values are split at the whole delimiter.
			if (this.Delimiter == "")
			{
				this.Delimiter = ";";
			}
			this.delimiter = this.Delimiter.ToCharArray(0, 1);
			// Upper-casing makes the type names case-insensitive, so "int;real" matches INT and
			// REAL.
			this.Types = this.Types.ToUpper();

			// A zero-length table cannot hold a row, so the file is not opened.
			if (this.anyTable.nLength == 0)
			{
				this.ErrorInformation.errors = Errors.anyTableNc;
				SetState(PBCL_enDiagPou.InvalidParameter, 1);
				return;
			}
			// CheckTypes compares against upper-case names and gives false for an empty type list.
			if (!CheckTypes(this.Types, this.delimiter))
			{
				this.ErrorInformation.errors = Errors.TypeNotSupported;
				SetState(PBCL_enDiagPou.InvalidParameter, 5);
				return;
			}

			this.Column = this.Types.Split(this.delimiter);
			DataTypes[] DataType = new DataTypes[this.Column.Length];
			for (int index = 0; index < this.Column.Length; index++)
			{
				int typeLength;
				if (!GetDataType(this.Column[index], out DataType[index].Type, out DataType[index].Length, out typeLength))
				{
					// The additional code is the 1-based column number.
					this.ErrorInformation.errors = Errors.TypeNotSupported;
					SetState(51458, (ushort)(index + 1));
					return;
				}
				// NewPos receives the alignment as the field width. For STRING, typeLength -
				// Length therefore adds the other 84 of its 86 bytes.
				structSize = PBCL_FileCsvWrite_1.NewPos(DataType[index].Length, structSize, ref DataType[index].Paddings) + typeLength - DataType[index].Length;
				maxLength = Math.Max(maxLength, DataType[index].Length);
			}
			// Only the padding is taken, since NewPos returns the position after one more field.
			int rowPadding = 0;
			PBCL_FileCsvWrite_1.NewPos(maxLength, structSize, ref rowPadding);
			structSize += rowPadding;

			try
			{
				// If opening fails, the block reports FileOpen and logs the exception message, and
				// no part of the table is written.
				this.myReader = new StreamReader(this.Path);
			}
			catch (Exception ex)
			{
				this.ErrorInformation.errors = Errors.FileOpenErr;
				SetState(PBCL_enDiagFirmware.FileOpen, 0);
				Eclr.Log.Error(ex.Message, new object[0]);
				return;
			}

			try
			{
				// lineNumber also counts skipped lines, so the error codes below carry the 1-based
				// line number in the file. The offset test comes first so no extra line is
				// consumed once uiOffset lines are skipped. If the file is shorter than the
				// offset, no row is read.
				int lineNumber = 0;
				while (lineNumber < this.uiOffset && this.myReader.ReadLine() != null)
				{
					lineNumber++;
				}

				// pointer moves by whole rows, while field moves within the current row.
				byte* pointer = (byte*)this.anyTable.pValue;
				while ((this.Line = this.myReader.ReadLine()) != null)
				{
					lineNumber++;
					// A row is written only when all of it fits into the table.
					if (!CheckBufferSize(pointer, ref this.ErrorInformation, structSize))
					{
						this.ErrorInformation.errors = Errors.anyTableToSmall;
						return;
					}
					// The line is split at the whole delimiter string. Values beyond the typed
					// columns are ignored, and fewer values than columns stop the read.
					string[] values = this.Line.Split(new string[] { this.Delimiter }, StringSplitOptions.None);
					if (values.Length < DataType.Length)
					{
						this.ErrorInformation.errors = Errors.WrongDelimiter;
						TryParsError(lineNumber, ref this.ErrorInformation);
						return;
					}
					byte* field = pointer;
					for (this.ColumnCounter = 0; this.ColumnCounter < DataType.Length; this.ColumnCounter++)
					{
						// The padding is added before each field so the field starts at its
						// alignment.
						field += DataType[this.ColumnCounter].Paddings;
						int length = SetValue(field, DataType[this.ColumnCounter].Type, values[this.ColumnCounter]);
						if (length < 0)
						{
							// The additional code is the line number in the file.
							this.ErrorInformation.errors = Errors.TryPars;
							TryParsError(lineNumber, ref this.ErrorInformation);
							return;
						}
						field += length;
					}
					// Advancing by structSize rather than by the bytes written keeps each row at
					// its padded boundary.
					pointer += structSize;
					this.udiRowCnt++;
				}
			}
			finally
			{
				// Runs on every return path, including the error returns inside the loop, so the
				// file is always closed.
				this.myReader.Close();
				this.myReader.Dispose();
			}
		}

		/// <summary>
		/// Gives the type, the alignment and the size in bytes of a column type name, as
		/// PBCL_FileCsvWrite_1 lays them out: a STRING takes 86 bytes aligned to 2.
		/// </summary>
		private static bool GetDataType(string name, out PBCL_FileCsvWrite_1.TypeCode type, out int alignment, out int size)
		{
			alignment = 0;
			size = 0;
			type = PBCL_FileCsvWrite_1.TypeCode.Empty;
			switch (name)
			{
			case "BOOL":
				type = PBCL_FileCsvWrite_1.TypeCode.Boolean;
				alignment = 1;
				break;
			case "BYTE":
			case "USINT":
				type = PBCL_FileCsvWrite_1.TypeCode.Byte;
				alignment = 1;
				break;
			case "SINT":
				type = PBCL_FileCsvWrite_1.TypeCode.SByte;
				alignment = 1;
				break;
			case "INT":
				type = PBCL_FileCsvWrite_1.TypeCode.Int16;
				alignment = 2;
				break;
			case "UINT":
			case "WORD":
				type = PBCL_FileCsvWrite_1.TypeCode.UInt16;
				alignment = 2;
				break;
			case "DINT":
				type = PBCL_FileCsvWrite_1.TypeCode.Int32;
				alignment = 4;
				break;
			case "UDINT":
			case "DWORD":
				type = PBCL_FileCsvWrite_1.TypeCode.UInt32;
				alignment = 4;
				break;
			case "REAL":
				type = PBCL_FileCsvWrite_1.TypeCode.Single;
				alignment = 4;
				break;
			case "TIME":
				type = PBCL_FileCsvWrite_1.TypeCode.Time;
				alignment = 4;
				break;
			case "LINT":
				type = PBCL_FileCsvWrite_1.TypeCode.Int64;
				alignment = 8;
				break;
			case "ULINT":
			case "LWORD":
			// The 64-bit date and time-of-day types are stored as their raw unsigned value.
			case "LDATE":
			case "LDT":
			case "LTOD":
				type = PBCL_FileCsvWrite_1.TypeCode.UInt64;
				alignment = 8;
				break;
			case "LREAL":
				type = PBCL_FileCsvWrite_1.TypeCode.Double;
				alignment = 8;
				break;
			case "LTIME":
				type = PBCL_FileCsvWrite_1.TypeCode.LTime;
				alignment = 8;
				break;
			case "STRING":
				type = PBCL_FileCsvWrite_1.TypeCode.String;
				alignment = 2;
				size = 86;
				return true;
			default:
				return false;
			}
			// For every type except STRING the size equals the alignment, so LREAL takes 8 bytes
			// at 8.
			size = alignment;
			return true;
		}

		/// <summary>
		/// Parses one value in the form PBCL_FileCsvWrite_1 writes it and stores it at pointer.
		/// Returns the bytes taken, or -1 when the text is no value of the type.
		/// </summary>
		private static unsafe int SetValue(byte* pointer, PBCL_FileCsvWrite_1.TypeCode type, string text)
		{
			NumberStyles integer = NumberStyles.Integer;
			NumberStyles real = NumberStyles.Float;
			CultureInfo invariant = CultureInfo.InvariantCulture;
			switch (type)
			{
			case PBCL_FileCsvWrite_1.TypeCode.Boolean:
				bool boolValue;
				// 0 and 1 are accepted in addition to the words bool.TryParse takes, such as True
				// or false.
				if (text == "1" || text == "0")
				{
					boolValue = text == "1";
				}
				else if (!bool.TryParse(text, out boolValue))
				{
					return -1;
				}
				*pointer = boolValue ? (byte)1 : (byte)0;
				return 1;
			case PBCL_FileCsvWrite_1.TypeCode.Byte:
				// NumberStyles.Integer allows surrounding white space and a leading sign. An
				// out-of-range value such as 256 for BYTE fails with -1, and TryParse still writes
				// 0 into the field.
				return byte.TryParse(text, integer, invariant, out *pointer) ? 1 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.SByte:
				return sbyte.TryParse(text, integer, invariant, out *(sbyte*)pointer) ? 1 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.Int16:
				return short.TryParse(text, integer, invariant, out *(short*)pointer) ? 2 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.UInt16:
				return ushort.TryParse(text, integer, invariant, out *(ushort*)pointer) ? 2 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.Int32:
				return int.TryParse(text, integer, invariant, out *(int*)pointer) ? 4 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.UInt32:
				return uint.TryParse(text, integer, invariant, out *(uint*)pointer) ? 4 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.Int64:
				return long.TryParse(text, integer, invariant, out *(long*)pointer) ? 8 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.UInt64:
				return ulong.TryParse(text, integer, invariant, out *(ulong*)pointer) ? 8 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.Single:
				// Float style with the invariant culture needs '.' as the decimal separator, so
				// 1,5 fails.
				return float.TryParse(text, real, invariant, out *(float*)pointer) ? 4 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.Double:
				return double.TryParse(text, real, invariant, out *(double*)pointer) ? 8 : -1;
			case PBCL_FileCsvWrite_1.TypeCode.Time:
				long ms;
				// For example, "1.5" gives 1500000000 ns, which is stored as 1500 ms. Anything
				// above int.MaxValue milliseconds is rejected.
				if (!TryParseTime(text, out ms) || ms / 1000000L > int.MaxValue)
				{
					return -1;
				}
				// TIME is a 32-bit count of milliseconds.
				*(int*)pointer = (int)(ms / 1000000L);
				return 4;
			case PBCL_FileCsvWrite_1.TypeCode.LTime:
				long ns;
				if (!TryParseTime(text, out ns))
				{
					return -1;
				}
				// LTIME is a 64-bit count of nanoseconds.
				*(long*)pointer = ns;
				return 8;
			case PBCL_FileCsvWrite_1.TypeCode.String:
				((Iec61131Lib.IecString80*)pointer)->Init(text);
				return 86;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Parses a duration written as d:hh:mm:ss.fff (up to nine fraction digits) into
		/// nanoseconds. Leading parts may be left out, so "1.5" is one and a half seconds.
		/// </summary>
		private static bool TryParseTime(string text, out long nanoseconds)
		{
			nanoseconds = 0;
			TimeSpanLo time = new TimeSpanLo();
			// More than one '.' or more than four ':'-separated units make the text invalid.
			string[] parts = text.Split('.');
			string[] units = parts[0].Split(':');
			if (parts.Length > 2 || units.Length > 4)
			{
				return false;
			}
			int[] values = new int[4];
			for (int i = 0; i < units.Length; i++)
			{
				// The last unit is seconds, the one before minutes, then hours and days.
				if (!int.TryParse(units[i], NumberStyles.None, CultureInfo.InvariantCulture, out values[4 - units.Length + i]))
				{
					return false;
				}
			}
			time.days = values[0];
			time.hours = values[1];
			time.minutes = values[2];
			time.seconds = values[3];
			long fraction = 0;
			if (parts.Length == 2)
			{
				// The fraction is padded or cut to nine digits, so .5 becomes 500000000 ns and
				// .1234567891 becomes 123456789 ns.
				string digits = parts[1].Length > 9 ? parts[1].Substring(0, 9) : parts[1].PadRight(9, '0');
				if (!long.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out fraction))
				{
					return false;
				}
			}
			// The milliseconds and the remainder add back up to the whole fraction. For example,
			// "1:00:00:01.25" gives 86401000000000 plus 250000000 ns.
			time.milliseconds = (int)(fraction / 1000000L);
			nanoseconds = ((((long)time.days * 24L + time.hours) * 60L + time.minutes) * 60L + time.seconds) * 1000000000L
				+ time.milliseconds * 1000000L + fraction % 1000000L;
			return true;
		}

		/// <summary>
		/// True when the TypeSize bytes starting at myBytePoint end inside the table; otherwise it
		/// sets InvalidParameter 2 itself. For example, a 16-byte table holds two 8-byte rows, but
		/// a third row at offset 16 would end at byte 23, past the last byte 15.
		/// </summary>
		private unsafe bool CheckBufferSize(byte* myBytePoint, ref UdtErrors ErrorInformation, int TypeSize)
		{
			if (myBytePoint + TypeSize - 1 >= (byte*)anyTable.pValue + anyTable.nLength)
			{
				SetState(PBCL_enDiagPou.InvalidParameter, 2);
				return false;
			}
			return true;
		}

		private void TryParsError(int RowPos, ref UdtErrors ErrorInformation)
		{
			// State 51457 is used both for a line with too few values and for a value that does
			// not parse.
			SetState(51457, (ushort)RowPos);
		}

		/// <summary>
		/// The names must already be upper-case, as AsyncExecute makes them.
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

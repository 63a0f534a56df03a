/*
 * Writes the elements of a PLC array connected to anyTable into a CSV file, one line per element.
 * AsyncExecute reads the delimiter, the column type list and the file name, then turns the type
 * list into a byte layout where NewPos adds the alignment padding each field needs. Next it opens
 * the file, keeping its first uiOffset lines, and walks the array's raw memory row by row,
 * formatting each field by its type while CheckBufferSize keeps every read inside anyTable's
 * bytes. Done is signalled only after the file is closed and every requested row was written.
 */
namespace PLCnextBase.FileSystem {
  using Arp.Plc.Gds.Services;
  using PLCnextBase;
  using Iec61131.Engineering.Prototypes.Types;
  using Iec61131.Engineering.Prototypes.Variables;
  using Iec61131.Engineering.Prototypes.Common;
  using PLCnextBase.Commons.Types;
  using System.Collections.Generic;
  using System.IO;
  using System;
  using System.Globalization;
  using Eclr;
  using Eclr.Pcos;

  [FunctionBlock]
  public class PBCL_FileCsvWrite_1 : PLCnextBase.Internals.Iec61131.AbstractServicePou {

    /// <summary>
    /// Number of lines at the top of an existing file that are kept as a header; the rows are
    /// written after them.
    /// </summary>
    [Input]
    [DataType("UINT")]
    public ushort uiOffset;
    /// <summary>
    /// Number of array elements to write; writing stops earlier if the connected array's bytes run
    /// out.
    /// </summary>
    [Input]
    [DataType("UDINT")]
    public uint udiRowCnt;
    [Input]
    [DataType("PBCL_STR_500")]
    public PBCL_STR_500 strFileName;
    /// <summary>
    /// Column types separated by the delimiter, for example "BOOL;DINT;STRING"; case does not
    /// matter because the list is uppercased before use.
    /// </summary>
    [Input]
    [DataType("PBCL_STR_2500")]
    public PBCL_STR_2500 strDataTypes;
    /// <summary>
    /// Only the first character splits the type list, while the whole string is placed between
    /// values in the output; an empty input falls back to ";".
    /// </summary>
    [Input]
    [DataType("STRING")]
    public System.Iec61131Lib.IecString80 strDelimiter;
    /// <summary>
    /// Expected to be an array of structures whose members follow the column list in order; pValue
    /// is the start of its memory and nLength its size in bytes.
    /// </summary>
    [InOut]
    [DataType("ANY")]
    public System.Iec61131Lib.Any anyTable;
            
    
    private StreamReader myReader;
    private StreamWriter myWriter;
    private String[] Column;
    private String Delimiter;
    char[] delimiter;
    string Path = "Testfile.csv";
    string Types = ",";
    string Line = "";
    /// <summary>
    /// Cleared after the first warning, so a table that is not an array is reported once per
    /// instance rather than on every execution.
    /// </summary>
    private bool showConnectedDatatypeWarning = true;
    /// <summary>
    /// Layout of one column: Paddings is the number of bytes skipped before the field to reach its
    /// alignment, and Length is its alignment unit, which for STRING is 2 although the field
    /// occupies 86 bytes.
    /// </summary>
    private struct DataTypes
    {
      public TypeCode Type;
      public int Paddings;
      public int Length;
    }
    public enum TypeCode
    {
      /// <summary>A null reference.</summary>
      Empty = 0,
      /// <summary>A simple type representing Boolean values of true or false.</summary>
      Boolean = 2,
      /// <summary>An integral type representing unsigned 16-bit integers with values between 0 and 65535. The set of possible values for the Char type corresponds to the Unicode character set.</summary>
      Char = 3,
      /// <summary>An integral type representing signed 8-bit integers with values between –128 and 127.</summary>
      SByte = 4,
      /// <summary>An integral type representing unsigned 8-bit integers with values between 0 and 255.</summary>
      Byte = 5,
      /// <summary>An integral type representing signed 16-bit integers with values between –32768 and 32767.</summary>
      Int16 = 6,
      /// <summary>An integral type representing unsigned 16-bit integers with values between 0 and 65535.</summary>
      UInt16 = 7,
      /// <summary>An integral type representing signed 32-bit integers with values between –2147483648 and 2147483647.</summary>
      Int32 = 8,
      /// <summary>An integral type representing unsigned 32-bit integers with values between 0 and 4294967295.</summary>
      UInt32 = 9,
      /// <summary>An integral type representing signed 64-bit integers with values between –9223372036854775808 and 9223372036854775807.</summary>
      Int64 = 10,
      /// <summary>An integral type representing unsigned 64-bit integers with values between 0 and 18446744073709551615.</summary>
      UInt64 = 11,
      /// <summary>A floating point type representing values ranging from approximately 1.5 x 10 -45 to 3.4 x 10 38 with a precision of 7 digits.</summary>
      Single = 12,
      /// <summary>A floating point type representing values ranging from approximately 5.0 x 10 -324 to 1.7 x 10 308 with a precision of 15-16 digits.</summary>
      Double = 13,
      /// <summary>A sealed class type representing fixed-length character string values.</summary>
      String = 14,
      /// <summary>A pointer (address value).</summary>
      Ptr = 15,
      /// <summary>A value type other than Nothing, Boolean, Char, Integer or Double.</summary>
      ValueType = 17,
      /// <summary>A type other than Object, Nothing or String.</summary>
      ClassType = 18,
      /// <summary>A type representing any reference or value type not previously specified.</summary>
      Object = 28,
      /// <summary>
      /// Time and LTime select the duration formatting in the row loop instead of plain integer
      /// output.
      /// </summary>
      Time = 29,
      LTime = 30,
      LTOD = 31,
    }
    public void __Init() {
      this.strDataTypes.Init();
      this.strDelimiter.ctor();
      this.strFileName.Init();
    }
    private void PBCL_FileCsvWrite_1_SetDone(object sender, EventArgs e) {
      this.xDone = true;
      this.wDiagCode = (ushort)PBCL_enDiagStatus.Active;
      this.wAddDiagCode = 0;
    }
    protected override unsafe void AsyncExecute(object stateInfo) {
      int maxLength = 0;
      int structSize = 0;
      // The three inputs are copied out of their IEC string buffers on every execution, so a
      // change to them takes effect at the next run.
      this.Delimiter = new string((sbyte*) this.strDelimiter.s.GetIecString());
      this.Types = new string((sbyte*) this.strDataTypes.s.GetIecString());
      this.Path = new string((sbyte*) this.strFileName.s.GetIecString());
      UIntPtr size = UIntPtr.Zero;
      int TypeSize = 0;
      int Arrays = 0;
      // Only a warning: a table that is not an array is still written from its raw bytes.
      if (this.showConnectedDatatypeWarning && !Eclr.Pcos.TypeInfo.GetIecArrayProperty(this.anyTable.pRuntimeTypeHandle, out size, out TypeSize, out Arrays)) {
        string name = new string((sbyte*) Eclr.TypeInfo.GetName(this.anyTable.pRuntimeTypeHandle));
        string text = string.Format("PBCL_FileCsvRead_1: Connected datatype {0} is not an array", name);
        Log.Warning(text, new object[0]);
        ErrorLog.SetWarning(text);
        this.showConnectedDatatypeWarning = false;
      }
      if (this.Delimiter == "") this.Delimiter = ";";
      this.delimiter = this.Delimiter.ToCharArray(0, 1);
      this.Types = this.Types.ToUpper();

      // A table with zero bytes ends with InvalidParameter 1 before the file is touched.
      if (this.anyTable.nLength > 0U) {
        byte* pointer = (byte*) this.anyTable.pValue;

        // A type list rejected by CheckTypes ends with InvalidParameter 5 and no file access.
        if (PBCL_FileCsvRead_1.CheckTypes(this.Types, this.delimiter)) {
          this.Column = this.Types.Split(this.delimiter);
          DataTypes[] DataType = new DataTypes[this.Column.Length];

          // Builds the layout while structSize tracks the offset of the next field within one
          // element. For "BOOL;DINT;BOOL": BOOL sits at 0 and size becomes 1, DINT gets 3 padding
          // bytes, sits at 4 and size becomes 8, and the last BOOL sits at 8, giving 9.
          for (int index = 0; index < this.Column.Length; ++index) {
            switch (this.Column[index].ToUpper()) {
              case "BOOL":
                DataType[index].Type = TypeCode.Boolean;
                DataType[index].Paddings = 0;
                DataType[index].Length = 1;
                structSize++;
                break;
              case "BYTE":
              case "USINT":
                DataType[index].Type = TypeCode.Byte;
                DataType[index].Paddings = 0;
                DataType[index].Length = 1;
                structSize++;
                break;
              case "DINT":
                DataType[index].Type = TypeCode.Int32;
                structSize = NewPos(4, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 4;
                break;
              case "DWORD":
              case "UDINT":
                DataType[index].Type = TypeCode.UInt32;
                structSize = NewPos(4, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 4;
                break;
              case "INT":
                DataType[index].Type = TypeCode.Int16;
                structSize = NewPos(2, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 2;
                break;
              case "LDATE":
                DataType[index].Type = TypeCode.UInt64;
                structSize = NewPos(8, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 8;
                break;
              case "LDT":
                DataType[index].Type = TypeCode.UInt64;
                structSize = NewPos(8, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 8;
                break;
              case "LINT":
                DataType[index].Type = TypeCode.Int64;
                structSize = NewPos(8, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 8;
                break;
              case "LREAL":
                DataType[index].Type = TypeCode.Double;
                structSize = NewPos(8, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 8;
                break;
              case "LTIME":
                DataType[index].Type = TypeCode.LTime;
                structSize = NewPos(8, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 8;
                break;
              case "LTOD":
                DataType[index].Type = TypeCode.UInt64;
                structSize = NewPos(8, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 8;
                break;
              case "LWORD":
                DataType[index].Type = TypeCode.UInt64;
                structSize = NewPos(8, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 8;
                break;
              case "REAL":
                DataType[index].Type = TypeCode.Single;
                structSize = NewPos(4, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 4;
                break;
              case "SINT":
                DataType[index].Type = TypeCode.SByte;
                DataType[index].Paddings = 0;
                DataType[index].Length = 1;
                structSize++;
                break;
              case "STRING":
                DataType[index].Type = TypeCode.String;
                // A STRING is aligned to 2 and then takes 86 bytes: NewPos adds 2 and the
                // remaining 84 are added here.
                structSize = NewPos(2, structSize, ref DataType[index].Paddings) + 84;
                DataType[index].Length = 2;
                break;
              case "TIME":
                DataType[index].Type = TypeCode.Time;
                structSize = NewPos(4, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 4;
                break;
              case "UINT":
                DataType[index].Type = TypeCode.UInt16;
                structSize = NewPos(2, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 2;
                break;
              case "ULINT":
                DataType[index].Type = TypeCode.UInt64;
                structSize = NewPos(8, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 8;
                break;
              case "WORD":
                DataType[index].Type = TypeCode.UInt16;
                structSize = NewPos(2, structSize, ref DataType[index].Paddings);
                DataType[index].Length = 2;
                break;
              default:
                // An unknown type name reports its 1-based column as the additional code, for
                // example 3 for the third entry, and nothing is written.
                this.SetState(51458, (ushort) (index + 1));
                if (this.myWriter != null) {
                  this.myWriter.Close();
                  this.myWriter.Dispose();
                }
                return;
            }
            System.Threading.Thread.Sleep(1);
          }
          // The largest alignment unit among the columns sets the alignment of a whole element.
          foreach (DataTypes dataTypes in DataType) {
            if (dataTypes.Length > maxLength)
            maxLength = dataTypes.Length;
          }
          int rowPadding = 0;
          // rowPadding is the gap between the last field and the next element. For the 9-byte
          // example above with maxLength 4, NewPos(4, 9) gives 3, so elements are 12 bytes apart.
          // Because every element then starts at a multiple of maxLength, the per-field paddings
          // computed from offset 0 hold for every row.
          structSize = NewPos(maxLength, structSize, ref rowPadding);
          try {
            // For an existing file the first uiOffset lines are read, then the StreamWriter
            // truncates the file and writes them back, so everything after the header is replaced.
            // If the file is shorter, ReadLine returns null for the missing lines and these come
            // out as empty lines.
            if (File.Exists(this.Path)) {
              this.myReader = new StreamReader(this.Path);
              string[] headerLines = new string[(int)this.uiOffset];
              for (int index = 0; (int)index < (int)this.uiOffset; ++index) {
                headerLines[index] = this.myReader.ReadLine();
              }
              this.myReader.Close();
              this.myReader.Dispose();
              this.myWriter = new StreamWriter(this.Path);
              for (int index = 0; (int)index < (int)this.uiOffset; ++index) {
                this.myWriter.WriteLine(headerLines[index]);
              }
            } else {
              // A new file gets no header lines even when uiOffset is above zero.
              this.myWriter = new StreamWriter(this.Path);
            }
          } catch (System.Exception ex) {
            this.SetState(49924, 2);
            Log.Error(ex.Message, new object[0]);
            return;
          }

          uint rowIndex = 0;
          bool bufferExceeded = false;
          // Within a row, the pointer is advanced by each field's padding before the read and by
          // the field's size after it, so it always stands just past the last field read.
          while (rowIndex < this.udiRowCnt) {
            this.Line = "";
            for (int columnIndex = 0; columnIndex < DataType.Length; ++columnIndex) {
              switch (DataType[columnIndex].Type) {
                case TypeCode.Char:
                  continue;
                case TypeCode.Boolean:
                  // The bounds check covers the field at its aligned position, after its padding.
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 1)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  // Any non-zero byte is written as "1", zero as "0".
                  bool boolValue = *pointer > 0;
                  if (boolValue)
                    this.Line += "1";
                  else
                    this.Line += "0";
                  this.Line += this.Delimiter;
                  ++pointer;
                  continue;
                case TypeCode.Byte:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 1)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  byte byteValue = *pointer;
                  this.Line += byteValue.ToString();
                  this.Line += this.Delimiter;
                  ++pointer;
                  continue;
                case TypeCode.SByte:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 1)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  sbyte* sbytePtr = (sbyte*) pointer;
                  sbyte sbyteValue = *sbytePtr;
                  this.Line += sbyteValue.ToString();
                  this.Line += this.Delimiter;
                  ++pointer;
                  continue;
                case TypeCode.Int16:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 2)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  short* shortPtr = (short*) pointer;
                  short shortValue = *shortPtr;
                  this.Line += shortValue.ToString("G");
                  this.Line += this.Delimiter;
                  pointer += 2;
                  continue;
                case TypeCode.UInt16:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 2)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  ushort* ushortPtr = (ushort*) pointer;
                  ushort ushortValue = *ushortPtr;
                  this.Line += ushortValue.ToString("G");
                  this.Line += this.Delimiter;
                  pointer += 2;
                  continue;
                case TypeCode.Int32:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 4)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  int* intPtr = (int*) pointer;
                  int intValue = *intPtr;
                  this.Line += intValue.ToString("G");
                  this.Line += this.Delimiter;
                  pointer += 4;
                  continue;
                case TypeCode.UInt32:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 4)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  uint* uintPtr = (uint*) pointer;
                  uint uintValue = *uintPtr;
                  this.Line += uintValue.ToString("G");
                  this.Line += this.Delimiter;
                  pointer += 4;
                  continue;
                case TypeCode.Int64:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 8)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  long* longPtr = (long*) pointer;
                  long longValue = *longPtr;
                  this.Line += longValue.ToString("G");
                  this.Line += this.Delimiter;
                  pointer += 8;
                  continue;
                case TypeCode.UInt64:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 8)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  ulong* ulongPtr = (ulong*) pointer;
                  ulong ulongValue = *ulongPtr;
                  this.Line += ulongValue.ToString("G");
                  this.Line += this.Delimiter;
                  pointer += 8;
                  continue;
                case TypeCode.Time:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 4)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  int* timePtr = (int*) pointer;
                  int timeValue = *timePtr;
                  // TIME holds milliseconds and a tick is 10000 per millisecond; for example
                  // 90061001 becomes "1:01:01:01.001".
                  TimeSpan time = new TimeSpan((long) timeValue * 10000L);
                  string timeText = time.ToString("d\\:hh\\:mm\\:ss\\.fff");
                  this.Line += timeText;
                  this.Line += this.Delimiter;
                  pointer += 4;
                  continue;
                case TypeCode.LTime:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 8)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  long* ltimePtr = (long*) pointer;
                  long ltimeValue = *ltimePtr;
                  // LTIME is in nanoseconds and a tick is 100 ns: the whole seconds through the
                  // TimeSpan, the nine fraction digits from the value itself.
                  TimeSpan ltime = new TimeSpan(ltimeValue / 100L);
                  // For example 1500000000 ns gives 15000000 ticks, so the output is "0:00:00:01"
                  // plus "." plus "500000000".
                  string ltimeText = ltime.ToString("d\\:hh\\:mm\\:ss") + "." + (ltimeValue % 1000000000L).ToString("D9", (IFormatProvider) CultureInfo.InvariantCulture);
                  this.Line += ltimeText;
                  this.Line += this.Delimiter;
                  pointer += 8;
                  continue;
                case TypeCode.Single:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 4)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  float* floatPtr = (float*) pointer;
                  float floatValue = *floatPtr;
                  // The invariant culture keeps the decimal separator a point whatever the
                  // controller's culture; "E" gives six fraction digits, so 1.5 is written as
                  // "1.500000E+000".
                  this.Line += floatValue.ToString("E", (IFormatProvider) CultureInfo.InvariantCulture);
                  this.Line += this.Delimiter;
                  pointer += 4;
                  continue;
                case TypeCode.Double:
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 8)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  double* doublePtr = (double*) pointer;
                  double doubleValue = *doublePtr;
                  this.Line += doubleValue.ToString("E", (IFormatProvider) CultureInfo.InvariantCulture);
                  this.Line += this.Delimiter;
                  pointer += 8;
                  continue;
                case TypeCode.String:
                  // The whole 86-byte field is checked, not only the 2-byte alignment unit kept in
                  // Length.
                  if (!this.CheckBufferSize(pointer + DataType[columnIndex].Paddings, 86)) {
                    bufferExceeded = true;
                    break;
                  }
                  pointer += DataType[columnIndex].Paddings;
                  System.Iec61131Lib.IecString80* iecString80Ptr = (System.Iec61131Lib.IecString80*) pointer;
                  this.Line += new string((sbyte*) (*iecString80Ptr).s.GetIecString());
                  this.Line += this.Delimiter;
                  pointer += 86;
                  continue;
                default:
                  continue;
              }
              // A failed bounds check leaves the column loop; the partly built line is dropped,
              // while rows already written stay in the file.
              if (bufferExceeded)
                break;
            }
            if (bufferExceeded)
              break;
            try {
              // Drops the final character, which is the delimiter appended after the last column.
              this.Line = this.Line.Remove(this.Line.Length - 1, 1);
              this.myWriter.WriteLine(this.Line);
            } catch (System.Exception ex) {
              Log.Error(ex.Message, new object[0]);
              // A row that cannot be written ends the block with an error instead of Done.
              this.SetState(PBCL_enDiagFirmware.FileWrite, 0);
              bufferExceeded = true;
              break;
            }
            ++rowIndex;
            // Skips the gap after the last field so the next row starts at the next element.
            pointer += rowPadding;
            // With one millisecond of sleep per row, writing N rows takes at least N milliseconds.
            System.Threading.Thread.Sleep(1);
          }
          if (this.myWriter == null)
            return;
          // The writer is closed on every path that reaches here, so rows written before a failure
          // are kept.
          this.myWriter.Close();
          this.myWriter.Dispose();
          // Done follows the close, so a caller that sees it reads the whole file. It is not
          // signalled when the table ran out or a row could not be written, leaving the state set
          // by CheckBufferSize or the write.
          if (!bufferExceeded)
            this.Done();
        }
        else {
          SetState(PBCL_enDiagPou.InvalidParameter, 5);
          return;
        }
      }
      else {
        // A table with no bytes is reported as InvalidParameter 1.
        this.SetState(PBCL_enDiagPou.InvalidParameter, 1);
      }
    }
    /// <summary>
    /// Passes when the field's last byte lies below pValue + nLength. With nLength 12, a 4-byte
    /// field at offset 8 ends at 11 and passes, while one at offset 12 ends at 15 and fails,
    /// setting InvalidParameter 2.
    /// </summary>
    private unsafe bool CheckBufferSize(byte* myBytePoint, int TypeSize) {
      uint lastByte = (uint)(myBytePoint + TypeSize - 1);
      if (lastByte >= (uint)this.anyTable.pValue + this.anyTable.nLength) {
        this.SetState(PBCL_enDiagPou.InvalidParameter, 2);
        return false;
      }
      else
        return true;
    }
    private void TryParsError(int RowPos) {
      this.SetState(51457, (ushort) RowPos);
    }

    public static bool CheckTypeCode(TypeCode eclrTypeCode) {
      switch (eclrTypeCode) {
        case TypeCode.Boolean:
        case TypeCode.Byte:
        case TypeCode.SByte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.LTime:
        case TypeCode.LTOD:
        case TypeCode.Time:
          return true;
        default:
          return false;
      }
    }
    /// <summary>
    /// Returns the offset after a field placed at OldPos once it is aligned to TypeLength, and
    /// reports the inserted bytes in Paddings. For example, TypeLength 4 and OldPos 5 give padding
    /// 3 and return 12, while OldPos 8 gives padding 0 and also returns 12. A length of zero or
    /// less adds no padding.
    /// </summary>
    public static int NewPos(int TypeLength, int OldPos, ref int Paddings) {
      if (TypeLength > 0) {
        if (OldPos % TypeLength > 0)
          Paddings = TypeLength - OldPos % TypeLength;
        else
          Paddings = 0;
      } else
        Paddings = 0;

      return OldPos + TypeLength + Paddings;
    }
  }

}

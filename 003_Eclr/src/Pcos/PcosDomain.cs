using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Eclr.Pcos
{
  /// <summary>
  /// Symbolic access to the PLC variables (on the desktop those declared in PlcVariables). A
  /// symbol is a dotted path from the program/task root, else from the global root, such as
  /// "Prog.var.arr[3]". An IEC string is a header {short maximumLength, short currentLength}
  /// followed by the characters and a zero byte.
  /// </summary>
  public static class PcosDomain
  {
    /// <summary>
    /// Writes the symbol of the variable of the given type at address into the IEC string at
    /// name; false, leaving the string empty, when there is none.
    /// </summary>
    public unsafe static bool PddGetSym(void* address, nuint typeHandle, void* name)
    {
      string path = PlcVariables.GetPath((byte*)address, Eclr.TypeInfo.GetTypeFromHandle(typeHandle));
      SetString((short*)name, path ?? "");
      return path != null;
    }

    /// <summary>
    /// Writes a value of the given PddDataType to the variable named by a zero-terminated UTF-8
    /// symbol. Returns 0 when written, 1 when there is no such variable and 3 when the variable
    /// has another type. A VarStringType value is an IEC string, cut to the variable's maximum
    /// length.
    /// </summary>
    public unsafe static short PddWrite(byte* name, void* data, int size, ushort type)
    {
      byte* address;
      Type variableType;
      if (!PlcVariables.Find(Marshal.PtrToStringUTF8((IntPtr)name), out address, out variableType))
      {
        return 1;
      }
      nuint handle = Eclr.TypeInfo.GetHandleFromType(variableType);
      if (type == (ushort)PddDataType.VarStringType)
      {
        if (!TypeInfo.IsIecString(handle))
        {
          return 3;
        }
        short* source = (short*)data;
        short* target = (short*)address;
        short length = Math.Min(source[1], target[0]);
        Buffer.MemoryCopy(source + 2, target + 2, length, length);
        target[1] = length;
        ((byte*)(target + 2))[length] = 0;
        return 0;
      }
      if (Eclr.TypeInfo.GetType(handle) != (ushort)GetTypeCode((PddDataType)type))
      {
        return 3;
      }
      Buffer.MemoryCopy(data, address, size, size);
      return 0;
    }

    /// <summary>
    /// Writes the symbol of the outermost variable at fbInstance into the IEC string path. T is
    /// the caller's IEC string type; only its header and characters are used.
    /// </summary>
    public unsafe static bool PddGetRootPath<T>(void* fbInstance, ref T path) where T : unmanaged
    {
      string found = PlcVariables.GetPath((byte*)fbInstance, null);
      fixed (T* head = &path)
      {
        SetString((short*)head, found ?? "");
      }
      return found != null;
    }

    private static TypeCode GetTypeCode(PddDataType type)
    {
      switch (type)
      {
        case PddDataType.BooleanType: return TypeCode.Boolean;
        case PddDataType.UsintType: return TypeCode.Byte;
        case PddDataType.SintType: return TypeCode.SByte;
        case PddDataType.IntType: return TypeCode.Int16;
        case PddDataType.UintType: return TypeCode.UInt16;
        case PddDataType.DintType: return TypeCode.Int32;
        case PddDataType.UdintType: return TypeCode.UInt32;
        case PddDataType.LintType: return TypeCode.Int64;
        case PddDataType.UlintType: return TypeCode.UInt64;
        case PddDataType.RealType: return TypeCode.Single;
        case PddDataType.LrealType: return TypeCode.Double;
      }
      return TypeCode.None;
    }

    /// <summary>
    /// Puts text into an IEC string, cut to its maximum length.
    /// </summary>
    private unsafe static void SetString(short* head, string text)
    {
      byte[] bytes = Encoding.UTF8.GetBytes(text);
      short length = (short)Math.Min(bytes.Length, head[0]);
      Marshal.Copy(bytes, 0, (IntPtr)(head + 2), length);
      head[1] = length;
      ((byte*)(head + 2))[length] = 0;
    }
  }
}

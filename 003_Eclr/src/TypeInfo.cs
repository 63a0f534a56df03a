/*
 * Answers type queries on the desktop by treating each numeric type handle as the pointer value of
 * a .NET RuntimeTypeHandle, so handles round-trip between GetHandleFromType and GetTypeFromHandle
 * within one process. GetType sorts a type into the runtime's TypeCode, and GetSize measures it.
 * The field functions hand out RuntimeFieldHandle values for a type's instance fields, which
 * FieldInfo turns back into reflection objects. Names go out as pointers into a process-lifetime
 * cache of zero-terminated UTF-8 strings. Lookups by name at domain level, and the main entry
 * type, return 0 here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Eclr
{
  public static class TypeInfo
  {
    public static Type GetTypeFromHandle(nuint rtthandle)
    {
      // Desktop: the handle is a .NET RuntimeTypeHandle (see GetHandleFromType).
      if (rtthandle == 0)
      {
        return null;
      }
      return Type.GetTypeFromHandle(RuntimeTypeHandle.FromIntPtr((IntPtr)rtthandle));
    }

    [Managed]
    public unsafe static nuint GetHandleFromType(Type type)
    {
      // Environment.ThrowArgumentNullException throws, so a null type never reaches the handle
      // read.
      if (type == null)
      {
        Environment.ThrowArgumentNullException();
      }
      RuntimeTypeHandle rth = type.TypeHandle;
      nuint handle = new UIntPtr(rth.Value.ToPointer());
      return handle;
    }

    public static ushort GetType(nuint rtihndl)
    {
      Type type = GetTypeFromHandle(rtihndl);
      if (type == null)
      {
        return (ushort)TypeCode.None;
      }
      // An enum is classified by its underlying type, so an enum based on byte reports
      // TypeCode.Byte.
      if (type.IsEnum)
      {
        type = Enum.GetUnderlyingType(type);
      }
      // Only the listed primitives and string map directly. Decimal and DateTime fall through and
      // end in the value-type branch at the bottom.
      switch (System.Type.GetTypeCode(type))
      {
        case System.TypeCode.Boolean: return (ushort)TypeCode.Boolean;
        case System.TypeCode.Char: return (ushort)TypeCode.Char;
        case System.TypeCode.SByte: return (ushort)TypeCode.SByte;
        case System.TypeCode.Byte: return (ushort)TypeCode.Byte;
        case System.TypeCode.Int16: return (ushort)TypeCode.Int16;
        case System.TypeCode.UInt16: return (ushort)TypeCode.UInt16;
        case System.TypeCode.Int32: return (ushort)TypeCode.Int32;
        case System.TypeCode.UInt32: return (ushort)TypeCode.UInt32;
        case System.TypeCode.Int64: return (ushort)TypeCode.Int64;
        case System.TypeCode.UInt64: return (ushort)TypeCode.UInt64;
        case System.TypeCode.Single: return (ushort)TypeCode.Single;
        case System.TypeCode.Double: return (ushort)TypeCode.Double;
        case System.TypeCode.String: return (ushort)TypeCode.String;
      }
      // IntPtr and UIntPtr are value types, so they have to be caught here before the value-type
      // test.
      if (type.IsPointer || type == typeof(IntPtr) || type == typeof(UIntPtr))
      {
        return (ushort)TypeCode.Ptr;
      }
      // Any reference type other than string, including arrays and delegates, is a class type.
      if (!type.IsValueType)
      {
        return (ushort)TypeCode.ClassType;
      }
      // IEC strings are plain value types; IEC arrays and structures are IEC structures.
      return (ushort)(Pcos.TypeInfo.IsIecString(rtihndl) ? TypeCode.ValueType : TypeCode.iecSTRUCT);
    }

    [Managed]
    public static ushort GetTypeCode(nuint rtihndl)
    {
      return GetType(rtihndl);
    }

    [Managed]
    public unsafe static nuint GetType(byte* typeName)
    {
      // Passes the current domain handle, which is 0 here, and the internal overloads return 0 for
      // any name.
      return GetType(Environment.GetCurrentDomainHandle(), typeName);
    }

    [Managed]
    public static nuint GetTypeAnsi(string typeName)
    {
      return GetTypeAnsi(Environment.GetCurrentDomainHandle(), typeName);
    }

    internal unsafe static nuint GetType(nuint appDomain, byte* typeName)
    {
      return new UIntPtr(0);
    }

    internal static nuint GetTypeAnsi(nuint appDomain, string typeName)
    {
      return new UIntPtr(0);
    }

    public unsafe static byte* GetName(nuint rtihndl)
    {
      Type type = GetTypeFromHandle(rtihndl);
      return type == null ? null : GetAnsi(type.Name);
    }

    public unsafe static byte* GetNameSpace(nuint rtihndl)
    {
      Type type = GetTypeFromHandle(rtihndl);
      return type == null ? null : GetAnsi(type.Namespace);
    }

    /// <summary>
    /// Names handed out as zero-terminated UTF-8 in memory that lives as long as the process,
    /// as the runtime's type names do.
    /// </summary>
    private static readonly Dictionary<string, IntPtr> names = new Dictionary<string, IntPtr>();

    internal unsafe static byte* GetAnsi(string name)
    {
      lock (names)
      {
        IntPtr text;
        // A null name is cached under the empty string, so null and "" share one pointer. Each
        // distinct name is converted once and its memory is never released, so repeated calls
        // return the same pointer and callers must not free it.
        if (!names.TryGetValue(name ?? "", out text))
        {
          text = Marshal.StringToCoTaskMemUTF8(name ?? "");
          names[name ?? ""] = text;
        }
        return (byte*)text;
      }
    }

    internal static nuint GetMainEntryType(nuint appDomain)
    {
      return new UIntPtr(0);
    }

    [Managed]
    public static nuint GetMainEntryType()
    {
      return GetMainEntryType(Environment.GetCurrentDomainHandle());
    }

    public static int GetFieldAmount(nuint rtthandle)
    {
      Type type = GetTypeFromHandle(rtthandle);
      // Counts public and non-public instance fields and leaves static fields out.
      return type == null ? 0 : type.GetFields(InstanceFields).Length;
    }

    [Managed]
    public unsafe static nuint GetField(nuint rtthndl, string name)
    {
      // Encodes the name as zero-terminated UTF-8; the buffer is pinned only for the duration of
      // the call.
      byte[] buffer = Encoding.UTF8.GetBytes(name + "\0");
      fixed (byte* pName = buffer)
      {
        return GetField(rtthndl, pName);
      }
    }

    public static nuint GetFieldAnsi(nuint rtthndl, string ansiName)
    {
      // Desktop: the handle is the .NET RuntimeFieldHandle of the instance field of that name.
      Type type = GetTypeFromHandle(rtthndl);
      System.Reflection.FieldInfo field = type == null ? null : type.GetField(ansiName, InstanceFields);
      // The handle is the RuntimeFieldHandle's pointer value, which FieldInfo.GetField turns back
      // with RuntimeFieldHandle.FromIntPtr.
      return field == null ? 0 : (nuint)field.FieldHandle.Value;
    }

    public static unsafe nuint GetField(nuint rtthndl, byte* utf8Name)
    {
      // Decodes the zero-terminated UTF-8 name back into a string for a lookup by exact name.
      return GetFieldAnsi(rtthndl, Marshal.PtrToStringUTF8((IntPtr)utf8Name));
    }

    public static nuint GetFieldInfo(nuint rthndl, int index)
    {
      // Desktop: the instance fields in their declaration order.
      Type type = GetTypeFromHandle(rthndl);
      if (type == null)
      {
        return 0;
      }
      System.Reflection.FieldInfo[] fields = type.GetFields(InstanceFields);
      // An index outside 0 to count-1 returns 0 instead of throwing.
      return index < 0 || index >= fields.Length ? 0 : (nuint)fields[index].FieldHandle.Value;
    }

    /// <summary>
    /// Desktop: the fields a type handle lists are the type's instance fields.
    /// </summary>
    private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static int GetSize(nuint rtihndl)
    {
      Type type = GetTypeFromHandle(rtihndl);
      if (type == null)
      {
        return 0;
      }
      // A reference type takes one pointer, which is 8 bytes in a 64-bit process.
      if (!type.IsValueType)
      {
        return IntPtr.Size;
      }
      // Closes Unsafe.SizeOf over the type by reflection, which gives the managed size with
      // padding: a struct holding one byte and one int measures 8 under the default sequential
      // layout.
      MethodInfo sizeOf = typeof(Unsafe).GetMethod(nameof(Unsafe.SizeOf)).MakeGenericMethod(type);
      return (int)sizeOf.Invoke(null, null);
    }
  }
}

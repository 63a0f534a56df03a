using System;
using System.Text;

namespace Eclr
{
  /// <summary>
  /// Lookups between Type objects, type handles, names and fields.
  /// </summary>
  public static class TypeInfo
  {
    public static Type GetTypeFromHandle(nuint rtthandle)
    {
      return null;
    }

    [Managed]
    public unsafe static nuint GetHandleFromType(Type type)
    {
      // Throws ArgumentNullException when type is null, before the handle is read.
      if (type == null)
      {
        Environment.ThrowArgumentNullException();
      }
      RuntimeTypeHandle rth = type.TypeHandle;
      // Wraps the runtime type handle pointer as an nuint.
      nuint handle = new UIntPtr(rth.Value.ToPointer());
      return handle;
    }

    public static ushort GetType(nuint rtihndl)
    {
      return 0;
    }

    [Managed]
    public static ushort GetTypeCode(nuint rtihndl)
    {
      return GetType(rtihndl);
    }

    [Managed]
    public unsafe static nuint GetType(byte* typeName)
    {
      // Resolves the name in the current app domain.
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
      return null;
    }

    public unsafe static byte* GetNameSpace(nuint rtihndl)
    {
      return null;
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
      return 0;
    }

    [Managed]
    public unsafe static nuint GetField(nuint rtthndl, string name)
    {
      // Encodes the name as UTF-8. GetBytes does not add a terminator, and the buffer is pinned
      // only for the duration of the call.
      byte[] buffer = Encoding.UTF8.GetBytes(name);
      fixed (byte* pName = buffer)
      {
        return GetField(rtthndl, pName);
      }
    }

    public static nuint GetFieldAnsi(nuint rtthndl, string ansiName)
    {
      return new UIntPtr(0);
    }

    public static unsafe nuint GetField(nuint rtthndl, byte* utf8Name)
    {
      return new UIntPtr(0);
    }

    public static nuint GetFieldInfo(nuint rthndl, int index)
    {
      return new UIntPtr(0);
    }

    public static int GetSize(nuint rtihndl)
    {
      return 0;
    }
  }
}

using System;

namespace Eclr
{
  /// <summary>
  /// Queries on a field handle (rfihndl or rfhndl).
  /// </summary>
  public static class FieldInfo
  {
    public static nuint GetTypeInfo(nuint rfihndl)
    {
      return new UIntPtr(0);
    }

    public static int GetOffset(nuint rfihndl)
    {
      return 0;
    }

    public unsafe static byte* GetName(nuint rfihndl)
    {
      return null;
    }

    public static bool HasAttributes(nuint rfihndl)
    {
      return false;
    }

    /// <summary>
    /// Calls the overload that takes an object and an out parameter, and discards the attribute id.
    /// </summary>
    [Managed]
    public static bool HasAttribute(nuint rfhndl, Type attrType)
    {
      int id;
      return HasAttribute(rfhndl, attrType, out id);
    }

    /// <summary>
    /// Sets attrId to 0 and returns false.
    /// </summary>
    internal static bool HasAttribute(nuint rfhndl, object attrType, out int attrId)
    {
      attrId = 0;
      return false;
    }

    public unsafe static bool HasAttribute(nuint rfhndl, byte* utf8Name, out int attrId)
    {
      attrId = 0;
      return false;
    }

    public static bool HasAttributeAnsi(nuint rfhndl, string name, out int attrId)
    {
      attrId = 0;
      return false;
    }

    /// <summary>
    /// Takes the attribute id and an argument index.
    /// </summary>
    public static int GetAttributeArg(nuint rfhndl, int attrId, int argId)
    {
      return 0;
    }

    public static bool IsOPC(nuint rfhndl)
    {
      return false;
    }

    public static bool IsRetain(nuint rfhndl)
    {
      return false;
    }

    public static bool IsStatic(nuint rfhndl)
    {
      return false;
    }

    public static bool IsLiteral(nuint rfhndl)
    {
      return false;
    }

    public static bool IsReadOnly(nuint rfhndl)
    {
      return false;
    }
  }
}

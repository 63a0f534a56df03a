/*
 * Answers field queries on the desktop by turning the numeric handle back into a reflection
 * FieldInfo; a zero handle makes every lookup return 0 or null. The field's type handle and name
 * go through TypeInfo, which supplies type handles and cached UTF-8 names. The attribute and
 * modifier queries give fixed answers here: false, 0 or no attribute.
 */
using System;
using System.Reflection.Emit;

namespace Eclr
{
  public static class FieldInfo
  {
    public static nuint GetTypeInfo(nuint rfihndl)
    {
      System.Reflection.FieldInfo field = GetField(rfihndl);
      return field == null ? 0 : TypeInfo.GetHandleFromType(field.FieldType);
    }

    public unsafe static int GetOffset(nuint rfihndl)
    {
      System.Reflection.FieldInfo field = GetField(rfihndl);
      if (field == null)
      {
        return 0;
      }
      // Desktop: the offset in memory, as the field address minus the struct address (ldflda),
      // which also holds for bool and char fields, where Marshal.OffsetOf gives the marshalled
      // layout instead.
      DynamicMethod offsetOf = new DynamicMethod("OffsetOf", typeof(nint), new Type[] { typeof(nint) }, typeof(FieldInfo).Module, true);
      ILGenerator il = offsetOf.GetILGenerator();
      il.Emit(OpCodes.Ldarg_0);
      il.Emit(OpCodes.Ldflda, field);
      il.Emit(OpCodes.Ldarg_0);
      il.Emit(OpCodes.Sub);
      il.Emit(OpCodes.Ret);
      // The buffer is pinned below so that its address stays fixed while the emitted code computes
      // the difference.
      byte[] data = new byte[TypeInfo.GetSize(TypeInfo.GetHandleFromType(field.DeclaringType))];
      fixed (byte* pData = data)
      {
        return (int)(nint)offsetOf.Invoke(null, new object[] { (nint)pData });
      }
    }

    public unsafe static byte* GetName(nuint rfihndl)
    {
      System.Reflection.FieldInfo field = GetField(rfihndl);
      // The pointer comes from TypeInfo's name cache and must not be freed.
      return field == null ? null : TypeInfo.GetAnsi(field.Name);
    }

    /// <summary>
    /// Desktop: the handle is a .NET RuntimeFieldHandle (see TypeInfo.GetFieldInfo).
    /// </summary>
    private static System.Reflection.FieldInfo GetField(nuint rfihndl)
    {
      if (rfihndl == 0)
      {
        return null;
      }
      return System.Reflection.FieldInfo.GetFieldFromHandle(RuntimeFieldHandle.FromIntPtr((IntPtr)rfihndl));
    }

    /// <summary>
    /// Every attribute and modifier query from here on reports no attribute and no flag.
    /// </summary>
    public static bool HasAttributes(nuint rfihndl)
    {
      return false;
    }

    [Managed]
    public static bool HasAttribute(nuint rfhndl, Type attrType)
    {
      int id;
      return HasAttribute(rfhndl, attrType, out id);
    }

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

using System;
using System.Reflection;

namespace Eclr.Pcos
{
  /// <summary>
  /// IEC properties of a type given by its runtime handle. On the desktop an IEC array is a struct
  /// marked [Array] with its [ArrayDimension(dim, lower, upper)], whose element lies at offset 0;
  /// an IEC string is a struct marked [String(n)] or one of the IecString types.
  /// </summary>
  public static class TypeInfo
  {
    public static bool IsIecArray(nuint typeHandle)
    {
      Type type = Eclr.TypeInfo.GetTypeFromHandle(typeHandle);
      return type != null && type.IsValueType && GetAttribute(type, "ArrayDimensionAttribute") != null;
    }

    public static bool IsIecString(nuint typeHandle)
    {
      Type type = Eclr.TypeInfo.GetTypeFromHandle(typeHandle);
      return type != null && type.IsValueType &&
             (GetAttribute(type, "StringAttribute") != null || type.Name.StartsWith("IecString"));
    }

    public static bool IsArray(nuint typeHandle)
    {
      Type type = Eclr.TypeInfo.GetTypeFromHandle(typeHandle);
      return type != null && (type.IsArray || IsIecArray(typeHandle));
    }

    /// <summary>
    /// Gives the element type, the number of elements and the lower bound of an IEC array.
    /// </summary>
    public static bool GetIecArrayProperty(nuint arrType, out nuint elemType, out int elemCount, out int lowerBound)
    {
      elemType = 0;
      elemCount = 0;
      lowerBound = 0;
      if (!IsIecArray(arrType))
      {
        return false;
      }
      Type type = Eclr.TypeInfo.GetTypeFromHandle(arrType);
      CustomAttributeData dimension = GetAttribute(type, "ArrayDimensionAttribute");
      lowerBound = (int)dimension.ConstructorArguments[1].Value;
      elemCount = (int)dimension.ConstructorArguments[2].Value - lowerBound + 1;
      System.Reflection.FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (fields.Length > 0)
      {
        elemType = Eclr.TypeInfo.GetHandleFromType(fields[0].FieldType);
      }
      return true;
    }

    private static CustomAttributeData GetAttribute(Type type, string name)
    {
      foreach (CustomAttributeData attribute in type.GetCustomAttributesData())
      {
        if (attribute.AttributeType.Name == name)
        {
          return attribute;
        }
      }
      return null;
    }
  }
}

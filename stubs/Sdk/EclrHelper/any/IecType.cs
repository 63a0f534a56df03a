// Part of the stand-in for the embedded CLR SDK's EclrHelper library: the IEC type behind a
// runtime type handle, as the embedded CLR lays it out, read through Eclr's type information
// (003: on the desktop the handle is a .NET RuntimeTypeHandle, an IEC STRING is a struct marked
// [String(n)] or one of the IecString types, and an IEC ARRAY is an explicit-size struct marked
// [ArrayDimension(dim, lower, upper)] whose first element lies at offset 0).
using System;
using System.Reflection;

namespace EclrHelper.any
{
    /// <summary>
    /// Layout of IEC types given by their runtime type handle
    /// </summary>
    internal static class IecType
    {
        /// <summary>
        /// The type behind the handle, or null for none
        /// </summary>
        internal static Type FromHandle(nuint handle)
        {
            return Eclr.TypeInfo.GetTypeFromHandle(handle);
        }

        internal static bool IsString(Type type)
        {
            return type != null && Eclr.Pcos.TypeInfo.IsIecString(Eclr.TypeInfo.GetHandleFromType(type));
        }

        /// <summary>
        /// True for an IEC ARRAY, with its element type, number of elements and element size
        /// </summary>
        internal static bool IsArray(Type type, out Type elementType, out int count, out int elementSize)
        {
            elementType = null;
            count = 0;
            elementSize = 0;
            nuint elementHandle;
            int lowerBound;
            if (type == null || !Eclr.Pcos.TypeInfo.GetIecArrayProperty(Eclr.TypeInfo.GetHandleFromType(type), out elementHandle, out count, out lowerBound))
            {
                return false;
            }
            elementType = Eclr.TypeInfo.GetTypeFromHandle(elementHandle);
            elementSize = SizeOf(type) / count;
            return true;
        }

        /// <summary>
        /// True for a structure: a value type that is neither elementary nor an IEC string or array
        /// </summary>
        internal static bool IsStructure(Type type)
        {
            Type elementType;
            int count, elementSize;
            return type != null && type.IsValueType && !type.IsPrimitive && !type.IsEnum && !IsString(type) && !IsArray(type, out elementType, out count, out elementSize);
        }

        /// <summary>
        /// The public instance fields in declaration order
        /// </summary>
        internal static FieldInfo[] GetFields(Type type)
        {
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            Array.Sort(fields, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
            return fields;
        }

        internal static int SizeOf(Type type)
        {
            return Eclr.TypeInfo.GetSize(Eclr.TypeInfo.GetHandleFromType(type));
        }

        /// <summary>
        /// Offset of the field in memory
        /// </summary>
        internal static int OffsetOf(FieldInfo field)
        {
            return Eclr.FieldInfo.GetOffset((nuint)field.FieldHandle.Value);
        }
    }
}

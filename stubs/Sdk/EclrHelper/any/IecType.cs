// Part of the stand-in for the embedded CLR SDK's EclrHelper library: the IEC type behind a
// runtime type handle, as the embedded CLR lays it out. On the desktop the handle is a .NET
// RuntimeTypeHandle, an IEC STRING is a struct marked [String(n)] or one of the IecString types
// (header, then the characters in place), and an IEC ARRAY is an explicit-size struct marked
// [ArrayDimension(dim, lower, upper)] whose first element lies at offset 0.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace EclrHelper.any
{
    /// <summary>
    /// Layout of IEC types given by their runtime type handle
    /// </summary>
    internal static class IecType
    {
        private static readonly Dictionary<FieldInfo, int> offsets = new Dictionary<FieldInfo, int>();

        /// <summary>
        /// The type behind the handle, or null for none
        /// </summary>
        internal static Type FromHandle(nuint handle)
        {
            return handle == 0 ? null : Type.GetTypeFromHandle(RuntimeTypeHandle.FromIntPtr((IntPtr)handle));
        }

        internal static bool IsString(Type type)
        {
            return type != null && type.IsValueType && (GetAttribute(type, "StringAttribute") != null || type.Name.StartsWith("IecString"));
        }

        /// <summary>
        /// True for an IEC ARRAY, with its element type, number of elements and element size
        /// </summary>
        internal static bool IsArray(Type type, out Type elementType, out int count, out int elementSize)
        {
            elementType = null;
            count = 0;
            elementSize = 0;
            CustomAttributeData dimension = type == null || !type.IsValueType ? null : GetAttribute(type, "ArrayDimensionAttribute");
            if (dimension == null)
            {
                return false;
            }
            count = (int)dimension.ConstructorArguments[2].Value - (int)dimension.ConstructorArguments[1].Value + 1;
            elementType = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0].FieldType;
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
            return (int)typeof(Unsafe).GetMethod(nameof(Unsafe.SizeOf)).MakeGenericMethod(type).Invoke(null, null);
        }

        /// <summary>
        /// Offset of the field in memory (the field's address minus the struct's, as ldflda gives
        /// it; Marshal.OffsetOf would give the marshalled layout)
        /// </summary>
        internal static unsafe int OffsetOf(FieldInfo field)
        {
            lock (offsets)
            {
                int offset;
                if (!offsets.TryGetValue(field, out offset))
                {
                    DynamicMethod offsetOf = new DynamicMethod("OffsetOf", typeof(nint), new Type[] { typeof(nint) }, typeof(IecType).Module, true);
                    ILGenerator il = offsetOf.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldflda, field);
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Sub);
                    il.Emit(OpCodes.Ret);
                    byte[] data = new byte[SizeOf(field.DeclaringType)];
                    fixed (byte* pData = data)
                    {
                        offset = (int)(nint)offsetOf.Invoke(null, new object[] { (nint)pData });
                    }
                    offsets[field] = offset;
                }
                return offset;
            }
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

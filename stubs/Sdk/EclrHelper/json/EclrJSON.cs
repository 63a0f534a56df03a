// Stand-in for the embedded CLR SDK's EclrHelper.json.EclrJSON: the mapping between a JSON object
// and the IEC structure behind an ANY. Each public field of the structure is the JSON member of
// the same name: BOOL as true/false, the integer and floating point types as numbers, an IEC
// STRING as a string, an IEC ARRAY as an array and a nested structure as an object (see IecType
// for how they are laid out).
using System;
using System.Globalization;
using System.Iec61131Lib;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using EclrHelper.any;

namespace EclrHelper.json
{
    /// <summary>
    /// JSON object to IEC structure and back
    /// </summary>
    public static class EclrJSON
    {
        /// <summary>
        /// Writes the members of obj into the matching fields of the structure behind target.
        /// Members without a field and fields without a member (or with null) are left alone;
        /// a value that does not fit its field throws an EclrJsonException (768). Numbers and
        /// bools are also taken from strings.
        /// </summary>
        public static unsafe void WriteJsonObjectToAnyStruct(ref Any target, ref JSONObject obj)
        {
            Type type = IecType.FromHandle(target.pRuntimeTypeHandle);
            if (!IecType.IsStructure(type))
            {
                throw new EclrJsonException("The result variable is no structure", EclrJsonException.ParameterTooSmall);
            }
            WriteStructure(type, (byte*)target.pValue, obj.Node);
        }

        /// <summary>
        /// Builds obj from the structure behind src; with valueAsString every value is printed as
        /// a string, with boolAsNum a BOOL as 1 or 0
        /// </summary>
        public static unsafe void GetJsonObjectFromAnyStruct(ref Any src, ref JSONObject obj, bool valueAsString, bool boolAsNum)
        {
            Type type = IecType.FromHandle(src.pRuntimeTypeHandle);
            if (!IecType.IsStructure(type))
            {
                throw new EclrJsonException("The input variable is no structure", EclrJsonException.ParameterTooSmall);
            }
            obj = new JSONObject(ReadStructure(type, (byte*)src.pValue, valueAsString, boolAsNum));
        }

        private static unsafe JsonObject ReadStructure(Type type, byte* data, bool valueAsString, bool boolAsNum)
        {
            JsonObject obj = new JsonObject();
            foreach (FieldInfo field in IecType.GetFields(type))
            {
                obj[field.Name] = Read(field.FieldType, data + IecType.OffsetOf(field), field.Name, valueAsString, boolAsNum);
            }
            return obj;
        }

        private static unsafe JsonNode Read(Type type, byte* data, string name, bool valueAsString, bool boolAsNum)
        {
            if (IecType.IsString(type))
            {
                return JsonValue.Create(((IecStringEx*)data)->ToString());
            }
            Type elementType;
            int count, elementSize;
            if (IecType.IsArray(type, out elementType, out count, out elementSize))
            {
                JsonArray array = new JsonArray();
                for (int i = 0; i < count; i++)
                {
                    array.Add(Read(elementType, data + i * elementSize, name, valueAsString, boolAsNum));
                }
                return array;
            }
            if (IecType.IsStructure(type))
            {
                return ReadStructure(type, data, valueAsString, boolAsNum);
            }
            object value;
            switch (Type.GetTypeCode(type.IsEnum ? Enum.GetUnderlyingType(type) : type))
            {
                case TypeCode.Boolean:
                    value = boolAsNum ? (object)(*(bool*)data ? 1 : 0) : *(bool*)data;
                    break;
                case TypeCode.SByte: value = *(sbyte*)data; break;
                case TypeCode.Byte: value = *(byte*)data; break;
                case TypeCode.Int16: value = *(short*)data; break;
                case TypeCode.UInt16: value = *(ushort*)data; break;
                case TypeCode.Int32: value = *(int*)data; break;
                case TypeCode.UInt32: value = *(uint*)data; break;
                case TypeCode.Int64: value = *(long*)data; break;
                case TypeCode.UInt64: value = *(ulong*)data; break;
                case TypeCode.Single: value = *(float*)data; break;
                case TypeCode.Double: value = *(double*)data; break;
                default:
                    throw new EclrJsonException("The type of '" + name + "' has no JSON form", EclrJsonException.ValueMismatch);
            }
            if (valueAsString)
            {
                return JsonValue.Create(value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return JsonSerializer.SerializeToNode(value);
        }

        private static unsafe void WriteStructure(Type type, byte* data, JsonObject obj)
        {
            foreach (FieldInfo field in IecType.GetFields(type))
            {
                JsonNode node;
                if (obj.TryGetPropertyValue(field.Name, out node))
                {
                    Write(field.FieldType, data + IecType.OffsetOf(field), node, field.Name);
                }
            }
        }

        private static unsafe void Write(Type type, byte* data, JsonNode node, string name)
        {
            if (node == null)
            {
                return;
            }
            string text = node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (IecType.IsString(type))
            {
                ((IecStringEx*)data)->Init(text);
                return;
            }
            Type elementType;
            int count, elementSize;
            if (IecType.IsArray(type, out elementType, out count, out elementSize))
            {
                JsonArray array = node as JsonArray;
                if (array == null || array.Count > count)
                {
                    throw Mismatch(name);
                }
                for (int i = 0; i < array.Count; i++)
                {
                    Write(elementType, data + i * elementSize, array[i], name);
                }
                return;
            }
            if (IecType.IsStructure(type))
            {
                JsonObject obj = node as JsonObject;
                if (obj == null)
                {
                    throw Mismatch(name);
                }
                WriteStructure(type, data, obj);
                return;
            }
            try
            {
                bool flag;
                switch (Type.GetTypeCode(type.IsEnum ? Enum.GetUnderlyingType(type) : type))
                {
                    case TypeCode.Boolean:
                        *(bool*)data = bool.TryParse(text, out flag) ? flag : long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture) != 0;
                        break;
                    case TypeCode.SByte: *(sbyte*)data = sbyte.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
                    case TypeCode.Byte: *(byte*)data = byte.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
                    case TypeCode.Int16: *(short*)data = short.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
                    case TypeCode.UInt16: *(ushort*)data = ushort.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
                    case TypeCode.Int32: *(int*)data = int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
                    case TypeCode.UInt32: *(uint*)data = uint.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
                    case TypeCode.Int64: *(long*)data = long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
                    case TypeCode.UInt64: *(ulong*)data = ulong.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
                    case TypeCode.Single: *(float*)data = float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture); break;
                    case TypeCode.Double: *(double*)data = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture); break;
                    default:
                        throw Mismatch(name);
                }
            }
            catch (FormatException)
            {
                throw Mismatch(name);
            }
            catch (OverflowException)
            {
                throw Mismatch(name);
            }
        }

        private static EclrJsonException Mismatch(string name)
        {
            return new EclrJsonException("The value of '" + name + "' does not match its type", EclrJsonException.ValueMismatch);
        }
    }
}

/*
 * Looks up fields of a struct variable by name or by position. Both lookups get a field handle
 * from the type information. The shared private TryGetValue then takes the field's type handle and
 * offset and builds a SymbolAccess at the struct's address plus that offset. A zero handle at
 * either step means the field does not exist.
 */
using PLCnextBase.Commons.Util;

using Eclr;

using System;

namespace PLCnextBase.Internals
{
    public class SymbolStructureAccess
    {
        private SymbolAccess variable;

        /// <summary>
        /// Queried from the type information on every read, not cached.
        /// </summary>
        public int Count { get { return TypeInfo.GetFieldAmount(variable.Type); } }

        public SymbolAccess this[string name]
        {
            get
            {
                if (TryGetValue(name, out SymbolAccess value))
                {
                    return value;
                }
                else
                {
                    throw new Exception("Field " + name + " does not exist");
                }
            }
        }

        /// <summary>
        /// Index and name lookups throw a plain Exception for a missing field, while the
        /// TryGetValue overloads return false instead.
        /// </summary>
        public SymbolAccess this[int index]
        {
            get
            {
                if (TryGetValue(index, out SymbolAccess value))
                {
                    return value;
                }
                else
                {
                    throw new Exception("Field index " + index.ToString() + " does not exist");
                }
            }
        }

        internal SymbolStructureAccess(SymbolAccess variable)
        {
            this.variable = variable;
        }

        public bool ContainsKey(string name)
        {
            return 0 != TypeInfo.GetField(variable.Type, name);
        }

        public bool TryGetValue(string name, out SymbolAccess value)
        {
            nuint fieldHnd = TypeInfo.GetField(variable.Type, name);
            return TryGetValue(fieldHnd, out value);
        }

        public bool TryGetValue(int index, out SymbolAccess value)
        {
            nuint fieldHnd = TypeInfo.GetFieldInfo(variable.Type, index);
            return TryGetValue(fieldHnd, out value);
        }

        /// <summary>
        /// The address comes from variable.Data, so the parent's cache is refreshed first; the new
        /// SymbolAccess then resolves its own symbol path from that address.
        /// </summary>
        private bool TryGetValue(nuint fieldHnd, out SymbolAccess value)
        {
            nuint typeHnd = UIntPtr.Zero;

            if (0 != fieldHnd)
            {
                typeHnd = FieldInfo.GetTypeInfo(fieldHnd);
            }

            if (0 != fieldHnd && 0 != typeHnd)
            {
                uint offset = (uint)FieldInfo.GetOffset(fieldHnd);
                nuint data = PointerUtils.Add(variable.Data, offset);
                uint size = (uint)TypeInfo.GetSize(typeHnd);

                value = new SymbolAccess(data, typeHnd);
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }
    }
}

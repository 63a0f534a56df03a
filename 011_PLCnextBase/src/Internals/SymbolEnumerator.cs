/*
 * Counts from 0 up to one less than the number of array elements or struct fields of the parent,
 * read once at construction. Any other symbol yields nothing, because length stays 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PLCnextBase.Internals
{
    public class SymbolEnumerator : IEnumerator<uint>
    {
        public uint position = 0;
        SymbolAccess Parent;
        int length;

        public uint Current { get; private set; }

        object IEnumerator.Current { get { return Current; } }

        public SymbolEnumerator(SymbolAccess parent)
        {
            this.Parent = parent;

            if (Parent.IsArray)
            {
                Eclr.Pcos.TypeInfo.GetIecArrayProperty(Parent.Type, out nuint typeHandle, out length, out int startIndex);
            }
            else if (Parent.IsStruct)
            {
                length = Eclr.TypeInfo.GetFieldAmount(Parent.Type);
            }

            Reset();
        }

        public void Dispose()
        {
            // empty
        }

        /// <summary>
        /// With length 2, the first two calls set Current to 0 and then 1 and return true; the
        /// third call sets it to 2 and returns false.
        /// </summary>
        public bool MoveNext()
        {
            if (position <= length)
            {
                Current = position++;
            }

            return (position <= length);
        }

        public void Reset()
        {
            position = 0;
        }
    }
}

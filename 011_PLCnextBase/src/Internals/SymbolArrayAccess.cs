/*
 * Indexes into an IEC array variable. The element type, count and lower bound are read once when
 * the wrapper is built. Each index lookup then becomes a SymbolAccess built from the array's
 * current start address plus the element's byte offset, with the element type handle.
 */
using PLCnextBase.Commons.Util;

using Eclr;

using System;

namespace PLCnextBase.Internals
{
    public class SymbolArrayAccess
    {
        private SymbolAccess variable;
        private nuint elementTypeHnd;
        private uint elementSize;

        public int LBound { get; private set; }
        public int UBound { get; private set; }
        public uint Count { get; private set; }

        public uint Size { get { return elementSize * Count; } }
        public uint ElementSize { get { return elementSize; } }

        public nuint Type { get { return elementTypeHnd; } }
        public Eclr.TypeCode TypeCode { get { return (Eclr.TypeCode)TypeInfo.GetTypeCode(elementTypeHnd); } }

        /// <summary>
        /// An out-of-range index throws here, while TryGetValue reports it with false instead.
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
                    throw new IndexOutOfRangeException("Array index " + index.ToString() + " does not exist");
                }
            }
        }

        internal SymbolArrayAccess(SymbolAccess variable)
        {
            this.variable = variable;

            // store basic information
            Eclr.Pcos.TypeInfo.GetIecArrayProperty(variable.Type, out this.elementTypeHnd, out int count, out int lbound);
            LBound = lbound;
            // UBound is inclusive, so a count of 5 from lower bound 1 gives indexes 1 to 5.
            UBound = lbound + count - 1;
            Count = (uint)count;
            elementSize = (uint)TypeInfo.GetSize(this.elementTypeHnd);
        }

        public bool TryGetValue(int index, out SymbolAccess value)
        {
            if (LBound <= index && index <= UBound)
            {
                // Offsets count from LBound: with 4-byte elements and LBound 1, index 3 sits 8
                // bytes from the array start.
                uint offset = (uint)(elementSize * (index - LBound));
                nuint data = PointerUtils.Add(this.variable.Data, offset);
                value = new SymbolAccess(data, this.elementTypeHnd);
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

/*
 * Makes a symbol usable in foreach, yielding the indexes of its array elements or struct fields
 * through a fresh SymbolEnumerator for each enumeration.
 */
using System.Collections;
using System.Collections.Generic;

namespace PLCnextBase.Internals
{
    public class SymbolEnumerable : IEnumerable<uint>
    {
        SymbolAccess Root;

        public SymbolEnumerable(SymbolAccess root)
        {
            Root = root;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<uint> GetEnumerator()
        {
            return new SymbolEnumerator(Root);
        }
    }
}

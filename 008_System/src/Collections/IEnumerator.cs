/*
 * Untyped cursor contract: MoveNext advances, Current reads the element, Reset rewinds.
 */
namespace System.Collections {
    public interface IEnumerator {
        object Current { get; }
        bool MoveNext();
        void Reset();
    }
}

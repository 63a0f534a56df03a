/*
 * Untyped contract for producing an IEnumerator over a sequence.
 */
namespace System.Collections {
    public interface IEnumerable {
        IEnumerator GetEnumerator();
    }
}

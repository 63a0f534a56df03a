/*
 * Typed enumeration contract whose GetEnumerator hides the untyped IEnumerable version.
 */
namespace System.Collections.Generic {
    public interface IEnumerable<T> : IEnumerable {
        new IEnumerator<T> GetEnumerator();
    }
}

/*
 * Declares no members of its own; it joins IEnumerator and IDisposable.
 */
namespace System.Collections.Generic {
    public interface IEnumerator<T> : IDisposable, IEnumerator {
    }
}

/*
 * Contract pairing an equality test with a hash code for T.
 */
namespace System.Collections.Generic {
    public interface IEqualityComparer<T> {
        bool Equals(T x, T y);
        int GetHashCode(T obj);
    }
}

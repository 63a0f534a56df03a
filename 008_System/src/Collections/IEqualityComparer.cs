/*
 * Untyped contract pairing an equality test with a hash code.
 */
namespace System.Collections {
    public interface IEqualityComparer {
        bool Equals(object x, object y);
        int GetHashCode(object obj);
    }
}

/*
 * Untyped ordering contract; Comparer.Default implements it with null ordered first.
 */
namespace System.Collections {
    public interface IComparer {
        int Compare(object x, object y);
    }
}

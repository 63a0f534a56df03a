/*
 * Generic collection contract: read-only flag, adding, clearing, membership test and removal.
 */
namespace System.Collections.Generic {
    public interface ICollection<T> : IEnumerable<T> {
        bool IsReadOnly { get; }
        void Add(T item);
        void Clear();
        bool Contains(T item);
        bool Remove(T item);
    }
}

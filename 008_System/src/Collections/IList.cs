/*
 * Untyped index-based list contract over ICollection: element access, search, insertion and
 * removal by value or index.
 */
namespace System.Collections {
    public interface IList : ICollection {
        object this[int index] { get; set; }
        int Add(object value);
        void Clear();
        bool Contains(object value);
        int IndexOf(object value);
        void Insert(int index, object value);
        void Remove(object value);
        void RemoveAt(int index);
    }
}

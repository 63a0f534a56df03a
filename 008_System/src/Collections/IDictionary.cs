/*
 * Untyped key-to-value map contract extending ICollection with keyed access, adding, removing and
 * mutability flags.
 */
namespace System.Collections {
    public interface IDictionary : ICollection {
        object this[object key] { get; set; }
        ICollection Keys { get; }
        ICollection Values { get; }
        bool Contains(object key);
        void Add(object key, object value);
        /// <summary>
        /// Hides the inherited GetEnumerator so that entries come back with key and value.
        /// </summary>
        new IDictionaryEnumerator GetEnumerator();
        void Remove(object key);
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
    }
}

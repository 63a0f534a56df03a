namespace System.Collections.Generic {
    /// <summary>
    /// The runtime's dictionary view: a count, the key and value collections and an enumerator of
    /// DictionaryEntry values.
    /// </summary>
    public interface IDictionary<TKey, TValue> {
        int Count { get; }
        ICollection<TKey> Keys { get; }
        ICollection<TValue> Values { get; }
        IDictionaryEnumerator GetEnumerator();
    }
}

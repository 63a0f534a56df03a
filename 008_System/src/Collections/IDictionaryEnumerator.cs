/*
 * Enumerator that also exposes the current key, value and DictionaryEntry.
 */
namespace System.Collections {
    public interface IDictionaryEnumerator : IEnumerator {
        object Key { get; }
        object Value { get; }
        DictionaryEntry Entry { get; }
    }
}

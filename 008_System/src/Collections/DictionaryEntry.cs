namespace System.Collections {
    /// <summary>
    /// A key and its value, as handed out by an IDictionaryEnumerator.
    /// </summary>
    public struct DictionaryEntry {
        internal object m_key;
        internal object m_value;

        public DictionaryEntry(object key, object value) {
            m_key = key;
            m_value = value;
        }
    }
}

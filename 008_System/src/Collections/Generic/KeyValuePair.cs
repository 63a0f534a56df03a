/*
 * Pair of a key and a value that only the constructor writes; the properties read them back, and a
 * default instance holds default(TKey) and default(TValue).
 */
namespace System.Collections.Generic {
    public struct KeyValuePair<TKey, TValue> {
        private TKey key;
        private TValue value;

        public KeyValuePair(TKey key, TValue value) {
            this.key = key;
            this.value = value;
        }

        public TKey Key {
            get { return key; }
        }

        public TValue Value {
            get { return value; }
        }
    }
}

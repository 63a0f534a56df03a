namespace System.Collections {
    using System.Collections.Generic;

    /// <summary>
    /// Keys are hashed with GetHashCode and compared with Equals. Each bucket holds a chain of
    /// entries; the bucket array grows to the next prime when the count passes its length.
    /// </summary>
    public class Hashtable {
        private class Entry {
            internal object Key;
            internal object Value;
            internal Entry Next;
        }

        private Entry[] m_buckets = new Entry[HashUtil.GetNextPrime(11)];
        private int m_count;

        /// <summary>
        /// Returns null for a key that is not in the table. A null key throws.
        /// </summary>
        public object this[object key] {
            get {
                Entry entry = Find(key);
                return entry != null ? entry.Value : null;
            }
        }

        /// <summary>
        /// A null key or a key already in the table throws.
        /// </summary>
        public void Add(object key, object value) {
            if (Find(key) != null) AppDomain.ThrowArgumentException();
            if (m_count >= m_buckets.Length) Rehash(HashUtil.GetNextPrime(m_buckets.Length * 2));

            Entry entry = new Entry();
            entry.Key = key;
            entry.Value = value;
            int index = Bucket(key, m_buckets.Length);
            entry.Next = m_buckets[index];
            m_buckets[index] = entry;
            m_count++;
        }

        private Entry Find(object key) {
            if (key == null) AppDomain.ThrowArgumentNullException();
            for (Entry entry = m_buckets[Bucket(key, m_buckets.Length)]; entry != null; entry = entry.Next) {
                if (entry.Key.Equals(key)) return entry;
            }
            return null;
        }

        private void Rehash(int newSize) {
            Entry[] newBuckets = new Entry[newSize];
            for (int i = 0; i < m_buckets.Length; i++) {
                Entry entry = m_buckets[i];
                while (entry != null) {
                    Entry next = entry.Next;
                    int index = Bucket(entry.Key, newSize);
                    entry.Next = newBuckets[index];
                    newBuckets[index] = entry;
                    entry = next;
                }
            }
            m_buckets = newBuckets;
        }

        private static int Bucket(object key, int length) {
            // The sign bit is masked off so the remainder is a valid index.
            return (key.GetHashCode() & 0x7FFFFFFF) % length;
        }
    }
}

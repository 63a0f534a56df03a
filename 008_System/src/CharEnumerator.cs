namespace System {
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Walks the characters of a string. Current is valid only between a successful MoveNext and
    /// the end.
    /// </summary>
    public sealed class CharEnumerator : IEnumerator<char> {
        private String m_str;
        private int m_index;

        internal CharEnumerator(String str) {
            m_str = str;
            m_index = -1;
        }

        public char Current {
            get {
                if (m_index < 0 || m_index >= m_str.Length) AppDomain.ThrowInvalidOperationException();
                return m_str[m_index];
            }
        }

        object IEnumerator.Current {
            get { return Current; }
        }

        public bool MoveNext() {
            if (m_index < m_str.Length) m_index++;
            return m_index < m_str.Length;
        }

        public void Reset() {
            m_index = -1;
        }

        public void Dispose() {
        }
    }
}

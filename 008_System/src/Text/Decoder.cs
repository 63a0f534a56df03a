namespace System.Text {
    public abstract class Decoder {
        private string m_replacement;

        /// <summary>
        /// replacement is written for input the encoding cannot decode; null means the encoding
        /// uses its own.
        /// </summary>
        internal Decoder(Encoding encoding, string replacement) {
            if (encoding == null) {
                throw new ArgumentNullException();
            }
            m_replacement = replacement;
        }

        internal bool HasReplacementString {
            get { return m_replacement != null; }
        }

        internal string ReplacementString {
            get { return m_replacement; }
        }
    }
}

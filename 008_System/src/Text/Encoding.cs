namespace System.Text {
    /// <summary>
    /// Base of the encodings. The conversions work on raw buffers; a null output buffer with a
    /// zero length only counts.
    /// </summary>
    public abstract class Encoding {
        /// <summary>
        /// This is one shared zero-length array; GetPreamble returns this same instance on every
        /// call.
        /// </summary>
        internal static readonly byte[] s_emptyByteArray = new byte[0];
        private static Encoding s_utf8;
        internal int m_codePage;

        protected Encoding(int codePage) {
            m_codePage = codePage;
        }

        /// <summary>
        /// A shared UTF-8 encoding without preamble that replaces invalid input.
        /// </summary>
        public static Encoding UTF8 {
            get {
                // The instance is created on first use and then reused.
                if (s_utf8 == null) s_utf8 = new UTF8Encoding();
                return s_utf8;
            }
        }

        public virtual bool IsSingleByte {
            get { return false; }
        }

        public abstract int GetMaxByteCount(int charCount);

        public abstract int GetMaxCharCount(int byteCount);

        public abstract Encoder GetEncoder();

        public abstract Decoder GetDecoder();

        public abstract object Clone();

        public virtual byte[] GetPreamble() {
            return s_emptyByteArray;
        }

        internal abstract unsafe int GetBytes(char* chars, int charCount, byte* bytes, int byteCount, Encoder encoder);

        internal abstract unsafe int GetByteCount(char* chars, int index, int count, Encoder encoder);

        internal abstract unsafe int GetChars(byte* bytes, int byteCount, char* chars, int charCount, Decoder decoder);

        internal abstract unsafe int GetCharCount(byte* bytes, int index, int count, Decoder decoder);

        public unsafe byte[] GetBytes(string s) {
            // The null check comes before s.begin() and s.Length read the string.
            if (s == null) AppDomain.ThrowArgumentNullException();
            char* chars = s.begin();
            // The encoder is null, so no state carries over between calls and each string converts
            // on its own.
            int byteCount = GetByteCount(chars, 0, s.Length, null);
            byte[] bytes = new byte[byteCount];
            // An empty string gives byteCount 0. fixed is skipped because it yields a null pointer
            // for a zero-length array, and the empty array is returned.
            if (byteCount > 0) {
                fixed (byte* pBytes = bytes) {
                    GetBytes(chars, s.Length, pBytes, byteCount, null);
                }
            }
            return bytes;
        }

        public unsafe int GetCharCount(byte* bytes, int count) {
            // The count always starts at index 0 and uses no decoder state.
            return GetCharCount(bytes, 0, count, null);
        }

        public unsafe int GetChars(byte* bytes, int byteCount, char* chars, int charCount) {
            return GetChars(bytes, byteCount, chars, charCount, null);
        }
    }
}

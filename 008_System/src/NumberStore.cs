namespace System {
    internal static class NumberStore {
        /// <summary>
        /// 80 characters of stack space.
        /// </summary>
        internal unsafe struct CharBuffer80 {
            fixed char m_buffer[80];
        }
    }
}

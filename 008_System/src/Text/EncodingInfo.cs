namespace System.Text {
    /// <summary>
    /// The code page and names of an encoding.
    /// </summary>
    public sealed class EncodingInfo {
        internal int m_codePage;
        internal string m_name;
        internal string m_displayName;

        internal EncodingInfo(int codePage, string name, string displayName) {
            m_codePage = codePage;
            m_name = name;
            m_displayName = displayName;
        }
    }
}

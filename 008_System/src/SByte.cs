namespace System {
    public struct SByte {
        private sbyte m_value;
    }
}

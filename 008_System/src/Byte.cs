/*
 * A struct wrapping one byte field, with no further members.
 */
namespace System {
    public struct Byte {
        private byte m_value;
    }
}

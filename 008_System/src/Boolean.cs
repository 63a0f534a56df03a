/*
 * A struct wrapping one bool field, with no further members.
 */
namespace System {
    public struct Boolean {
        private bool m_value;
    }
}

namespace System {
    // Fixed-size blocks that String and GCInternal place on the stack (or in one shared box) and
    // reinterpret as arrays of their own records.

    /// <summary>
    /// 500 UInt16 values (1000 bytes).
    /// </summary>
    internal unsafe struct UShortBuffer500 {
        fixed ushort m_buffer[500];
    }

    /// <summary>
    /// 256 UInt16 values (512 bytes).
    /// </summary>
    internal unsafe struct UShortBuffer256 {
        fixed ushort m_buffer[256];
    }

    /// <summary>
    /// 250 characters (500 bytes).
    /// </summary>
    internal unsafe struct StringBuffer250 {
        fixed char m_buffer[250];
    }

    /// <summary>
    /// 40 zeroed bytes: the shared box that stands for a null of a small nullable type.
    /// </summary>
    internal unsafe struct NullBuffer {
        fixed byte m_buffer[40];
    }
}

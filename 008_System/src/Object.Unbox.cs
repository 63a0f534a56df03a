namespace System {
    public partial class Object {
        /// <summary>
        /// The address of a boxed value: right after the type handle, and 4 bytes further for
        /// values with stricter alignment than a pointer (as GCInternal.BoxNullable lays them out).
        /// </summary>
        internal unsafe void* Unbox() {
            fixed (void** o = &m_rttHandle) {
                byte* p = (byte*)(o + 1);
                if (TypeInternal.GetAlignment(m_rttHandle) > sizeof(void*)) p += 4;
                return p;
            }
        }
    }
}

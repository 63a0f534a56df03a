namespace System.Threading {
    public abstract partial class WaitHandle {
        /// <summary>
        /// 64 pointer slots on the stack for the native handles of WaitAll and WaitAny.
        /// </summary>
        internal unsafe struct IntPtrBuffer64 {
            fixed long m_buffer[64];
        }
    }
}

using Eclr.Internal;

namespace System {
    /// <summary>
    /// Exception stack natives of the VM.
    /// </summary>
    [Native]
    internal static class ExceptionInternal {
        /// <summary>
        /// The recorded stack of the exception, allocated in the given GC heap, or null.
        /// </summary>
        internal static unsafe void* GetExceptionStack(Exception exception, void* pGcHeap) {
            return null;
        }

        /// <summary>
        /// The method info of frame i of the stack and its IL offset, or null past the last frame.
        /// </summary>
        internal static unsafe void* GetMethodInfo(void* pExceptionStack, int i, ref int offset, void* pGcHeap) {
            return null;
        }
    }
}

using Eclr.Internal;

namespace System {
    /// <summary>
    /// Method info natives of the VM.
    /// </summary>
    [Native]
    internal static class MethodInfoInternal {
        internal static unsafe bool IsStatic(void* pMethodInfo) {
            return false;
        }

        internal static unsafe bool IsVirtual(void* pMethodInfo) {
            return false;
        }

        /// <summary>
        /// The method name's bytes and length; isAscii tells whether they are single-byte text
        /// rather than UTF-8.
        /// </summary>
        internal static unsafe byte* GetName(void* pMethodInfo, ref int length, ref bool isAscii) {
            return null;
        }

        /// <summary>
        /// The type info of the declaring type.
        /// </summary>
        internal static unsafe void* GetTypeInfo(void* pMethodInfo) {
            return null;
        }
    }
}

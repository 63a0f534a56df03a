using Eclr.Internal;

namespace System {
    /// <summary>
    /// Field info natives of the VM.
    /// </summary>
    [Native]
    internal static class FieldInfoInternal {
        /// <summary>
        /// Reads the value of a literal (const) field; false for any other field.
        /// </summary>
        internal static unsafe bool GetLiteral(void* pFieldInfo, ref long value) {
            return false;
        }

        /// <summary>
        /// The field name's bytes and length; isAscii tells whether they are single-byte text
        /// rather than UTF-8.
        /// </summary>
        internal static unsafe byte* GetName(void* pFieldInfo, ref int length, ref bool isAscii) {
            return null;
        }

        /// <summary>
        /// The initialization data of a field that holds an array initializer.
        /// </summary>
        internal static unsafe void* GetInitData(void* pFieldInfo) {
            return null;
        }
    }
}

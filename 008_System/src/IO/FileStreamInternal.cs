using Eclr.Internal;

namespace System.IO {
    /// <summary>
    /// File system natives of the VM.
    /// </summary>
    [Native]
    internal static class FileStreamInternal {
        /// <summary>
        /// Length of the current directory path in characters, or 0 or less when it cannot be
        /// read.
        /// </summary>
        internal static int GetCurrentDirectoryLength() {
            return 0;
        }

        /// <summary>
        /// Writes the current directory into the characters of buffer, which has the length
        /// GetCurrentDirectoryLength reported, and returns the number of characters written.
        /// </summary>
        internal static int GetCurrentDirectory(string buffer) {
            return 0;
        }
    }
}

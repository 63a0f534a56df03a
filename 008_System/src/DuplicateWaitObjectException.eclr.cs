/*
 * Declares an ArgumentException subtype with a parameterless constructor and one that forwards a
 * message and inner exception.
 */
using System;

namespace System {
    public class DuplicateWaitObjectException : ArgumentException {

        public DuplicateWaitObjectException() {
        }

        public DuplicateWaitObjectException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}

/*
 * Derives from MemberAccessException and adds nothing. Its three constructors forward nothing, a
 * message, or a message with an inner exception.
 */
using System;

namespace System {
    public class MethodAccessException : MemberAccessException {

        public MethodAccessException() {
        }
        
        public MethodAccessException(string message) : base(message) {
        }

        public MethodAccessException(string message, Exception inner)
            : base(message, inner) {
        }
    } // End of MethodAccessException
}

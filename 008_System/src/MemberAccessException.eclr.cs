/*
 * Derives from SystemException and is the base for the access and missing-member exceptions here.
 * Its constructors forward nothing, a message, or a message with an inner exception.
 */
using System;

namespace System {
    public class MemberAccessException : SystemException {

        public MemberAccessException() {
        }

        public MemberAccessException(string message)
            : base(message) {
        }

        public MemberAccessException(string message, Exception inner)
            : base(message, inner) {
        }
    } // End of MemberAccessException
}

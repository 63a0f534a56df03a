/*
 * Derives from MissingMemberException but forwards only the message-based constructors, so it
 * never sets the class and member names that change Message.
 */
using System;

namespace System {
    public class MissingFieldException : MissingMemberException {
        public MissingFieldException() {
        }

        public MissingFieldException(string message) : base(message) {
        }

        public MissingFieldException(string message, Exception inner) : base(message, inner) {
        }
    }
}

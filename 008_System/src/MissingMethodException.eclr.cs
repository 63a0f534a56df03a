/*
 * Derives from MissingMemberException. Only its two-string constructor passes a class and method
 * name, and that makes the inherited Message read as ClassName.MethodName() instead of a given
 * message.
 */
using System;

namespace System
{
    public class MissingMethodException : MissingMemberException {
        public MissingMethodException() {
        }

        public MissingMethodException(string message) : base(message) {
        }

        public MissingMethodException(string message, Exception inner) : base(message, inner) {
        }

        public MissingMethodException(string className, string methodName)
            : base(className, methodName)
        {
        }
    }
}

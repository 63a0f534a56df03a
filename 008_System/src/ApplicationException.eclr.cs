/*
 * Defines an exception type whose three constructors forward nothing, a message, or a message plus
 * inner exception to Exception.
 */
using System;

namespace System {
    public class ApplicationException : Exception {
    
        public ApplicationException() {
        }
        
        public ApplicationException(string message) : base(message) {
        }

        public ApplicationException(string message, Exception innerException)
            : base(message, innerException) {
        }
    }
}

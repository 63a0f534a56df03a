/*
 * Invalid-argument exception that passes an optional message and inner exception on to
 * SystemException.
 */
using System;

namespace System {
	
	public class ArgumentException : SystemException {
		
		public ArgumentException() {
		}
		
		public ArgumentException(string message) : base(message) {
		}
		
		public ArgumentException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}

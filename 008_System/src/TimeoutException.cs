/*
 * Timeout exception that passes an optional message and inner exception on to SystemException.
 */
using System;

namespace System {
	
	public class TimeoutException : SystemException {
		
		public TimeoutException() {
		}
		
		public TimeoutException(string message) : base(message) {
		}
		
		public TimeoutException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}

/*
 * Type-load exception, raised by Array.CreateInstance when no array type is found.
 */
using System;

namespace System {
	
	public class TypeLoadException : SystemException {
		
		public TypeLoadException() {
		}
		
		public TypeLoadException(string message) : base(message) {
		}
	}
}

/*
 * Null-argument exception; its string constructor passes the argument to ArgumentException as the
 * message.
 */
using System;

namespace System {

	public class ArgumentNullException : ArgumentException {
		
		public ArgumentNullException() {
		}
		
		public ArgumentNullException(string argument) : base(argument) {
		} 

	}
}

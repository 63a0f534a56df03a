/*
 * Out-of-range argument exception; its string constructor passes paramName to ArgumentException as
 * the message.
 */
using System;

namespace System {

	public class ArgumentOutOfRangeException : ArgumentException {

		public ArgumentOutOfRangeException() {
		}
		
		public ArgumentOutOfRangeException(string paramName) : base(paramName) {
		} 


	}
}

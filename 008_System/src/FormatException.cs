/*
 * Unsealed exception type derived from SystemException, with only a parameterless constructor.
 */
using System;

namespace System {
	public class FormatException : SystemException {
		public FormatException() {
		}
	}
}

/*
 * Declares an exception deriving from SystemException with only a parameterless constructor.
 */
using System;

namespace System {
	public class ArrayTypeMismatchException : SystemException {
		public ArrayTypeMismatchException() {
		}
	}
}

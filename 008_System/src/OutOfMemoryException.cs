using System;

namespace System {
	public class OutOfMemoryException : SystemException {
		public OutOfMemoryException() {
		}
	}
}

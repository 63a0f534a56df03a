using System;

namespace System {
	public class OverflowException : SystemException {
		public OverflowException() {
		}
	}
}

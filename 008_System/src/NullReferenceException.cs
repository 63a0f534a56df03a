using System;

namespace System {
	public class NullReferenceException : SystemException {
		public NullReferenceException() {
		}
	}
}

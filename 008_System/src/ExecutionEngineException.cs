/*
 * Sealed exception type derived from SystemException, with only a parameterless constructor.
 */
using System;

namespace System {
	public sealed class ExecutionEngineException : SystemException {
		public ExecutionEngineException() {
		}
	}
}

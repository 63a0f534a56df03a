/*
 * Carries an unhandled exception object, which may be any Object, and whether the runtime is
 * terminating; both values are fixed at construction and exposed read-only.
 */
using System;

namespace System {
  public class UnhandledExceptionEventArgs : EventArgs {
    private Object exceptionObject;
    private bool isTerminating;

    public UnhandledExceptionEventArgs(Object exception, bool isTerminating) {
      exceptionObject = exception;
      this.isTerminating = isTerminating;
    }

    public Object ExceptionObject {
      get {
        return exceptionObject;
      }
    }

    public bool IsTerminating {
      get {
        return isTerminating;
      }
    }
  }
}

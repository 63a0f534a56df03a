namespace System {

      // The Exception class is the root of the exception class hierarchy.
      public class Exception {
            string m_message;
            string m_toString;
            string m_stackTrace;
            Exception m_innerException;
            internal int m_HResult;

            public Exception(){
            }

            public Exception(string message){
                  m_message = message;
            }

            public Exception(string message, Exception innerException){
                  m_innerException = innerException;                  
                  m_message = message;
            }

            public Exception InnerException {
                  get {
                        return m_innerException;
                  }
            } //InnerException

            public virtual unsafe String Message {
                  get {
                        // The default message is cached in m_message, so the type name is built
                        // only on first use.
                        if (m_message == null) {
                              String name = Object.CreateFullName(m_rttHandle);
                              // Build the default message since none was given.
                              CreateDefaultMessage(name);
                        }
                        return m_message;
                  }
            }

            // Exposes HRESULT
            public int HResult {
                  get {
                        return m_HResult;
                  }
                  set {
                        m_HResult = value;
                  }
            }

            // Returns the stack trace as a string.  If no stack trace is
            // available, null is returned.
            public virtual String StackTrace {
                  get {
                        return GetStackTrace();
                  }
            } //StackTrace

            public override unsafe String ToString() {

                  // Building the trace can change m_toString, so any cached text gets the trace
                  // appended before it is reused.
                  if (m_stackTrace == null)
                  {
                      //Calling GetStackTrace will create the m_stackTrace string. Currently 
                      //this is done in the base implementation of ToString and thus is done
                      //even if overriden and not called from the override.
                      GetStackTrace();

                      //The GetStackTrace operation updates the exception, so the strings
                      //that we were going to use are no longer valid.  We need to reget them.
                      if (m_stackTrace != null && m_toString != null) {
                          m_toString = m_toString + m_stackTrace;
                      }
                  }

                  //m_toString is always non-null if there is a valid message
                  //so force the generation if we didn't have a stack trace.
                  if (m_toString == null) {
                      String name = Object.CreateFullName(m_rttHandle);

                      //Build the default exception message if there is none
                      if (m_message == null) {
                          CreateDefaultMessage(name);
                      }

                      // Built once and cached. Later changes to the message or the trace are not
                      // reflected in it.
                      m_toString = name + ": " + m_message + m_stackTrace; 
                  }
                  return m_toString;
            } //ToString

            private String CreateDefaultMessage(String fullName) {
                  m_message = "Exception of type '"+fullName+"' was thrown.";
                  return m_message;
            }               
            
            private unsafe String GetStackTrace() {
                  if (m_stackTrace == null) {
                        // We need to allocate this in the gc heap, non-local heap doesn't work here
                        void* pEx = ExceptionInternal.GetExceptionStack(this, AppDomain.GCHeapHandle);

                        if (pEx != null) {
                              // get exception string
                              String stackTrace = "\r\n   at ";
                              // get ip info
                              String ipInfo = " : offset ";

                              // Compute the length so that we can use a string builder and only use allocate this
                              // string once.
                              int total = stackTrace.Length + ipInfo.Length + 2;

                              // Compute an upper bound on the number of characters needed.
                              int iLen = 0;

                              // Keep track of the encoding for quick conversions if its known at this point.
                              System.Text.Encoding enc = null;

                              // for each entry in this exception determine the overall length by converting all the 
                              // class name and method name strings.
                              for (int i = 0; i < 32; i ++) {
                                    int offset = 0;
                                    void* pMethod = ExceptionInternal.GetMethodInfo(pEx, i, ref offset, AppDomain.GCHeapHandle);
                                    if (pMethod == null) {
                                          break;
                                    }

                                    // determine if the method info is current disabled
                                    void* pClass = MethodInfoInternal.GetTypeInfo(pMethod);

                                    if (pClass == null) {
                                          break;
                                    }

                                    // Types with flag 256 are left out of the trace. Both passes
                                    // must apply the same filter, or the size estimate and the
                                    // output will not match.
                                    if((TypeInternal.GetTypeInfoFlags(pClass)  & 256) != 256){
                                          int cb = 0;
                                          bool fIsAnsi = false;
                                          byte* pString = MethodInfoInternal.GetName(pMethod, ref cb, ref fIsAnsi);
                                          if (fIsAnsi) {
                                              iLen += cb;
                                          } else {
                                              if (enc == null) {
                                                  enc = System.Text.Encoding.UTF8;
                                              }
                                              iLen += enc.GetCharCount(pString, cb);
                                          }

                                          pString = TypeInternal.GetName(pClass, ref cb, ref fIsAnsi);
                                          if (fIsAnsi) {
                                              iLen += cb;
                                          } else {
                                              if (enc == null) {
                                                  enc = System.Text.Encoding.UTF8;
                                              }
                                              iLen += enc.GetCharCount(pString, cb);
                                          }

                                          pString = TypeInternal.GetNameSpace(pClass, ref cb, ref fIsAnsi);

                                          if (fIsAnsi) {
                                              iLen += cb;
                                          } else {
                                              if (enc == null) {
                                                  enc = System.Text.Encoding.UTF8;
                                              }
                                              iLen += enc.GetCharCount(pString, cb);
                                          }

                                          // Add the sizes of the constant strings
                                          iLen += total;
                                          // Extra room for the two '.' separators and the offset
                                          // digits.
                                          iLen += 5;
                                    }
                              }

                              System.Text.StringBuilder sb = new System.Text.StringBuilder(iLen);
                              for (int i = 0; i < 32; i ++) {
                                    int iOffset = 0;
                                    void* pMethod = ExceptionInternal.GetMethodInfo(pEx, i, ref iOffset, AppDomain.GCHeapHandle);
                                    if (pMethod == null) {
                                          break;
                                    }

                                    void* pClass = MethodInfoInternal.GetTypeInfo(pMethod);

                                    if (pClass == null) {
                                          break;
                                    }

                                    if((TypeInternal.GetTypeInfoFlags(pClass)  & 256) != 256){
                                          sb.Append(stackTrace);

                                          // Set up the class name
                                          bool fIsAnsi = false;
                                          int cb = 0;
                                          byte* pString = TypeInternal.GetNameSpace(pClass, ref cb, ref fIsAnsi);
                                          if (fIsAnsi) {
                                              sb.Append((sbyte*)pString, cb);
                                          } else {
                                              // enc is UTF8 here, because the first pass always
                                              // set it whenever it met a non-ANSI name.
                                              sb.Append(pString, cb, enc);
                                          }

                                          sb.Append('.');
                                          pString = TypeInternal.GetName(pClass, ref cb, ref fIsAnsi);
                                          if (fIsAnsi) {
                                              sb.Append((sbyte*)pString, cb);
                                          } else {
                                              sb.Append(pString, cb, enc);
                                          }

                                          sb.Append('.');

                                          // Set up the function name
                                          pString = MethodInfoInternal.GetName(pMethod, ref cb, ref fIsAnsi);
                                          if (fIsAnsi) {
                                              sb.Append((sbyte*)pString, cb);
                                          } else {
                                              sb.Append(pString, cb, enc);
                                          }

                                          // setup the ip info
                                          sb.Append(ipInfo);

                                          // Set up the ip offset
                                          for (int s = 16; s >= 0; s -= 4) {
                                                int iVal = (iOffset >> s) & 0xf;
                                                if (iVal >= 10) {
                                                      sb.Append((char)('A' + iVal - 10));
                                                } else {
                                                      sb.Append((char)('0' + iVal));
                                                }
                                          }
                                    }
                              }

                              m_stackTrace = sb.ToStringFinal();
                        }
                  }

                  return m_stackTrace;                  
            } //GetStackTrace
      } //class Exception

}

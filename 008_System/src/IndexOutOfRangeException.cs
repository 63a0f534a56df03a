namespace System {

    /// <include file='doc\IndexOutOfRangeException.uex' path='docs/doc[@for="IndexOutOfRangeException"]/*' />
    public sealed class IndexOutOfRangeException : SystemException {
        
        /// <include file='doc\IndexOutOfRangeException.uex' path='docs/doc[@for="IndexOutOfRangeException.IndexOutOfRangeException"]/*' />
        public IndexOutOfRangeException() { 
        }
    
        /// <include file='doc\IndexOutOfRangeException.uex' path='docs/doc[@for="IndexOutOfRangeException.IndexOutOfRangeException1"]/*' />
        public IndexOutOfRangeException(String message) : base(message) {
        }
    
        /// <include file='doc\IndexOutOfRangeException.uex' path='docs/doc[@for="IndexOutOfRangeException.IndexOutOfRangeException2"]/*' />
        public IndexOutOfRangeException(String message, Exception innerException) : base(message, innerException) { 
        }
    }
}

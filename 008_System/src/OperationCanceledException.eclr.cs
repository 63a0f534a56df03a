/*
 * Derives from SystemException and can record the CancellationToken it was built with. The
 * parameterless constructor leaves the field at the token type's default value.
 */
using System;
using System.Threading;


namespace System
{
    public class OperationCanceledException : SystemException {
        CancellationToken cancellationToken;

        public CancellationToken CancellationToken
        {
            get { return this.cancellationToken; }
        }

        public OperationCanceledException() { }

        /// <summary>
        /// Chains to the parameterless constructor first, then stores the token that the
        /// CancellationToken property returns.
        /// </summary>
        public OperationCanceledException(CancellationToken token)
            : this()
        {
            this.cancellationToken = token;
        }
    }
}

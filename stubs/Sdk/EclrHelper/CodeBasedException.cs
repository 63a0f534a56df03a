// Stand-in for the embedded CLR SDK's EclrHelper.CodeBasedException: an exception that carries a
// WORD error code for a block's error output.
using System;

namespace EclrHelper
{
    /// <summary>
    /// Exception carrying the error code a block reports
    /// </summary>
    public class CodeBasedException : Exception
    {
        public CodeBasedException(string message, ushort errCode)
            : base(message)
        {
            ErrCode = errCode;
        }

        /// <summary>
        /// Error code (WORD)
        /// </summary>
        public ushort ErrCode { get; private set; }
    }
}

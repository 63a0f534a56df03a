/*
 * Socket error type that stores its code in HResult through Win32Exception and reads it back
 * through ErrorCode and SocketError.
 */
namespace System.Net.Sockets {
    public class SocketException : System.ComponentModel.Win32Exception
    {
        public SocketException(int errCode) : base(errCode)
		{
        }

        internal SocketException(SocketError errorCode) : base ((int)errorCode)
		{
		
        }

        public int ErrorCode { get { return HResult; } }
        internal SocketError SocketError { get { return (SocketError)ErrorCode; } }
    }
}

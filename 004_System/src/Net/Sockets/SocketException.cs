/*
 * Socket error built on Win32Exception from a numeric code. ErrorCode reports the inherited
 * HResult, and SocketError casts that to the enum.
 */
using System.ComponentModel;

namespace System.Net.Sockets
{
	public class SocketException : Win32Exception
	{
		public SocketException(int errCode)
			: base(errCode)
		{
		}

		internal SocketException(SocketError errorCode)
			: base((int)errorCode)
		{
		}

		public int ErrorCode
		{
			get { return this.HResult; }
		}

		internal SocketError SocketError
		{
			get { return (SocketError)ErrorCode; }
		}
	} // class..
} // namespace..

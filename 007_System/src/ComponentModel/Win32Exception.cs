/*
 * Exception carrying a native error code in HResult: the int constructor sets it directly, and the
 * int-and-message constructor passes it to ExternalException. SocketException reads the code back
 * from HResult.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.ComponentModel
{
    public class Win32Exception : ExternalException 
    {
		public Win32Exception() 
		{
		}

		public Win32Exception(int error) 
		{
			HResult = error;
		}
		
		public Win32Exception(string message) : base(message)
		{
		}

		public Win32Exception(int error, string message) : base(message, error)
		{
		}

        public Win32Exception(string message, Exception inner) : base(message, inner)
        {
        }
	}
}

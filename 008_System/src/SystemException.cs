/*
 * Base of the other exceptions shown, adding only constructors that forward an optional message
 * and inner exception to Exception.
 */
using System;

namespace System
{
	public class SystemException : Exception
	{
		public SystemException()
		{
		}

		public SystemException( string message ) : base( message )
		{
		}

		public SystemException( string message, Exception innerException ) : base( message, innerException )
		{
		}		
	}
}

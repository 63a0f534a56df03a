/*
 * Exception type derived from SystemException whose constructors only forward an optional message
 * and inner exception.
 */
using System;

namespace System
{
	public class NotSupportedException : SystemException
	{
		public NotSupportedException()
		{
		}

		public NotSupportedException( string message ) : base( message )
		{
		}

		public NotSupportedException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}
}

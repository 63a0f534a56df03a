/*
 * Exception type derived from SystemException whose constructors only forward an optional message
 * and inner exception.
 */
using System;

namespace System
{
	public class NotImplementedException : SystemException
	{
		public NotImplementedException()
		{
		}

		public NotImplementedException( string message ) : base( message )
		{
		}

		public NotImplementedException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}
}

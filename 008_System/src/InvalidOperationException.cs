/*
 * Derives a distinct exception type from SystemException whose three constructors only pass the
 * optional message and inner exception to the base.
 */
using System;

namespace System
{
	public class InvalidOperationException : SystemException
	{
		public InvalidOperationException()
		{
		}

		public InvalidOperationException( string message ) : base( message )
		{
		}

		public InvalidOperationException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}
}

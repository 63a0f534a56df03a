/*
 * Exception for failed type conversions, thrown for example by the integer types'
 * IConvertible.ToDateTime; its constructors only forward to SystemException.
 */
using System;

namespace System
{
	public class InvalidCastException : SystemException
	{
		public InvalidCastException()
		{
		}

		public InvalidCastException( string message ) : base( message )
		{
		}

		public InvalidCastException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}
}

/*
 * A SystemException subtype whose three constructors pass nothing, a message, or a message and an
 * inner exception straight to the base class.
 */
using System;

namespace System.Threading 
{
public sealed class ThreadStateException : SystemException
{
	public ThreadStateException ()
	{
	}

        public ThreadStateException(string message)
            : base(message)
        {
	}

        public ThreadStateException(string message, Exception innerException)
			: base(message, innerException)
        {
	}
}

}

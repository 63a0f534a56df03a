using System;

namespace PLCnextBase.Internals
{
	/// <summary>
	/// Thrown when a data map file does not have the expected format. It is no
	/// DataMapEntryException, so a block can report it with a diagnostic code of its own.
	/// </summary>
	public class DataMapFileFormatException : Exception
	{
		public DataMapFileFormatException(string format, params object[] args)
			: base(string.Format(format, args))
		{
		}
	}
}

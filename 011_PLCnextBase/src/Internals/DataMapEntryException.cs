using System;

namespace PLCnextBase.Internals
{
	/// <summary>
	/// Thrown when an entry cannot be added to a DataMap.
	/// </summary>
	public class DataMapEntryException : Exception
	{
		public DataMapEntryException(string message)
			: base(message)
		{
		}
	}
}

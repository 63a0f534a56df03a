namespace PLCnextBase.Internals
{
	/// <summary>
	/// Thrown when the source and destination of a DataMap entry differ in size.
	/// </summary>
	public class DataMapEntrySizeMismatchException : DataMapEntryException
	{
		public DataMapEntrySizeMismatchException(string message)
			: base(message)
		{
		}
	}
}

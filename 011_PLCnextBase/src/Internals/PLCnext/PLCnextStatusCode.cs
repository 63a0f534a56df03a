namespace PLCnextBase.Internals.PLCnext
{
	/// <summary>
	/// Additional diagnostic codes of a service call that failed without an AccessErrorCode. They
	/// start at 0x1000, above every AccessErrorCode, so the two cannot be mixed up.
	/// </summary>
	internal enum PLCnextStatusCode : ushort
	{
		
		OPERATION_FAILED = 4096,
	}
}

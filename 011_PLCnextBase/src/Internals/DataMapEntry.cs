namespace PLCnextBase.Internals
{
	/// <summary>
	/// One entry in a DataMap data structure.
	/// </summary>
	public class DataMapEntry
	{
		/// <summary>
		/// Gets the source data portion of DataMapEntry.
		/// </summary>
		/// <value>The source.</value>
		public SymbolAccess Source
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the destination data portion of DataMapEntry.
		/// </summary>
		/// <value>The destination.</value>
		public SymbolAccess Destination
		{
			get;
			private set;
		}

		/// <summary>
		/// Holds one source view and one destination view; equal lengths are checked by
		/// DataMap.Add, not here.
		/// </summary>
		public DataMapEntry(SymbolAccess source, SymbolAccess destination)
		{
			Source = source;
			Destination = destination;
		}

	}
}

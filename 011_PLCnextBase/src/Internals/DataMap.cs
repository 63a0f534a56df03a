using System;
using System.Collections.Generic;
using PLCnextBase.Internals;

namespace PLCnextBase.Internals
{
	/// <summary>
	/// Data structure to establish a mapping between two data chunks.
	/// </summary>
	public class DataMap : IEnumerable<DataMapEntry>
	{
		
		/// <summary>
		/// Gets the source of data map.
		/// </summary>
		/// <value>The source.</value>
		public SymbolAccess Source
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the destination of data map.
		/// </summary>
		/// <value>The destination.</value>
		public SymbolAccess Destination
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the number of entries in data map.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return map.Count;
			}
		}

		/// <summary>
		/// Gets the size of interconnected source and destination data area.
		/// </summary>
		/// <value>The size of the data.</value>
		public uint DataLength
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the size of padding at the end of each data portion.
		/// </summary>
		/// <value>The size of the end padding.</value>
		public uint EndPaddingSize
		{
			get;
			set;
		}

		/// <summary>
		/// internal map elements
		/// </summary>
		List<DataMapEntry> map = new List<DataMapEntry>();

		
		/// <summary>
		/// Initializes a new instance of the <see cref="PLCnextBase.Internals.DataMap"/> class.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="destination">Destination.</param>
		public DataMap(SymbolAccess source, SymbolAccess destination)
		{
			Source = source;
			Destination = destination;
		}

		/// <summary>
		/// Builds source and destination views of equal size at the given offsets inside the map's
		/// own Source and Destination areas.
		/// </summary>
		public void Add(uint sourceOffset, uint destinationOffset, uint size)
		{
			SymbolAccess source = new SymbolAccess(Source, sourceOffset, size);
			SymbolAccess destination = new SymbolAccess(Destination, destinationOffset, size);

			Add(source, destination);
		}

		/// <summary>
		/// The source view takes its length from the destination, so both sides always match in
		/// size.
		/// </summary>
		public void Add(uint sourceOffset, SymbolAccess destination)
		{
			SymbolAccess source = new SymbolAccess(Source, sourceOffset, destination.DataLength);

			Add(source, destination);
		}

		/// <summary>
		/// The destination view takes its length from the source, so both sides always match in
		/// size.
		/// </summary>
		public void Add(SymbolAccess source, uint destinationOffset)
		{
			SymbolAccess destination = new SymbolAccess(Destination, destinationOffset, source.DataLength);

			Add(source, destination);
		}

		/// <summary>
		/// Rejects null entries, unequal lengths, and views that extend past the end of the map's
		/// source or destination area.
		/// </summary>
		public unsafe void Add(SymbolAccess source, SymbolAccess destination)
		{
			if (source == null)
			{
				throw new DataMapEntryException("Source entry is invalid");
			}

			if (destination == null)
			{
				throw new DataMapEntryException("Destination entry is invalid");
			}

			if (source.DataLength != destination.DataLength)
			{
				throw new DataMapEntrySizeMismatchException("Source and destination size do not match");
			}

			// Bounds check: offset of the view inside the area plus its size must not exceed the
			// area size, e.g. offset 8 plus size 4 needs an area of at least 12.
			if (Source.Size < PLCnextBase.Commons.Util.PointerUtils.Substract(source.Data, Source.Data) + source.Size)
			{
				throw new IndexOutOfRangeException("Source data area out of bounds");
			}

			if (Destination.Size < PLCnextBase.Commons.Util.PointerUtils.Substract(destination.Data, Destination.Data) + destination.Size)
			{
				throw new IndexOutOfRangeException("Destination data area out of bounds");
			}
			
			// DataLength only grows; it keeps the largest end seen over all entries and is reset
			// only by Clear.
			ulong src_begin = (ulong)Destination.Data.ToPointer();
			ulong dst_end = (ulong)destination.Data.ToPointer() + destination.Offset;
			DataLength = (uint)Math.Max(DataLength, dst_end - src_begin + destination.DataLength);

			map.Add(new DataMapEntry(source, destination));
		}

		
		/// <summary>
		/// Clear the DataMap.
		/// </summary>
		public void Clear()
		{
			map.Clear();
			// Resetting DataLength here keeps it from carrying the extent of removed entries.
			DataLength = 0;
		}
		

		/// <summary>
		/// Returns an enumerator that iterates through the mapped elements.
		/// </summary>
		/// <returns>
		/// An enumerator that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<DataMapEntry> GetEnumerator()
		{
			return map.GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator that iterates through the mapped elements.
		/// </summary>
		/// <returns>
		/// An enumerator that can be used to iterate through the collection.
		/// </returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return map.GetEnumerator();
		}

	}
}

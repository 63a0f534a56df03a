/*
 * Reads and writes a DataMap as a JSON file with a version and an array of entries, each giving
 * src, dst, size, optional length and type. Load clears the map, hooks handlers onto a streaming
 * JsonReader, and drives a state machine held in readerBuffer. Each closed entry object becomes
 * one DataMap.Add call, chosen by whether src and dst are integers (byte offsets) or strings
 * (member paths). Save walks the map and writes each side as a path when that side's base area is
 * a struct, otherwise as a numeric offset.
 */
using System;
using System.IO;
using System.Text;
using Eclr;
using PLCnextBase.Commons.Serialization.Json;
using PLCnextBase.Commons.Util;

namespace PLCnextBase.Internals
{
	internal class DataMapFile
	{
		/// <summary>
		/// Shared by Load, which clears and refills it, and Save, which only reads it.
		/// </summary>
		private DataMap datamap;

		public DataMapFile(DataMap map)
		{
			this.datamap = map;
		}

		public void Load(string path)
		{
			// Entries from the file replace any existing ones, and Clear also resets DataLength.
			// If parsing throws partway, the entries added before the failure stay in the map.
			datamap.Clear();

			JsonReader reader = new JsonReader(path);
			reader.ObjectStart += new EventHandler(JsonReader_ObjectStart);
			reader.ObjectEnd += new EventHandler(JsonReader_ObjectEnd);
			reader.ArrayStart += new EventHandler(JsonReader_ArrayStart);
			reader.ArrayEnd += new EventHandler(JsonReader_ArrayEnd);
			reader.Key += new JsonReader.KeyEventHandler(JsonReader_Key);
			reader.Value += new JsonReader.ValueEventHandler(JsonReader_Value);

			// ObjectStart increments entryNumber before each entry, so error messages number
			// entries from 1 within each file.
			readerBuffer.entryNumber = 0;
			reader.ReadAll();
		}

		public void Save(string path, bool swapSrcDst = false)
		{
			SymbolAccess src;
			SymbolAccess dst;
			// Taken from the map's Source area regardless of swapSrcDst, and used below to decide
			// which side of each entry supplies the written type and size.
			bool isStruct = datamap.Source.IsStruct;

			if (!swapSrcDst)
			{
				src = datamap.Source;
				dst = datamap.Destination;
			}
			else
			{
				src = datamap.Destination;
				dst = datamap.Source;
			}

			// Opened with append set to false, so an existing file is overwritten.
			StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8);
			writer.WriteLine("{");
			writer.WriteLine("  \"version\": \"1.0\",");
			writer.WriteLine("  \"map\": [");

			// The first entry is prefixed with indentation and later ones with ", ", so the array
			// never gets a trailing comma.
			bool startComma = false;
			foreach (DataMapEntry entry in datamap)
			{
				SymbolAccess s;
				SymbolAccess d;
				if (!swapSrcDst)
				{
					s = entry.Source;
					d = entry.Destination;
				}
				else
				{
					s = entry.Destination;
					d = entry.Source;
				}

				SymbolAccess type;
				if (isStruct)
					type = entry.Source;
				else
					type = entry.Destination;
				
				if (startComma == true)
					writer.Write(", ");
				else
				{
					writer.Write("    ");
					startComma = true;
				}
				writer.WriteLine("{");
				// Arrays store element size and element count separately. On load, the two are
				// multiplied back: for example, size 4 and length 10 give a 40-byte entry.
				if (!type.IsArray)
				{
					writer.WriteLine("      \"type\": \"{0}\",", TypeInfo.GetTypeFromHandle(type.Type));
					writer.WriteLine("      \"size\": {0},", type.DataLength);
				}
				else
				{
					writer.WriteLine("      \"type\": \"{0}\",", TypeInfo.GetTypeFromHandle(type.Elements.Type));
					writer.WriteLine("      \"size\": {0},", type.Elements.ElementSize);
					writer.WriteLine("      \"length\": {0},", type.Elements.Count);
				}
				// Addresses are made relative to the swapped base areas, so each path or offset
				// matches the side it is written under.
				writer.WriteLine("      \"src\": {0},", getAddressAsJson(src, s));
				writer.WriteLine("      \"dst\": {0}", getAddressAsJson(dst, d));
				writer.Write("    }");
			}
			// Ends the last entry's line. With no entries, the array is written empty.
			if (startComma)
				writer.WriteLine();

			writer.WriteLine("  ]");
			writer.WriteLine("}");
			writer.Flush();
			writer.Close();
		}

		/// <summary>
		/// Each value state (Version, MapEntrySource, and so on) accepts exactly one value and then
		/// returns to its parent state.
		/// </summary>
		enum ReaderState
		{
			Undefined,
			Root,
			Version,
			Map,
			MapEntries,
			MapEntry,
			MapEntrySource,
			MapEntryDestination,
			MapEntrySize,
			MapEntryLength,
			MapEntryType
		}

		struct ReaderBuffer
		{
			public ReaderState state;
			public Version version;
			public object source;
			public object destination;
			public uint size;
			public uint length;
			public uint entryNumber;
		}
		/// <summary>
		/// length starts at 1 so that an entry without a "length" key uses size times one.
		/// </summary>
		ReaderBuffer readerBuffer = new ReaderBuffer { state = ReaderState.Undefined, entryNumber = 0, size = 0, length = 1 };

		void JsonReader_ObjectStart(object sender, EventArgs e)
		{
			switch (readerBuffer.state)
			{
				case ReaderState.Undefined:
					readerBuffer.state = ReaderState.Root;
					break;
				case ReaderState.MapEntries:
					readerBuffer.entryNumber++;
					readerBuffer.state = ReaderState.MapEntry;
					break;
				default:
					throw new DataMapFileFormatException("Unexpected object start while processing {0}", readerBuffer.state);
			}
		}

		void JsonReader_ObjectEnd(object sender, EventArgs e)
		{
			switch (readerBuffer.state)
			{
				case ReaderState.Root:
					readerBuffer.state = ReaderState.Undefined;
					break;
				case ReaderState.MapEntry:
					bool source_integer = NumberUtils.IsInteger(readerBuffer.source);
					bool dest_integer = NumberUtils.IsInteger(readerBuffer.destination);
					bool source_string = readerBuffer.source.GetType() == typeof(string);
					bool dest_string = readerBuffer.destination.GetType() == typeof(string);
					// The integer pair needs an explicit byte count. In the three cases involving
					// a string, the Add overloads take the length from the resolved symbol, so
					// size and length go unused there.
					if (source_integer && dest_integer)
					{
						// For example, size 2 and length 3 give a 6-byte block copied between the
						// two offsets.
						uint size = readerBuffer.size * readerBuffer.length;
						datamap.Add(Convert.ToUInt32(readerBuffer.source), Convert.ToUInt32(readerBuffer.destination), size);
					}
					else if (source_string && dest_integer)
					{
						datamap.Add(datamap.Source.ResolvePath((string)readerBuffer.source), Convert.ToUInt32(readerBuffer.destination));
					}
					else if (source_integer && dest_string)
					{
						datamap.Add(Convert.ToUInt32(readerBuffer.source), datamap.Destination.ResolvePath((string)readerBuffer.destination));
					}
					else if (source_string && dest_string)
					{
						datamap.Add(datamap.Source.ResolvePath((string)readerBuffer.source), datamap.Destination.ResolvePath((string)readerBuffer.destination));
					}
					else 
					{
						throw new DataMapFileFormatException("Data map entry {0} source or destination type not supported", readerBuffer.entryNumber);
					}

					// Resets the buffer so the next entry starts from defaults. An entry that
					// omits src or dst therefore sees the integer 0.
					readerBuffer.source = 0;
					readerBuffer.destination = 0;
					readerBuffer.size = 0;
					readerBuffer.length = 1;

					readerBuffer.state = ReaderState.MapEntries;
					break;
				default:
					throw new DataMapFileFormatException("Unexpected object end while processing {0}", readerBuffer.state);
			}
		}

		void JsonReader_ArrayStart(object sender, EventArgs e)
		{
			switch (readerBuffer.state)
			{
				case ReaderState.Map:
					readerBuffer.state = ReaderState.MapEntries;
					break;
				default:
					throw new DataMapFileFormatException("Unexpected array start while processing {0}", readerBuffer.state);
			}
		}

		void JsonReader_ArrayEnd(object sender, EventArgs e)
		{
			switch (readerBuffer.state)
			{
				case ReaderState.MapEntries:
					readerBuffer.state = ReaderState.Root;
					break;
				default:
					throw new DataMapFileFormatException("Unexpected array end while processing {0}", readerBuffer.state);
			}
		}

		void JsonReader_Key(object sender, string e)
		{
			switch (readerBuffer.state)
			{
				case ReaderState.Root:
					if (e == "version")
					{
						readerBuffer.state = ReaderState.Version;
					}
					else if (e == "map")
					{
						readerBuffer.state = ReaderState.Map;
					}
					else
					{
						throw new DataMapFileFormatException("Invalid key `{0}` while processing {1}", e, readerBuffer.state);
					}
					break;
				case ReaderState.MapEntry:
					if (e == "src")
					{
						readerBuffer.state = ReaderState.MapEntrySource;
					}
					else if (e == "dst")
					{
						readerBuffer.state = ReaderState.MapEntryDestination;
					}
					else if (e == "size")
					{
						readerBuffer.state = ReaderState.MapEntrySize;
					}
					else if (e == "length")
					{
						readerBuffer.state = ReaderState.MapEntryLength;
					}
					else if (e == "type")
					{
						readerBuffer.state = ReaderState.MapEntryType;
					}
					else
					{
						throw new DataMapFileFormatException("Invalid key `{0}` while processing {1}", e, readerBuffer.state);
					}
					break;
				default:
					throw new DataMapFileFormatException("Invalid key `{0}` while processing {1}", e, readerBuffer.state);
			}
		}

		void JsonReader_Value(object sender, object e)
		{
			switch (readerBuffer.state)
			{
				case ReaderState.Version:
					try
					{
						// Any parse failure, including a non-string value, is rethrown as a format
						// error.
						readerBuffer.version = new Version((string)e);
					}
					catch (Exception)
					{
						throw new DataMapFileFormatException("Data map file version {0} is invalid", e);
					}
					// Only versions below 1.0 are rejected; higher versions are read with the same
					// rules.
					if (readerBuffer.version.CompareTo(new Version("1.0")) < 0)
						throw new DataMapFileFormatException("Data map file reader only supports version 1.0", readerBuffer.entryNumber);
					readerBuffer.state = ReaderState.Root;
					break;
				case ReaderState.MapEntrySource:
					readerBuffer.source = e;
					readerBuffer.state = ReaderState.MapEntry;
					break;
				case ReaderState.MapEntryDestination:
					readerBuffer.destination = e;
					readerBuffer.state = ReaderState.MapEntry;
					break;
				case ReaderState.MapEntrySize:
					// Negative values pass the check but make Convert.ToUInt32 throw
					// OverflowException rather than a format error.
					if (NumberUtils.IsInteger(e))
					{
						readerBuffer.size = Convert.ToUInt32(e);
					}
					else
					{
						throw new DataMapFileFormatException("Data map entry {0} must have a positive integer value for size", readerBuffer.entryNumber);
					}
					readerBuffer.state = ReaderState.MapEntry;
					break;
				case ReaderState.MapEntryLength:
					if (NumberUtils.IsInteger(e))
					{
						readerBuffer.length = Convert.ToUInt32(e);
					}
					else
					{
						throw new DataMapFileFormatException("Data map entry {0} must have a positive integer value for length", readerBuffer.entryNumber);
					}
					readerBuffer.state = ReaderState.MapEntry;
					break;
				// Save writes "type" for information only. The entry's size comes from size and
				// length, or from the resolved symbol.
				case ReaderState.MapEntryType:
					// can be ignored
					readerBuffer.state = ReaderState.MapEntry;
					break;
				default:
					throw new DataMapFileFormatException("Unexpected value while processing {0}", readerBuffer.state);
			}
		}

		/// <summary>
		/// Struct areas are addressed by the member's path below the struct (e.g. "stInner.iA"),
		/// flat areas by numeric byte offset.
		/// </summary>
		string getAddressAsJson(SymbolAccess baseSymbol, SymbolAccess symbol)
		{
			string retval;
			// Struct members are written as their access path with the base path and one separator
			// character removed. For example, base "Area" with member "Area.stInner.iA" gives
			// "stInner.iA". Flat areas are written as the numeric offset.
			if (baseSymbol.IsStruct)
				retval = "\"" + symbol.AccessPath.Substring(baseSymbol.AccessPath.Length + 1) + "\"";
			else
				retval = symbol.Offset.ToString();
			return retval;
		}
	} //DataMapFile

} //PLCnextBase.Internals

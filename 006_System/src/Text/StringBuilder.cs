/*
 * Builds text in a private string object, m_buffer, that is written in place through pointers. The
 * buffer's length serves as the capacity, and m_length counts the chars in use. After
 * construction, any operation that may need more room calls InternalEnsureCapacity, which lets
 * NewBuffer allocate a larger string and copy the used prefix across. Moves go through GCInternal
 * memcpy and memmove, whose sizes are in bytes, so each char count is doubled. ToString copies the
 * used prefix into a new string, while ToStringFinal returns the buffer itself.
 */
namespace System.Text
{
	public sealed class StringBuilder
	{
		/// <summary>
		/// Largest capacity accepted. ToStringFinal narrows the length to ushort, and 65535 fits in
		/// that type.
		/// </summary>
		private const int defaultMaxCapacity = 65535;
		/// <summary>
		/// Used as the default capacity by the string constructors and as the floor for each
		/// regrowth in NewBuffer. The parameterless constructor starts at capacity 0 instead.
		/// </summary>
		private const int defaultMinCapacity = 16;

		/// <summary>
		/// Only the first m_length chars are meaningful. The chars after them up to m_buffer.Length
		/// are spare room.
		/// </summary>
		private string m_buffer;
		private int m_maxCapacity;
		private int m_length;

		public StringBuilder() : this(0, defaultMaxCapacity)
		{
		}

		public StringBuilder(int capacity) : this(capacity, defaultMaxCapacity)
		{
		}

		public StringBuilder(int capacity, int maxCapacity)
		{
			if (capacity < 0)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (maxCapacity < 0)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (maxCapacity > defaultMaxCapacity)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (capacity > maxCapacity)
				AppDomain.ThrowArgumentOutOfRangeException();

			m_length = 0;
			m_maxCapacity = maxCapacity;
			// Allocates exactly the requested capacity, which the checks above keep within
			// maxCapacity.
			m_buffer = GCInternal.Newstr((uint)capacity);
		}

		public StringBuilder(string value) : this(value, 0, int.MinValue, int.MinValue)
		{
		}

		public StringBuilder(string value, int capacity) : this(value, 0, int.MinValue, capacity)
		{
		}

		/// <summary>
		/// int.MinValue is the marker the shorter overloads use for "not given", so an explicit
		/// int.MinValue here is treated the same way.
		/// </summary>
		public unsafe StringBuilder(string value, int startIndex, int length, int capacity)
		{
			if (value == null)
				value = String.Empty;
			if (length == int.MinValue)
				length = value.Length;
			if (capacity == int.MinValue)
				capacity = defaultMinCapacity;

			if (startIndex < 0)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (length < 0)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (capacity < 0)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (capacity > defaultMaxCapacity)
				AppDomain.ThrowArgumentOutOfRangeException();
			// For example, value "hello", startIndex 3 and length 3 give 6 > 5, so the call
			// throws.
			if (startIndex + length > value.Length)
				AppDomain.ThrowArgumentOutOfRangeException();

			// The string constructors always use the default maximum, whatever capacity is passed.
			m_maxCapacity = defaultMaxCapacity;
			m_length = length;
			if (length == 0)
			{
				m_buffer = GCInternal.Newstr((uint)capacity);
				return;
			}

			// The buffer must hold the copied text. For example, a 20-char value with the default
			// capacity 16 allocates 20 chars.
			capacity = Math.Max(length, capacity);
			m_buffer = GCInternal.Newstr((uint)capacity);
			// The byte count is length * 2 because each char takes two bytes.
			GCInternal.memcpy(m_buffer.begin(), value.begin() + startIndex, (uint)(length * 2));
		}

		public int MaxCapacity
		{
			get { return m_maxCapacity; }
		}

		public int Capacity
		{
			get { return m_buffer.Length; }
			set
			{
				if (value < m_length)
					AppDomain.ThrowArgumentException();
				// This can only grow the buffer. A value between m_length and the current capacity
				// leaves the buffer as it is, so Capacity never shrinks here.
				InternalEnsureCapacity(value);
			}
		}

		public int Length
		{
			get { return m_length; }
			set
			{
				if (value < 0 || value > m_maxCapacity)
					AppDomain.ThrowArgumentOutOfRangeException();
				if (value == m_length)
					return;
				// The InternalEnsureCapacity call below never reallocates, because value <
				// m_length <= capacity. Shrinking just lowers the count and leaves the old chars
				// in the buffer.
				if (value < m_length)
				{
					InternalEnsureCapacity(value);
					m_length = value;
					return;
				}
				// Growing pads the text with '\0' chars through Append.
				Append('\0', value - m_length);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Chars")]
		public unsafe char this[int index]
		{
			get
			{
				// Bounds are checked against m_length, not the capacity, so spare buffer chars
				// cannot be read or written.
				if (index >= m_length || index < 0)
					AppDomain.ThrowIndexOutOfRangeException();
				char* chars = m_buffer.begin();
				return chars[index];
			}
			set
			{
				if (index >= m_length || index < 0)
					AppDomain.ThrowIndexOutOfRangeException();
				char* chars = m_buffer.begin();
				chars[index] = value;
			}
		}

		public StringBuilder Clear()
		{
			Length = 0;
			return this;
		}

		public unsafe void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count)
		{
			if (destination == null)
				AppDomain.ThrowArgumentNullException();
			// The checks subtract instead of adding, so large counts cannot overflow past the
			// limit.
			if (Length - count < sourceIndex || destination.Length - count < destinationIndex || sourceIndex < 0 || destinationIndex < 0 || count < 0)
				AppDomain.ThrowArgumentOutOfRangeException();

			char* target = (char*)destination.Begin() + destinationIndex;
			GCInternal.memcpy(target, m_buffer.begin() + sourceIndex, (uint)(count * 2));
		}

		public override unsafe string ToString()
		{
			// Copies only the used prefix, so the builder can still change afterwards without
			// affecting the returned string.
			return GCInternal.Newstr((uint)m_length, m_buffer.begin());
		}

		internal string ToStringFinal()
		{
			if (m_length > m_buffer.m_len)
				AppDomain.ThrowArgumentOutOfRangeException();
			// Sets the buffer's own length to the used count and returns the buffer without
			// copying. After this call Capacity reads as m_length.
			m_buffer.m_len = (ushort)m_length;
			return m_buffer;
		}

		public string ToString(int startIndex, int length)
		{
			// Written as startIndex > m_length - length so that the sum startIndex + length is
			// never computed.
			if (startIndex < 0 || length < 0 || startIndex > m_length - length)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (startIndex == 0 && length == m_length)
				return ToString();
			// Substring reads m_buffer directly. The range check above keeps it inside the used
			// chars.
			return m_buffer.Substring(startIndex, length);
		}

		public int EnsureCapacity(int capacity)
		{
			if (capacity < 0)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (capacity <= m_buffer.m_len)
				return m_buffer.m_len;
			InternalEnsureCapacity(capacity);
			return m_buffer.m_len;
		}

		public unsafe StringBuilder Remove(int startIndex, int length)
		{
			if (startIndex < 0 || length < 0 || startIndex > m_length - length)
				AppDomain.ThrowArgumentOutOfRangeException();

			// The tail is the chars after the removed range. For example, with 10 chars,
			// startIndex 2 and length 3, the tail is 5 chars, which move from offset 5 to offset
			// 2, leaving 7 chars.
			int tail = m_length - (startIndex + length);
			if (tail > 0)
			{
				char* start = m_buffer.begin() + startIndex;
				// memmove is used because the source and destination overlap.
				GCInternal.memmove(start, start + length, (uint)(tail * 2));
			}
			m_length -= length;
			return this;
		}

		public StringBuilder Replace(char oldChar, char newChar)
		{
			return Replace(oldChar, newChar, 0, m_length);
		}

		public unsafe StringBuilder Replace(char oldChar, char newChar, int startIndex, int count)
		{
			if (startIndex > m_length - count || startIndex < 0 || count < 0)
				AppDomain.ThrowArgumentOutOfRangeException();

			char* chars = m_buffer.begin();
			for (int i = startIndex; i < startIndex + count; i++)
			{
				if (chars[i] == oldChar)
					chars[i] = newChar;
			}
			return this;
		}

		public StringBuilder Replace(string oldValue, string newValue)
		{
			return Replace(oldValue, newValue, 0, m_length);
		}

		public unsafe StringBuilder Replace(string oldValue, string newValue, int startIndex, int count)
		{
			if (oldValue == null)
				AppDomain.ThrowArgumentNullException();
			if (startIndex < 0 || count < 0 || startIndex > m_length - count)
				AppDomain.ThrowArgumentOutOfRangeException();
			if (oldValue.m_len == 0)
				AppDomain.ThrowArgumentException();

			// Returns early, before any substring is allocated, when oldValue does not occur in
			// the range.
			if (m_buffer.IndexOf(oldValue, startIndex, count) < 0)
				return this;

			string segment = m_buffer.Substring(startIndex, count);
			string replaced = segment.Replace(oldValue, newValue);
			// If Replace hands back the same instance, nothing in the segment changed.
			if (ReferenceEquals(replaced, segment))
				return this;

			int replacedLength = replaced.m_len;
			InternalEnsureCapacity(replacedLength + (m_length - count));
			char* start = m_buffer.begin() + startIndex;
			// Shifts the text after the range first, so copying the replacement does not overwrite
			// it. For example, with "aXbXc", startIndex 0, count 3, "X" and "YY": the segment
			// "aXb" becomes "aYYb". The 2-char tail "Xc" moves from offset 3 to offset 4, and the
			// final text is "aYYbXc" with length 6.
			GCInternal.memmove(start + replacedLength, start + count, (uint)((m_length - startIndex - count) * 2));
			GCInternal.memcpy(start, replaced.begin(), (uint)(replacedLength * 2));
			m_length = replacedLength + (m_length - count);
			return this;
		}

		internal unsafe StringBuilder Append(byte* value, int length, Encoding encoding)
		{
			int charCount = length;
			if (encoding != null)
				charCount = encoding.GetCharCount(value, length);

			int newLength = m_length + charCount;
			if (m_buffer.m_len < newLength)
				InternalEnsureCapacity(newLength);

			char* target = m_buffer.begin() + m_length;
			if (encoding != null)
				encoding.GetChars(value, length, target, charCount);
			else
				for (int i = 0; i < length; i++)
					target[i] = (char)value[i];
			m_length = newLength;
			return this;
		}

		internal unsafe StringBuilder Append(sbyte* value, int length)
		{
			int newLength = m_length + length;
			InternalEnsureCapacity(newLength);
			char* target = m_buffer.begin() + m_length;
			// The conversion from sbyte to char is left to GCInternal.charinit.
			GCInternal.charinit(target, value, length);
			m_length = newLength;
			return this;
		}

		/// <summary>
		/// Shared core for appending a char[] or a string. A null pointer leaves the builder
		/// unchanged.
		/// </summary>
		internal unsafe StringBuilder Append(char* value, int length)
		{
			if (value == null)
				return this;

			int newLength = m_length + length;
			InternalEnsureCapacity(newLength);
			char* target = m_buffer.begin() + m_length;
			GCInternal.memcpy(target, value, (uint)(length * 2));
			m_length = newLength;
			return this;
		}

		public unsafe StringBuilder Append(char[] value)
		{
			if (value == null)
				return this;
			return Append((char*)value.Begin(), value.Length);
		}

		public unsafe StringBuilder Append(string value)
		{
			if (value == null)
				return this;
			return Append(value.begin(), value.m_len);
		}

		public StringBuilder Append(object value)
		{
			if (value == null)
				return this;
			return Append(value.ToString());
		}

		public unsafe StringBuilder Append(char value)
		{
			int newLength = m_length + 1;
			InternalEnsureCapacity(newLength);
			char* target = m_buffer.begin() + m_length;
			*target = value;
			m_length = newLength;
			return this;
		}

		public unsafe StringBuilder Append(char value, int repeatCount)
		{
			if (repeatCount < 0)
				AppDomain.ThrowArgumentOutOfRangeException();

			InternalEnsureCapacity(m_length + repeatCount);
			char* target = m_buffer.begin() + m_length;
			// A repeatCount of 0 writes nothing and leaves the length the same.
			for (char* end = target + repeatCount; target < end; target++)
				*target = value;
			m_length += repeatCount;
			return this;
		}

		public unsafe StringBuilder Append(char[] value, int startIndex, int charCount)
		{
			if (value == null)
			{
				// A null array is allowed only together with a zero startIndex and a zero
				// charCount, and then nothing is appended.
				if (startIndex != 0 || charCount != 0)
					AppDomain.ThrowArgumentNullException();
				return this;
			}
			if (charCount < 0 || startIndex < 0 || startIndex > value.Length - charCount)
				AppDomain.ThrowArgumentOutOfRangeException();

			int newLength = m_length + charCount;
			InternalEnsureCapacity(newLength);
			char* target = m_buffer.begin() + m_length;
			char* source = (char*)value.Begin();
			GCInternal.memcpy(target, source + startIndex, (uint)(charCount * 2));
			m_length = newLength;
			return this;
		}

		public unsafe StringBuilder Append(string value, int startIndex, int count)
		{
			if (value == null)
			{
				if (startIndex != 0 || count != 0)
					AppDomain.ThrowArgumentNullException();
				return this;
			}
			if (count < 0 || startIndex < 0 || startIndex > value.Length - count)
				AppDomain.ThrowArgumentOutOfRangeException();

			int newLength = m_length + count;
			InternalEnsureCapacity(newLength);
			char* target = m_buffer.begin() + m_length;
			char* source = value.begin() + startIndex;
			GCInternal.memcpy(target, source, (uint)(count * 2));
			m_length = newLength;
			return this;
		}

		public StringBuilder AppendLine()
		{
			return Append(Environment.NewLine);
		}

		public StringBuilder AppendLine(string line)
		{
			return Append(line).Append(Environment.NewLine);
		}

		public StringBuilder AppendFormat(string format, params object[] args)
		{
			return AppendFormat((IFormatProvider)null, format, args);
		}

		public StringBuilder AppendFormat(IFormatProvider provider, string format, params object[] args)
		{
			// The text is built by String.Format and then appended as a single string. The
			// overloads above pass a null provider.
			return Append(String.Format(provider, format, args));
		}

		public StringBuilder AppendFormat(string format, object arg0)
		{
			return AppendFormat((IFormatProvider)null, format, new object[] { arg0 });
		}

		public StringBuilder AppendFormat(string format, object arg0, object arg1)
		{
			return AppendFormat((IFormatProvider)null, format, new object[] { arg0, arg1 });
		}

		public StringBuilder AppendFormat(string format, object arg0, object arg1, object arg2)
		{
			return AppendFormat((IFormatProvider)null, format, new object[] { arg0, arg1, arg2 });
		}

		public StringBuilder Insert(int index, char[] value)
		{
			return Insert(index, new string(value));
		}

		public unsafe StringBuilder Insert(int index, string value)
		{
			if (index > m_length || index < 0)
				AppDomain.ThrowArgumentOutOfRangeException();
			// A null or empty value is a no-op, but only after the index check has passed.
			if (value == null || value.m_len == 0)
				return this;

			int insertLength = value.m_len;
			InternalEnsureCapacity(m_length + insertLength);
			char* position = m_buffer.begin() + index;
			// Moves the chars from index onward right by insertLength, then fills the gap. For
			// example, inserting "XY" at 1 into "abc" gives "aXYbc". An index equal to m_length
			// moves nothing, so the call acts like Append.
			GCInternal.memmove(position + insertLength, position, (uint)((m_length - index) * 2));
			GCInternal.memcpy(position, value.begin(), (uint)(insertLength * 2));
			m_length += insertLength;
			return this;
		}

		public unsafe StringBuilder Insert(int index, char value)
		{
			if (index > m_length || index < 0)
				AppDomain.ThrowArgumentOutOfRangeException();

			InternalEnsureCapacity(m_length + 1);
			char* position = m_buffer.begin() + index;
			GCInternal.memmove(position + 1, position, (uint)((m_length - index) * 2));
			*position = value;
			m_length++;
			return this;
		}

		public StringBuilder Insert(int index, object value)
		{
			return Insert(index, value == null ? null : value.ToString());
		}

		public StringBuilder Insert(int index, char[] value, int startIndex, int charCount)
		{
			if (value == null)
			{
				// As with Append, null is accepted only with a zero startIndex and a zero
				// charCount.
				if (startIndex == 0 && charCount == 0)
					return this;
				AppDomain.ThrowArgumentNullException();
			}
			if (charCount < 0 || startIndex < 0 || startIndex > value.Length - charCount)
				AppDomain.ThrowArgumentOutOfRangeException();
			return Insert(index, new string(value, startIndex, charCount));
		}

		private unsafe void NewBuffer(int newSize)
		{
			if (newSize > m_maxCapacity)
				AppDomain.ThrowArgumentOutOfRangeException();

			int size = m_buffer.m_len;
			// Growth doubles the current capacity with a floor of 16, raises the result to newSize
			// if needed, and then caps it at m_maxCapacity. For example, 0 chars needing 1 gives
			// 16, 40 needing 50 gives 80, and 40000 needing 40001 is capped at 65535.
			size = Math.Max(defaultMinCapacity, size * 2);
			size = Math.Max(size, newSize);
			size = Math.Min(size, m_maxCapacity);

			string buffer = GCInternal.Newstr((uint)size);
			// Only the used chars are carried over. The spare area of the new buffer is not filled
			// from the old one.
			GCInternal.memcpy(buffer.begin(), m_buffer.begin(), (uint)(m_length * 2));
			m_buffer = buffer;
		}

		private void InternalEnsureCapacity(int newSize)
		{
			// Reallocates only when the buffer is too small, so repeated small appends reuse the
			// spare room.
			if (newSize > m_buffer.m_len)
				NewBuffer(newSize);
		}
	}
}

/*
 * Mutable character buffer whose storage is a string object, m_buffer, written through the raw
 * pointer m_pBuffer; that string's m_len is the capacity and m_length is the number of characters
 * in use. Every growing operation calls InternalEnsureCapacity before taking a pointer into the
 * buffer, because NewBuffer may swap in a larger string and repoint m_pBuffer. Growth at least
 * doubles the capacity, with a floor of 16, capped by m_maxCapacity, which never exceeds 65535.
 * Edits shift characters with memmove and copy with memcpy, counting two bytes per char. ToString
 * copies the used part, while ToStringFinal hands out the buffer itself.
 */
using Eclr.Internal;
namespace System.Text {
    

    public sealed class StringBuilder 
    {
        //========================constructors===============================

        // Initializes a new instance of the StringBuilder class.
        public StringBuilder() : 
            this(0, defaultMaxCapacity) {}

        // Initializes a new instance of the StringBuilder class using the specified capacity.
        public StringBuilder(Int32 capacity) : 
            this(capacity, defaultMaxCapacity) {}

        // Initializes a new instance of the StringBuilder class using the specified capacity
        // and maximum capacity.
        public unsafe StringBuilder(Int32 capacity, Int32 maxCapacity) {
            // Four checks in turn: both sizes are non-negative, the maximum is not above 65535,
            // and the initial capacity lies within the maximum; for example (32, 16) fails the
            // last check.
            if (capacity<0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (maxCapacity<0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (maxCapacity > defaultMaxCapacity) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (capacity > maxCapacity) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            m_length = 0;
            m_maxCapacity = maxCapacity;
            // Newstr allocates a string of capacity characters to act as storage, and m_pBuffer
            // then points at its first char; the two fields must always be replaced together.
            m_buffer = GCInternal.Newstr((uint)capacity);
            m_pBuffer = GCInternal.charbuffer(m_buffer);
        }

        // Omits the capacity param and uses the default value of 16 instead.
        //
        public StringBuilder(String value):
            this(value, 0, Int32.MinValue, Int32.MinValue) {}

        public StringBuilder(String value, Int32 capacity):
            this(value, 0, Int32.MinValue, capacity) {}

        // Creates a StringBuilder based on the specified substring of the provided string, using
        // the specified capacity.
        //
        public unsafe StringBuilder(String value, Int32 startIndex, Int32 length, Int32 capacity) { 
            // A null value is treated as empty, so new StringBuilder(null) gives an empty builder
            // with capacity 16.
            if (value == null) {
                value = String.Empty;    
            }
            // Int32.MinValue is a sentinel passed by the shorter overloads, meaning the whole
            // string for length and the default of 16 for capacity.
            if (length==Int32.MinValue) {
                length = value.Length;
            }
            if (capacity==Int32.MinValue) {
                capacity = defaultMinCapacity;
            }
            if (startIndex < 0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (length < 0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (capacity < 0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (capacity > defaultMaxCapacity) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            // So far so good.  startIndex==value.Length is intentionally allowed as long as length==0.
            //
            if (startIndex+length > value.m_len) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }        
            // Unlike the two-size constructor, the maximum here is always the default 65535,
            // whatever capacity is passed.
            m_maxCapacity = defaultMaxCapacity;

            m_length = length;

            if (length == 0) { // nothing else to copy.
                m_buffer = GCInternal.Newstr((uint)capacity);
                m_pBuffer = GCInternal.charbuffer(m_buffer);
                return; 
            }

            // The buffer must hold the copied text, so capacity becomes at least length: "hello"
            // with the default 16 gets 16, while a 20-char value gets 20.
            capacity = Math.Max(length, capacity);  
	    m_buffer = GCInternal.Newstr((uint)capacity);
	    m_pBuffer = GCInternal.charbuffer(m_buffer);
	    
	    // Now, copy the actual chars into the correct place.
            GCInternal.memcpy(m_pBuffer,value.begin()+ startIndex,(uint)(length*2));

        }

        //========================properties===============================

        public Int32 MaxCapacity {
            get {
                return m_maxCapacity;
            }
        }

        /// <summary>
        /// Capacity reports the backing string's length. Setting it only grows the buffer, through
        /// NewBuffer's doubling rule, so the result may exceed the value asked for; it never
        /// shrinks the buffer, and a value below Length throws.
        /// </summary>
        public Int32 Capacity {
            get {
                return m_buffer.m_len;    
            }
            set {
                if (value < m_length) {
                    AppDomain.ThrowArgumentException();
                }
                InternalEnsureCapacity(value);
            }
        }

        public Int32 Length {
            get {
                return m_length;
            }
            set {
                if (value < 0 || value > m_maxCapacity) {
                    AppDomain.ThrowArgumentOutOfRangeException();
                }

                // If they are equal then don't bother.
                if (value == m_length) {
                    return;
                }
                
                // Shrinking just moves m_length; the characters past it stay in the buffer but are
                // no longer part of the content.
                if (value < m_length) {
                    InternalEnsureCapacity(value);
                    m_length = value;
                    return;
                }
                // Growing pads with '\0': setting Length from 3 to 5 appends two Char.MinValue
                // characters.
                Append(Char.MinValue, value - m_length);
            }
        }
        [System.Runtime.CompilerServices.IndexerName("Chars")]
        public unsafe char this[int index] {
            get {
                // Casting to uint folds the negative check into one compare: index -1 becomes
                // 4294967295, which is never below m_length.
                if (unchecked((uint)index >= (uint)m_length))
                    AppDomain.ThrowIndexOutOfRangeException();
                
                return m_pBuffer[index];
            }
            set {
                if (unchecked((uint)index >= (uint)m_length)) 
                    AppDomain.ThrowIndexOutOfRangeException();
                m_pBuffer[index] = value;
            }
        }

        /// <summary>
        /// Goes through the Length setter, so the capacity is kept and the buffer is reused.
        /// </summary>
        public StringBuilder Clear() {
            Length = 0;
            return this;
        }
        public unsafe void CopyTo(Int32 sourceIndex, char [] destination, Int32 destinationIndex, Int32 count) {
            if (destination == null) {
                AppDomain.ThrowArgumentNullException();
            }
            // The bounds are written as subtractions such as m_length - count < sourceIndex, so no
            // sum of two large values can overflow; with count 0, indices up to the ends pass and
            // nothing is copied.
            if ((m_length - count < sourceIndex) || (destination.Length - count < destinationIndex) ||
                (sourceIndex < 0) || (destinationIndex < 0) || (count < 0))
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            // memcpy takes a byte count, hence count*2 for two-byte chars, and the destination
            // pointer is offset by destinationIndex chars.
            GCInternal.memcpy(((short *)destination.Begin())+destinationIndex,m_pBuffer+ sourceIndex, (uint)(count*2));
        }
        public override unsafe String ToString() {
            // Copies only the m_length used characters into a new string, so later edits to the
            // builder do not reach the result.
            return GCInternal.Newstr(m_pBuffer,(uint)m_length);
        }

        internal String ToStringFinal() {
            // The builder's own buffer is returned after its length field is cut to m_length, so
            // no copy is made; the ushort cast fits because capacity never exceeds 65535, and any
            // later write through m_pBuffer would show in the returned string.
            m_buffer.m_len = (ushort)m_length;
            return m_buffer;
        }
        
        public String ToString(Int32 startIndex, Int32 length) {
            if ((startIndex < 0) ||
                (length < 0) ||
                (startIndex > m_length-length)) 
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            // The full range reuses ToString; any other range is cut straight out of m_buffer,
            // which the check above keeps within the first m_length characters.
            if (startIndex==0 && length==m_length) {
                return ToString();
            }
            return m_buffer.Substring(startIndex, length);
        }
        
        public Int32 EnsureCapacity(Int32 capacity) {
            if (capacity < 0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            // Returns the resulting capacity, which may be larger than asked: capacity 16 with a
            // request of 20 gives 32 through the doubling in NewBuffer.
            if (capacity <= m_buffer.m_len) {
                return m_buffer.m_len;
            }
            InternalEnsureCapacity(capacity);
            return m_buffer.m_len;
        }
        
        public unsafe StringBuilder Remove(Int32 startIndex, Int32 length) {
            if (startIndex < 0 || length < 0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (startIndex + length > m_length) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }

            char* dst = m_pBuffer + startIndex;
            // Shifts the tail left over the removed span: "abcdef" with Remove(1, 2) moves the
            // three chars "def" to index 1, giving "adef" with length 4.
            GCInternal.memmove(dst, dst+length, (uint)((m_length-(startIndex + length))*2));
            m_length -= length;
            
            return this;
        }

        public StringBuilder Replace(char oldChar, char newChar) {
            return Replace(oldChar, newChar, 0, m_length);
        }



        public unsafe StringBuilder Replace(char oldChar, char newChar, Int32 startIndex, Int32 count) {
            if (startIndex < 0 || count < 0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            if (startIndex + count > m_length) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
          
            char* chars = m_pBuffer;
            // Replacement happens in place within [startIndex, startIndex+count), and the buffer
            // never grows.
            for (int i=startIndex; i<startIndex+count; i++) {
                if (chars[i] == oldChar) {
                    chars[i] = newChar;
                }
            }
            return this;
        }

        public StringBuilder Replace(String oldValue, String newValue) {
            return Replace(oldValue, newValue, 0, m_length);
        }

                
        public unsafe StringBuilder Replace(String oldValue, String newValue, Int32 startIndex, Int32 count) {
	    if (oldValue == null) {
	    	AppDomain.ThrowArgumentNullException();
	    }
	    if (startIndex < 0 || count < 0) {
                AppDomain.ThrowArgumentOutOfRangeException();
	    }
	    if (startIndex + count > m_length) {
                AppDomain.ThrowArgumentOutOfRangeException();
	    }
	    // An empty oldValue cannot be searched for and is rejected.
	    if (oldValue.m_len == 0) {
                AppDomain.ThrowArgumentException();
	    }

        // A search of the range first lets the no-match case return without allocating.
        if (m_buffer.IndexOf(oldValue, startIndex, count) < 0)
            return this;

        // The range is copied out, replaced as a whole string, and then spliced back into the
        // buffer.
        String current = m_buffer.Substring(startIndex, count);
        String replacement = current.Replace(oldValue, newValue);

        // String.Replace will return the same String object if no
        // replacement was done, so check for that.
        if (Object.ReferenceEquals(current, replacement))
            return this;

        int newLen = replacement.m_len;
        // Capacity is ensured before buff is taken, because growing replaces m_pBuffer; the new
        // length is the replacement's length plus the text outside the range.
        InternalEnsureCapacity(newLen + m_length - count);

        char* buff = m_pBuffer + startIndex;
        // The tail after the range moves to just past where the new text will end, then the
        // replacement is copied over the range; "aXb" with X replaced by YY over the whole range
        // gives newLen 4, an empty tail and length 4.
        GCInternal.memmove(buff + newLen, buff + count, (uint)((m_length-startIndex-count)*2));
        GCInternal.memcpy(buff, replacement.begin(), (uint)(newLen*2));

        m_length = newLen + (m_length - count);

        return this;
    }

        //
        // APPEND METHODS
        //
        internal unsafe StringBuilder Append(Byte* value, Int32 length, Encoding encoding) {
            // Without an encoding, each byte becomes one char with the same numeric value. With
            // one, the encoding first counts the chars the bytes decode to, so the buffer can be
            // sized before decoding straight into it.
            Int32 count = length;
            
            if (encoding != null) {
                count = encoding.GetCharCount(value, length);
            }

            Int32 newLen = m_length + count;
	    InternalEnsureCapacity(newLen);
            char* cp = m_pBuffer + m_length;
            if (encoding != null) {
                encoding.GetChars(value, length, cp, count);
            } else {
                for (int i = 0; i < length; i++) {
                    cp[i] = (char)value[i];
                }
            }
            m_length = newLen;

            return this;
        }
        
        // We don't do a fast check for null as that should have already been done.
        internal unsafe StringBuilder Append(SByte* value, Int32 length) {
            
            // The conversion of the signed bytes is left to GCInternal.charinit, which writes
            // length chars after the current content.
            Int32 newLen = m_length + length;
            InternalEnsureCapacity(newLen);

            char* cp = m_pBuffer + m_length;
            GCInternal.charinit(cp, value, length);

            m_length = newLen;
            return this;
        }

        /// <summary>
        /// This is the core copy used by the char[] and String overloads: it ensures room, then
        /// copies length chars (length*2 bytes) after the current content.
        /// </summary>
        internal unsafe StringBuilder Append(Char* value, Int32 length) {
            int newLength = m_length + length;
            InternalEnsureCapacity(newLength);
            char* dst = m_pBuffer + m_length;
            GCInternal.memcpy(dst, value, (uint)(length * 2));
            m_length = newLength;
            return this;
        }
        
        

  

        /// <summary>
        /// A null array appends nothing instead of throwing.
        /// </summary>
        public unsafe StringBuilder Append(char[] value) {
            if (value == null) {
                return this;
            }
            return Append((char*)value.Begin(), value.Length);
        }

        /// <summary>
        /// A null string appends nothing; otherwise the string's chars are copied through the
        /// pointer overload, using its cached m_len.
        /// </summary>
        public unsafe StringBuilder Append(String value) {
            if (value==null) {
                return this;
            }

            // Length is cached in the string so we can access it directly and
            // save the additional overhead in the call.
            return Append(GCInternal.charbuffer(value), (int)value.m_len);
        }

        /// <summary>
        /// Null appends nothing; any other object contributes its ToString text.
        /// </summary>
        public StringBuilder Append(object value) {
            if (value == null) {
                return this;
            }
            return Append(value.ToString());
        }

        /// <summary>
        /// The pointer is read only after the capacity check, since NewBuffer may move the buffer.
        /// </summary>
        public unsafe StringBuilder Append(char value) {
            int newLength = m_length + 1;
            InternalEnsureCapacity(newLength);
            char* dst = m_pBuffer + m_length;
            dst[0] = value;
            m_length = newLength;
            return this;
        }

        public unsafe StringBuilder Append(char value, int repeatCount) {
            if (repeatCount < 0) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            // A repeatCount of 0 changes nothing; the fill loop writes value into each new slot up
            // to dst + repeatCount.
            int newLength = m_length + repeatCount;
            InternalEnsureCapacity(newLength);
            char* dst = m_pBuffer + m_length;
            for (char* end = dst + repeatCount; dst < end; dst++) {
                *dst = value;
            }
            m_length = newLength;
            return this;
        }

        public unsafe StringBuilder Append(char[] value, Int32 startIndex, Int32 charCount) {
            if (value == null) {
                // A null array is tolerated only as the empty request (0, 0); anything else
                // throws.
                if (startIndex == 0 && charCount == 0) {
                    return this;
                }
                else {
                    AppDomain.ThrowArgumentNullException();
                }
            }
            // The test startIndex > value.Length - charCount checks the end of the span without a
            // sum that could overflow; for example, length 5, start 3 and count 3 fail because 3 >
            // 2.
            if (charCount < 0 || startIndex < 0 || startIndex > (value.Length-charCount)) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            int newLength = m_length + charCount;
            InternalEnsureCapacity(newLength);
            char* dst = m_pBuffer + m_length;
            char* src = (char*)value.Begin();
            GCInternal.memcpy(dst, src + startIndex, (uint)(charCount * 2));
            m_length = newLength;
            return this;
        }

        public unsafe StringBuilder Append(String value, Int32 startIndex, Int32 count) {
            if (value == null) {
                if (startIndex == 0 && count == 0) {
                    return this;
                }
                else {
                    AppDomain.ThrowArgumentNullException();
                }
            }
            // The same span rule as the char[] overload applies, measured against value.Length.
            if (count < 0 || startIndex < 0 || startIndex > (value.Length-count)) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            int newLength = m_length + count;
            InternalEnsureCapacity(newLength);
            char* dst = m_pBuffer + m_length;
            // The source pointer is offset by startIndex chars before count chars are copied.
            char* src = GCInternal.charbuffer(value) + startIndex;
            GCInternal.memcpy(dst, src, (uint)(count * 2));
            m_length = newLength;
            return this;
        }

        public StringBuilder AppendLine() {
            return Append(Environment.NewLine);
        }

        public StringBuilder AppendLine(string line) {
            // A null line still gets the newline, since Append(null) appends nothing.
            return Append(line).Append(Environment.NewLine);
        }
        
        public StringBuilder AppendFormat(string format, params object[] args) {
            // The overloads without a provider pass null and pack their arguments into an array;
            // String.Format does all the formatting and its result is appended.
            return AppendFormat((IFormatProvider)null, format, args);
        }
        
        public StringBuilder AppendFormat(IFormatProvider provider, String format, params Object[] args) {
            return Append(String.Format(provider, format, args));
        }

        public StringBuilder AppendFormat(string format, object arg0) {
            return AppendFormat((IFormatProvider)null, format, new object[] {arg0});
        }
        
        public StringBuilder AppendFormat(string format, object arg0, object arg1) {
            return AppendFormat((IFormatProvider)null, format, new object[] {arg0,arg1});
        }

        public StringBuilder AppendFormat(string format, object arg0, object arg1, object arg2) {
            return AppendFormat((IFormatProvider)null, format, new object[] {arg0,arg1,arg2});
        }

        // INSERT

        public StringBuilder Insert(Int32 index, char [] value) {
            // The array is turned into a string and inserted by the string overload, which does
            // the index check.
            return Insert(index, new String(value));
        }

        public unsafe StringBuilder Insert(int index, string value) {
            // The unsigned compare rejects negatives and allows index == m_length, which inserts
            // at the end.
            if ((uint)index > (uint)m_length) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            // Null or empty text leaves the builder unchanged, but only after the index check, so
            // a bad index still throws.
            if (value == null || value.m_len == 0) {
                return this;
            }
            int insertLength = value.m_len;
            // Capacity comes first, because the shift writes past the old end and growing moves
            // m_pBuffer.
            InternalEnsureCapacity(m_length + insertLength);
            char* dst = m_pBuffer + index;
            // The tail moves right by insertLength with memmove, since source and destination
            // overlap, then the new text fills the gap: "abc" with Insert(1, "XY") gives "aXYbc".
            GCInternal.memmove(dst + insertLength, dst, (uint)((m_length - index) * 2));
            GCInternal.memcpy(dst, GCInternal.charbuffer(value), (uint)(insertLength*2));
            m_length += insertLength;
            return this;
        }

        // We can be more efficient if we're inseting a single character since we can ignore overlap.
        public unsafe StringBuilder Insert(int index, char value) {
            if ((uint)index > (uint)m_length) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            
            InternalEnsureCapacity(m_length + 1);
            char* dst = m_pBuffer + index;
            
            // Shifts the tail one char to the right before storing value at index.
            GCInternal.memmove(dst + 1, dst, (uint)((m_length - index) * 2));
            *dst = value;
            m_length++;
            return this;
        }

        public StringBuilder Insert(int index, object value) {
            // Null maps to a null string, which the string overload ignores after checking the
            // index.
            return Insert(index, value == null ? null : value.ToString());
        }

        public StringBuilder Insert(Int32 index, char [] value, Int32 startIndex, Int32 charCount)
        {
            if (value == null) 
            {
                if (startIndex != 0 || charCount != 0) 
                {
                    AppDomain.ThrowArgumentNullException();
                }
                else
                {
                    return this;
                }
            }

            // Checks the span within value before building the substring; index itself is checked
            // by the string overload.
            if ((charCount < 0) || (startIndex < 0) || (startIndex > value.Length - charCount))
            {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            // Range check happens in Insert().
            return Insert(index, new String(value, startIndex, charCount));
        }

        //**********************************
        // Private Methods
        //**********************************

        [Eclr.Internal.SkipLocalRoot]
        private unsafe void NewBuffer(Int32 newSize) {
   
            // A request above m_maxCapacity throws rather than being clamped.
            if (newSize > m_maxCapacity) {
                AppDomain.ThrowArgumentOutOfRangeException();
            }
            Int32 newBufferLen = m_buffer.m_len; 
            // The new size is the larger of double the old capacity (at least 16) and the request,
            // capped at m_maxCapacity: capacity 16 with request 17 gives 32, and capacity 40000
            // with request 40001 gives 65535.
            newBufferLen = Math.Max(defaultMinCapacity,newBufferLen*2);
            newBufferLen = Math.Max(newSize,newBufferLen);
            newBufferLen = Math.Min(m_maxCapacity,newBufferLen);
            
	   	string tempString = GCInternal.Newstr((uint)newBufferLen);
	    	char* tempPtr = GCInternal.charbuffer(tempString);
	    	// Only the m_length used chars are copied, then both fields switch to the new string
	    	// together.
	    	GCInternal.memcpy(tempPtr, m_pBuffer,(uint)(m_length*2));
		m_pBuffer = tempPtr;
		m_buffer = tempString;        
        }

        // Private helper function that expands the StringBuilder.  
        private void InternalEnsureCapacity(Int32 newSize) {
            // Does nothing when the buffer already holds newSize chars, so callers can call it on
            // every write.
            if (newSize > m_buffer.m_len) {
                NewBuffer(newSize);
            }
        }

        /// <summary>
        /// There is no bounds check, so the caller must pass an index inside the buffer.
        /// </summary>
        internal unsafe char Get_Unchecked(int index) {                                   
            return m_pBuffer[index];
        }
        //**********************************
        // Instance Data 
        //**********************************
        const int defaultMaxCapacity = 65535; 				// Default maximum capacity of a buffer
        const int defaultMinCapacity = 16;  				// Default minimum capacity of a buffer


        string 	m_buffer;                    // The character buffer. This is always NON-NULL during operation.
	/// <summary>
	/// Points at m_buffer's first char and must be reassigned whenever m_buffer is.
	/// </summary>
	unsafe char*	m_pBuffer;
        int m_maxCapacity;		    // This denotes the maximum size of the buffer


          /// <summary>
          /// Stays between 0 and m_buffer.m_len; characters at or beyond it are not content.
          /// </summary>
          int m_length;			    // The number of characters in use
    }
}

/*
 * Base encoder whose conversion calls forward to the Encoding given at construction, passing
 * itself as an EncoderBase so that encoders carrying state can take part; an encoder not derived
 * from EncoderBase passes null. Each GetByteCount and GetBytes overload calls Reset in a finally
 * block when flush is true, so state is cleared even if the encoding throws. The array overloads
 * pin the arrays and hand pointers on to the pointer overloads or to the encoding.
 */
using System.Runtime.Versioning;
namespace System.Text {
	[Serializable]
	[ComVisible (true)]
	public abstract class Encoder {
		private Encoding encoding;
		
		internal Encoder(Encoding encoding) {
			// A null encoding is refused here, so later calls can use the field without a check.
			if (encoding == null) {
				throw new ArgumentNullException();
			}
			this.encoding = encoding;
		}

		internal Encoding Encoding {
			get {
				return encoding;
			}
		}

		public virtual void Reset() {}

		public virtual unsafe int GetByteCount(char* chars, int count, bool flush) {
			try {
				return encoding.GetByteCount(chars, 0, count, this as EncoderBase);
			} finally {
				if (flush) Reset();
			}
		}

		public virtual unsafe int GetByteCount(char[] chars, int index, int count, bool flush) {
			try {
				fixed (char* pinnedBuf = chars) {
					return encoding.GetByteCount(pinnedBuf, index, count, this as EncoderBase);
				}
			} finally {
				if (flush) Reset();
			}
		}

		public virtual unsafe int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex, bool flush) {
			try {
				fixed (char* pinnedChars = chars) {
					fixed (byte* pinnedBytes = bytes) {
						// The capacity passed is all the room from byteIndex to the end of the
						// array, not a count the caller gave.
						return encoding.GetBytes(pinnedChars + charIndex, charCount, pinnedBytes + byteIndex, bytes.Length - byteIndex, this as EncoderBase);
					}
				}
			} finally {
				if (flush) Reset();
			}
		}

		public virtual unsafe int GetBytes(char* chars, int charCount, byte* bytes, int byteCount, bool flush) {
			try {
				return encoding.GetBytes(chars, charCount, bytes, byteCount, this as EncoderBase);
			} finally {
				if (flush) Reset();
			}
		}

		public virtual unsafe void Convert(char[] chars, int charIndex, int charCount,
		                                   byte[] bytes, int byteIndex, int byteCount, bool flush,
		                                   out int charsUsed, out int bytesUsed, out bool completed) {
			if (chars == null || bytes == null) {
				throw new ArgumentNullException();
			}
			if (charIndex < 0 || charCount < 0) {
				throw new ArgumentOutOfRangeException();
			}
			if (byteIndex < 0 || byteCount < 0) {
				throw new ArgumentOutOfRangeException();
			}
			// Ranges are checked before pinning, because the pointer overload cannot see the array
			// lengths.
			if (chars.Length - charIndex < charCount) {
				throw new ArgumentOutOfRangeException();
			}
			if (bytes.Length - byteIndex < byteCount) {
				throw new ArgumentOutOfRangeException();
			}

			fixed (byte* pbytes = bytes) {
				fixed (char* pchars = chars) {
					Convert(pchars + charIndex,
	                                        charCount,
	                                        pbytes + byteIndex,
	               	                        byteCount,
	               	                        flush,
	               	                        out charsUsed,
	               	                        out bytesUsed,
        	               			out completed);
				}
			}
		}
		
		public virtual unsafe void Convert(char *chars, int charCount,
						   byte *bytes, int byteCount, bool flush,
						   out int charsUsed, out int bytesUsed, out bool completed) {
			if (bytes == null || chars == null) {
				throw new ArgumentNullException();
			}
			if (charCount < 0 || byteCount < 0) {
				throw new ArgumentOutOfRangeException();
			}

			charsUsed = 0;
			bytesUsed = 0;
			completed = false;

			// Default implementation attempts to use all of the provided chars, and
			// returns with completed == false if destination buffer is too small.

			charsUsed = charCount;
			// Halves the char count until the encoded size fits. With a one-byte-per-char
			// encoding, 10 chars and 4 bytes try 10, then 5, then 2, writing 2 bytes with
			// completed false.
			while (charsUsed > 0) {
				if (GetByteCount(chars, charsUsed, false) <= byteCount) {
					bytesUsed = GetBytes(chars, charsUsed, bytes, byteCount, false);
					completed = (charsUsed == charCount) ? true : false;
					break;
				}
				charsUsed /= 2; // This is a bit inefficient, but conversion is really a Stream concept anyway.
			}
			
			if (flush) Reset();

			// When nothing was written, which includes zero chars or a buffer too small for even
			// one char, the call fails with ArgumentException.
			if (bytesUsed == 0) {
				throw new ArgumentException();
			}
		}
	}
}

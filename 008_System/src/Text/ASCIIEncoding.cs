/*
 * Implements 7-bit ASCII on code page 20127 with exactly one byte per char, so counts and maximum
 * counts equal the input length. Encoding writes chars at or above 0x80 as '?'. Decoding writes
 * bytes at or above 0x80 as the decoder's first replacement char, or '?' when there is none. Both
 * copy loops stop at the smaller of the two lengths.
 */
using System.Runtime.Versioning;

namespace System.Text {
	[ComVisible (true)]
	[Serializable]
	public class ASCIIEncoding : Encoding {
		private const int ASCII_CODE_PAGE = 20127;

		static EncodingInfo info;

		public ASCIIEncoding () : base (ASCII_CODE_PAGE)
		{
		}

		private ASCIIEncoding (ASCIIEncoding arg) : base (ASCII_CODE_PAGE)
		{ }

		/// <summary>
		/// Created on first access and kept in the static field for later calls.
		/// </summary>
		internal static EncodingInfo Info {
			get {
				if (info == null) {
					info = new EncodingInfo (
						ASCII_CODE_PAGE, "US-ASCII",
						"us-ascii");
				}
				return info;
			}
		}

		public override bool IsSingleByte {
			get {
				return true;
			}
		}

		public override int GetMaxByteCount(int charCount)
		{
			if (charCount < 0) {
				throw new ArgumentOutOfRangeException();
			}
			return charCount;
		}

		public override int GetMaxCharCount(int byteCount)
		{
			if (byteCount < 0) {
				throw new ArgumentOutOfRangeException();
			}
			return byteCount;
		}

		public override Encoder GetEncoder()
		{
			return new DefaultEncoder(this);
		}

		public override Decoder GetDecoder()
		{
			return new ASCIIDecoder(this);
		}

		public override Object Clone()
		{
			return new ASCIIEncoding(this);
		}

		internal override unsafe int GetBytes(char* chars, int charCount, byte* bytes, int byteCount, Encoder encoder)
		{
			return GetBytesInternal(chars, charCount, bytes, byteCount, encoder);
		}

		/// <summary>
		/// The index is not used; each char yields one byte, so the count is the answer.
		/// </summary>
		internal unsafe override int GetByteCount(char* chars, int index, int count, Encoder encoder)
		{
			return count;
		}

		internal unsafe override int GetCharCount(byte* bytes, int index, int count, Decoder decoder)
		{
			return count;
		}

		internal unsafe override int GetChars(byte* bytes, int byteCount, char* chars, int charCount, Decoder decoder)
		{
			return GetCharsInternal(bytes, byteCount, chars, charCount, decoder);
		}

		private unsafe int GetBytesInternal(char* chars, int charCount, byte* bytes, int byteCount, Encoder encoder)
		{
			if (bytes == null) {
				throw new ArgumentNullException();
			}
			if (charCount < 0) {
				throw new ArgumentOutOfRangeException();
			}
			if (byteCount < 0) {
				throw new ArgumentOutOfRangeException();
			}

			// Output stops at the smaller length: 5 chars into a 3-byte buffer writes 3 bytes and
			// returns 3.
			int copyCount = charCount < byteCount ? charCount : byteCount;
			for (int i = 0; i < copyCount; ++i)
			{
				char c = *chars;
				if (c < 0x80) {  // Valid ASCII chars
					*bytes = (byte)c;
				} else {
					// Non-ASCII chars become '?'
					*bytes = 0x3F;
				}
				++chars;
				++bytes;
			}
			return copyCount;
		}

		private unsafe int GetCharsInternal(byte* bytes, int byteCount, char* chars, int charCount, Decoder decoder)
		{
			if (bytes == null) {
				throw new ArgumentNullException();
			}
			if (chars == null) {
				throw new ArgumentNullException();
			}
			if (charCount < 0) {
				throw new ArgumentOutOfRangeException();
			}
			// Because byteCount may not exceed charCount, every input byte gets a char, so the
			// result always equals byteCount.
			if (byteCount < 0 || byteCount > charCount) {
				throw new ArgumentOutOfRangeException();
			}

			// A decoder with a replacement string supplies its first char; a null decoder, or one
			// without a replacement string, falls back to '?'. ASCIIDecoder passes "?" as its
			// replacement string, so both cases give the same char.
			char replacementChar = decoder != null && decoder.HasReplacementString ? decoder.ReplacementString[0] : (char)0x3F;
			int copyCount = charCount < byteCount ? charCount : byteCount;
			for (int i = 0; i < copyCount; ++i) {
				char c = (char)*bytes;
				if (c < 0x80) {  // Valid ASCII chars
					*chars = c;
				} else {
					*chars = replacementChar;
				}
				++bytes;
				++chars;
			}
			return copyCount;
		}
	}
}

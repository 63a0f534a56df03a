using System;

namespace System.Text
{
//
// The EncoderBase class is an internal base class for text encoders under System.Text.
// This base class implements the general departures from behavior specified for the
// base Encoder class.
//
internal abstract class EncoderBase : Encoder
{
    /// <summary>
    /// A value of 0 means no char is pending, so a real U+0000 cannot be held here.
    /// </summary>
    private char remainingChar = (char)0x0;	// temporarily holds an unpaired surrogate
    //
    // Current count of converted characters from the previous call to Convert().
    // This is different from the number of characters converted so far because of
    // how the 'flush' semantics are enforced. We'll only accept flush from the caller
    // if enough space was available to convert all characters.
    // 
    private int convertedCharsCount = 0;

    internal EncoderBase(Encoding encoding) : base(encoding)
    {}

    internal char RemainingChar {
	get {
	    return remainingChar;
	}
	set {
	    remainingChar = value;
	}
    }

    internal bool HasRemainingChar {
	get {
	    return remainingChar != (char)0x0;
	}
    }

    internal int ConvertedCharsCount {
	get {
	    return convertedCharsCount;
	}
	set {
	    convertedCharsCount = value;
	}
    }

    public override void Reset()
    {
	this.remainingChar = (char)0x0;
	this.convertedCharsCount = 0;
	base.Reset();
    }

    public unsafe override void Convert(char *chars, int charCount,
					byte *bytes, int byteCount, bool flush,
					out int charsUsed, out int bytesUsed, out bool completed)
    {
	if (bytes == null || chars == null) {
	    throw new ArgumentNullException();
	}
	if (charCount < 0 || byteCount < 0) {
	    throw new ArgumentOutOfRangeException();
	}

	// The encoding's GetBytes is expected to update convertedCharsCount, and charsUsed is read
	// from it afterwards.
	this.convertedCharsCount = 0;
	bytesUsed = this.Encoding.GetBytes(chars, charCount, bytes, byteCount, this);
	charsUsed = this.convertedCharsCount;
	completed = (charsUsed == charCount) ? true : false;
	// Reset also clears any pending surrogate, so a flush drops a half pair.
	if (flush) Reset();
    }

    internal void ResetRemainingChar() {
	remainingChar = (char)0x0;
    }
}
}

/*
 * A UTF-8 encoding whose conversions are all passed to UTF8Converter along with its flags:
 * throwOnInvalidBytes for bad input, and ignoreBomOrPreamble, which this class never changes from
 * true, for decoding. Counting calls use the same routines with a null output pointer and zero
 * capacity, after shifting the input pointer by index. It also supplies the optional preamble,
 * worst-case size bounds, and encoder and decoder objects bound to this instance.
 */
namespace System.Text{
	
	public class UTF8Encoding: Encoding{
		
		
		private const int codepage=65001;
		private static EncodingInfo info;
		
		private bool emitUTF8Preamble;
		private bool throwOnInvalidBytes=false;
		
		public UTF8Encoding():this(false){}
		
		public UTF8Encoding(bool emitUTF8Preamble):this (emitUTF8Preamble,false){}
		private bool ignoreBomOrPreamble=true;
		
		public UTF8Encoding(bool emitUTF8Preamble,bool throwOnInvalidBytes):base(codepage){
			this.emitUTF8Preamble=emitUTF8Preamble;
			this.throwOnInvalidBytes=throwOnInvalidBytes;
		}
		
		
		public UTF8Encoding(UTF8Encoding arg):base(codepage){
			emitUTF8Preamble=arg.emitUTF8Preamble;
			throwOnInvalidBytes=arg.throwOnInvalidBytes;
		}
		
		
		internal static EncodingInfo Info{
			get{
				// Created on first use, then cached in the static field.
				if(info==null){
					info=new EncodingInfo(codepage,"utf-8","Unicode (UTF-8)");	
				}
				return info;
			}
		}
		
		internal override unsafe int GetChars(
					byte *bytes, 
					int byteCount, 
					char *chars,
					int charCount, 
					Decoder decoder){
				return UTF8Converter.Decode(
					bytes,
					byteCount,
					chars,
					charCount, 
					decoder as DecoderBase, 
					throwOnInvalidBytes,
					ignoreBomOrPreamble);

		}
	

		internal override unsafe int GetCharCount(
					byte *bytes, 
					int index, 
					int count, 
					Decoder decoder){
				// This is a counting pass: there is no output buffer, and invalid bytes never
				// throw here.
				return UTF8Converter.Decode(
					bytes+index,
					count,
					null,
					0, 
					decoder as DecoderBase,
					false,
					ignoreBomOrPreamble);

		}
		
override public byte[] GetPreamble() {
    if (emitUTF8Preamble) {
        // These three bytes are the UTF-8 byte order mark, returned only when the instance was
        // built to emit it.
        byte[] preamble = {0xef, 0xbb, 0xbf};
        return preamble; 
    } else return s_emptyByteArray;
}

override public int GetMaxByteCount(int charCount) {
    // Allows three bytes per char plus one spare char: 10 chars give 33.
    return 3*(charCount+1);
}

override public int GetMaxCharCount(int byteCount) {
    return byteCount+1;
}

override public Encoder GetEncoder() 
    { return new DefaultEncoder(this); }


override public Decoder GetDecoder() {
       
        return new DefaultDecoder(this);
    }
    
override public Object Clone() {
        // The copy constructor carries over both constructor flags.
        UTF8Encoding that = new UTF8Encoding(this);

        return that;
   }
  
internal unsafe override int GetBytes(char* chars, int charCount, byte* bytes, int byteCount, Encoder encoder)
{
    return UTF8Converter.Encode(chars, charCount, bytes, byteCount, encoder as EncoderBase, throwOnInvalidBytes);
}

internal unsafe override int GetByteCount(char* chars, int index, int count, Encoder encoder)
{
    return UTF8Converter.Encode(chars+index, count, null, 0, encoder as EncoderBase, throwOnInvalidBytes);
}
}
}

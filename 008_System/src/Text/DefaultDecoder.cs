/*
 * Decoder that adds nothing to DecoderBase beyond binding it to an encoding.
 */
using Eclr.Internal;

namespace System.Text{
	
	class DefaultDecoder:DecoderBase{
		
		internal DefaultDecoder(Encoding encoding):base(encoding){}
}
}

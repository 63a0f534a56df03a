namespace System.Text {
    /// <summary>
    /// Base of the decoders of the multi-byte encodings, which use their own replacement.
    /// </summary>
    internal abstract class DecoderBase : Decoder {
        internal DecoderBase(Encoding encoding) : base(encoding, null) {
        }
    }
}

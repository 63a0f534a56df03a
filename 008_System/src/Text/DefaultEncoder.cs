namespace System.Text {
    /// <summary>
    /// Adds nothing to EncoderBase; it only binds an encoder to the given encoding.
    /// </summary>
    internal class DefaultEncoder : EncoderBase {
        internal DefaultEncoder(Encoding encoding) : base(encoding) {
        }
    }
}

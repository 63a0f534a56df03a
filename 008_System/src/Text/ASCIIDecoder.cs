/*
 * ASCII decoder whose replacement string for non-ASCII bytes is "?".
 */
namespace System.Text
{
    internal sealed class ASCIIDecoder : Decoder
    {
	private const string replacementString = "?";

	internal ASCIIDecoder(ASCIIEncoding encoding) : base(encoding, replacementString)
	{
	}
    }
}

/*
 * Pairs a message text with an array of 16-bit diagnostic codes.
 */
namespace PLCnextBase.Internals
{
	public struct Result
	{
		public string message;
		public ushort[] DiagCodes;
	}
}

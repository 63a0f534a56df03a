// Stand-in for the embedded CLR SDK's EclrHelper.json.EclrJsonException: the coded error of the
// JSON helpers (EclrJSON, IecStringUtil).
namespace EclrHelper.json
{
    /// <summary>
    /// Error of a JSON conversion, with its code. Codes: 258 (0x0102) a parameter is empty,
    /// 259 (0x0103) the result variable is too small or of no usable type, 768 (0x0300) a JSON
    /// value does not match the structure member it belongs to
    /// </summary>
    public class EclrJsonException : CodeBasedException
    {
        internal const ushort ParameterTooSmall = 0x0103;
        internal const ushort ValueMismatch = 0x0300;

        public EclrJsonException(string message, ushort errCode)
            : base(message, errCode)
        {
        }
    }
}

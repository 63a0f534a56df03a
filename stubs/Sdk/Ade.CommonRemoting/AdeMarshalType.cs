// Stand-in for the remoting SDK's AdeMarshalType (Ade.CommonRemoting): how a string or array
// slot is encoded. The in-process transport passes values as they are.
namespace Ade.CommonRemoting
{
    /// <summary>
    /// Encoding of a string or array slot; Normal is 0, as the proxies pass a literal 0
    /// </summary>
    public enum AdeMarshalType
    {
        Normal = 0,
        Ansistring = 1,
        ByFixedLengthValue = 2
    }
}

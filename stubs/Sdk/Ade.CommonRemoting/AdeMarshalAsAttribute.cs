// Stand-in for the remoting SDK's AdeMarshalAsAttribute (Ade.CommonRemoting): fixed-length
// marshalling of a field, parameter or return value of a service contract.
using System;

namespace Ade.CommonRemoting
{
    /// <summary>
    /// Marks a contract slot as marshalled with the given type and length
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class AdeMarshalAsAttribute : Attribute
    {
        public AdeMarshalAsAttribute(AdeMarshalType marshalType, int length)
        {
        }
    }
}

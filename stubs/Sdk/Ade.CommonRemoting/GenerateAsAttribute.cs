// Stand-in for the remoting SDK's GenerateAsAttribute (Ade.CommonRemoting): a code-generator
// hint that an array is streamed as an enumerator. It has no runtime role.
using System;

namespace Ade.CommonRemoting
{
    /// <summary>
    /// Names the type the generator uses for a contract parameter or return value
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GenerateAsAttribute : Attribute
    {
        public GenerateAsAttribute(Type type)
        {
        }
    }
}

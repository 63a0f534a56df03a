// Stand-in for the remoting SDK's RemotingServiceAttribute (Ade.CommonRemoting): marks a service
// contract and names its provider.
using System;

namespace Ade.CommonRemoting
{
    /// <summary>
    /// Marks an interface as a remote service contract of the named provider
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class RemotingServiceAttribute : Attribute
    {
        public RemotingServiceAttribute(string serviceProviderName)
        {
        }
    }
}

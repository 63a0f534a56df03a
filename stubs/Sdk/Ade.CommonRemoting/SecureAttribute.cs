// Stand-in for the remoting SDK's SecureAttribute (Ade.CommonRemoting): a service that needs a
// secure session. The in-process transport has no sessions.
using System;

namespace Ade.CommonRemoting
{
    /// <summary>
    /// Marks a service contract as needing a secure session
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class SecureAttribute : Attribute
    {
    }
}

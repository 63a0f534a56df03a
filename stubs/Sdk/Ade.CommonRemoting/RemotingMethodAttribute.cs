// Stand-in for the remoting SDK's RemotingMethodAttribute (Ade.CommonRemoting): the method id a
// proxy sends for a contract method.
using System;

namespace Ade.CommonRemoting
{
    /// <summary>
    /// Gives a contract method the id its proxy passes to RemotingProxyBase.Invoke
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RemotingMethodAttribute : Attribute
    {
        private readonly int id;

        public RemotingMethodAttribute(int id)
        {
            this.id = id;
        }

        public int Id
        {
            get { return id; }
        }
    }
}

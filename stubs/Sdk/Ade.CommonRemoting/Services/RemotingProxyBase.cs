// Stand-in for the remoting SDK's RemotingProxyBase (Ade.CommonRemoting.Services): the base of
// the generated service proxies. Invoke delivers the call in process to the service object
// behind the proxy's handles.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Ade.CommonRemoting.Internal;

namespace Ade.CommonRemoting.Services
{
    /// <summary>
    /// Base of a service proxy. The method called is the one of the proxy's service contract
    /// (an interface marked [RemotingService]) whose [RemotingMethod] id equals the id passed to
    /// Invoke.
    /// </summary>
    public class RemotingProxyBase
    {
        private short serviceHandle;
        private short serviceProviderHandle;
        private RemotingStream stream;

        public void Initialize(short serviceHandle, short serviceProviderHandle, RemotingStream stream)
        {
            this.serviceHandle = serviceHandle;
            this.serviceProviderHandle = serviceProviderHandle;
            this.stream = stream;
        }

        /// <summary>
        /// Calls the service with the message's arguments as given and returns its result and the
        /// arguments after the call (out values at their parameter positions). Calls on one
        /// connection run one at a time; an exception of the service is rethrown.
        /// </summary>
        protected ResponseMessage Invoke(CallMessage message, int methodId)
        {
            MethodInfo method = GetContractMethod(methodId);
            object[] args = (object[])message.Args.Clone();
            object returnValue;
            lock (stream)
            {
                object service = stream.Endpoint.GetService(serviceHandle, serviceProviderHandle);
                if (service == null)
                    throw new InvalidOperationException(string.Format("No service behind handles {0}/{1}.", serviceHandle, serviceProviderHandle));
                try
                {
                    returnValue = method.Invoke(service, args);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
            return new ResponseMessage(returnValue, args);
        }

        private MethodInfo GetContractMethod(int methodId)
        {
            foreach (Type contract in GetType().GetInterfaces())
            {
                if (!contract.IsDefined(typeof(RemotingServiceAttribute), false))
                    continue;
                foreach (MethodInfo method in contract.GetMethods())
                {
                    RemotingMethodAttribute attribute = method.GetCustomAttribute<RemotingMethodAttribute>();
                    if (attribute != null && attribute.Id == methodId)
                        return method;
                }
            }
            throw new MissingMethodException(string.Format("{0} has no remoting method {1}.", GetType().FullName, methodId));
        }
    }
}

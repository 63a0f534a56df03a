/*
 * Registers each instance for service subscription at construction; the sealed __cb callback
 * subscribes, runs ExecuteAsync, then marks a function block as executed.
 */
using Arp.System.Rsc.Diagnostics;
using Eclr;
using Eclr.Pcos;

namespace Arp.System.Rsc.Services
{
  public abstract class AsyncServiceConsumerBase : ServiceFB, IServiceConsumer, IDcgFixedTypeLayout
  {
    public AsyncServiceConsumerBase()
    {
      ServiceConsumerManager.Instance.AddServiceConsumer(this);
    }

    public abstract void SubscribeServices(ServiceManager serviceManager);

    public sealed override void __cb()
    {
      SubscribeServices(ServiceManager.Instance);
      ExecuteAsync();
      // The flag is set only after ExecuteAsync returns, so StateWaiting never sees completion
      // before the work ends.
      var serviceFunctionBlock = this as ServiceFunctionBlockBase;
      if (serviceFunctionBlock != null)
        serviceFunctionBlock.SetServiceExecuted(true);
    }

    public abstract void ExecuteAsync();

  }

}

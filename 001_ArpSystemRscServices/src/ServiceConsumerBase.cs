/*
 * Base for consumers that are not function blocks; each new instance registers with
 * ServiceConsumerManager, which calls its SubscribeServices after PLC setup.
 */
using Arp.System.Rsc.Diagnostics;
using Eclr;
using Eclr.Pcos;

namespace Arp.System.Rsc.Services
{
  public abstract class ServiceConsumerBase : IServiceConsumer, IDcgFixedTypeLayout
  {
    public ServiceConsumerBase()
    {
      ServiceConsumerManager.Instance.AddServiceConsumer(this);
    }

    public abstract void SubscribeServices(ServiceManager serviceManager);

  }
}

/*
 * Contract that ServiceConsumerManager uses to let each registered consumer subscribe services.
 */
namespace Arp.System.Rsc.Services
{
  public interface IServiceConsumer
  {
    void SubscribeServices(ServiceManager serviceManager);
  }
}

/*
 * Keeps a process-wide list of service consumers and, once a PLC setup has finished, has every one
 * subscribe through ServiceManager.Instance. The static constructor builds the single instance and
 * attaches it to the ArpDomain lifecycle events before any consumer can register.
 */
using System;
using System.Collections.Generic;
using Eclr;

namespace Arp.System.Rsc.Services
{
  internal class ServiceConsumerManager : IDcgFixedTypeLayout
  {
    private static ServiceConsumerManager instance;

    static ServiceConsumerManager()
    {
      instance = new ServiceConsumerManager();
      ArpDomain.Instance.LoadPlc += instance.ArpDomainOnLoadPlc;
      ArpDomain.Instance.SetupPlc += instance.ArpDomainOnSetupPlc;
      ArpDomain.Instance.ResetPlc += instance.ArpDomainOnResetPlc;
      ArpDomain.Instance.UnloadPlc += instance.ArpDomainOnUnloadPlc;
    }

    public static ServiceConsumerManager Instance
    {
      get { return instance; }
    }

    /// <summary>
    /// The list only grows: nothing here removes entries, and a consumer added twice subscribes
    /// twice per setup.
    /// </summary>
    private List<IServiceConsumer> serviceConsumers = new List<IServiceConsumer>();

    internal void AddServiceConsumer(IServiceConsumer serviceConsumer)
    {
      serviceConsumers.Add(serviceConsumer);
    }

    #region Non-public methods

    private void ArpDomainOnLoadPlc(object sender, EventArgs e)
    {}

    private void ArpDomainOnSetupPlc(object sender, EventArgs e)
    {
      // Runs only when the event reports the change as complete, not while it is still in
      // progress.
      if (e.GetIsChanging() == false)
      {
        foreach (var serviceConsumer in serviceConsumers)
        {
          serviceConsumer.SubscribeServices(ServiceManager.Instance);
        }
      }
    }

    private void ArpDomainOnResetPlc(object sender, EventArgs e)
    {}

    private void ArpDomainOnUnloadPlc(object sender, EventArgs e)
    {}

    #endregion

  }
}

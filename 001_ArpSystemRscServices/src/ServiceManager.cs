/*
 * Singleton that turns a service type into a remoting proxy. It asks the broker for the provider
 * handle and the service's local TCP port, connects one RemotingClient per port, fetches the
 * service handles over it and initializes a new proxy on that client's stream. Connections open on
 * PLC setup and are dropped on reset or Dispose. Clients are cached by port and shared by every
 * proxy created for that port.
 */
using System;
using System.Collections.Generic;
using Ade.CommonRemoting.Internal;
using Ade.CommonRemoting.Internal.Commands;
using Ade.CommonRemoting.Services;
using Eclr;

namespace Arp.System.Rsc.Services
{
  public class ServiceManager : IDisposable, IDcgFixedTypeLayout
  {
    private static ServiceManager instance;

    static ServiceManager()
    {
      instance = new ServiceManager();
      ArpDomain.Instance.SetupPlc += instance.ArpDomainOnSetupPlc;
      ArpDomain.Instance.ResetPlc += instance.ArpDomainOnResetPlc;
    }

    public static ServiceManager Instance
    {
      get { return instance; }
    }

    private ServiceBrokerProxy serviceBrokerProxy = new ServiceBrokerProxy();

    public void Dispose()
    {
      Dispose(true);
    }

    protected void Dispose(bool disposing)
    {
      if (disposing)
      {
        Disconnect();
      }
    }

    public object GetService(Type serviceType, Type proxyType, string serviceProviderName = "Arp")
    {
      if (serviceType == null)
        throw new ArgumentNullException();
      if (proxyType == null)
        throw new ArgumentNullException();
      if (string.IsNullOrEmpty(serviceProviderName))
        throw new ArgumentNullException();

      // Connects lazily if PLC setup has not already done so, and throws if the connection still
      // fails.
      if (!serviceBrokerProxy.IsConnected)
      {
        serviceBrokerProxy.Connect();
        if (!serviceBrokerProxy.IsConnected)
          throw new InvalidOperationException("ServiceBrokerProxy could not connect");
      }

      short serviceProviderHandle = 0;
      short serviceHandle = 0;

      var concreteServiceName = serviceType.FullName;

      serviceBrokerProxy.GetServiceProviderHandle(serviceProviderName, out serviceProviderHandle);
      // Returns null rather than throwing when the provider or the service is unknown.
      if (serviceProviderHandle == 0)
        return null;

      var serviceInfo = serviceBrokerProxy.GetServiceInfo(concreteServiceName, serviceProviderHandle);
      if (serviceInfo == null || serviceInfo.IsEmpty)
        return null;

      RemotingClient remotingClient = null;
      // Each port is connected once and then reused; a failed connect logs, returns null and
      // caches nothing, so the next call retries.
      if (!clients.TryGetValue(serviceInfo.LocalTcpPort, out remotingClient))
      {
        try
        {
          remotingClient = new RemotingClient();
          remotingClient.Connect(global::System.Net.IPAddress.Loopback, serviceInfo.LocalTcpPort);
          clients.Add(serviceInfo.LocalTcpPort, remotingClient);
        }
        catch (Exception ex)
        {
          Log.Error("ServiceManager could not connect to tcp://localhost:{0} to get service '{1}': {2}",
                    serviceInfo.LocalTcpPort, concreteServiceName, ex.ToString());
          return null;
        }
      }

      // Both handles are passed by ref, so the provider handle from the broker can be replaced by
      // the one this client reports.
      remotingClient.GetServiceHandles(concreteServiceName, serviceProviderName,
        ref serviceHandle, ref serviceProviderHandle);

      // proxyType needs a parameterless constructor and must derive from RemotingProxyBase.
      var proxy = Activator.CreateInstance(proxyType) as RemotingProxyBase;
      proxy.Initialize(serviceHandle, serviceProviderHandle, remotingClient.Stream);

      Log.Debug("ServiceManager created service '{0}'", concreteServiceName);

      return proxy;
    }

    private Dictionary<int, RemotingClient> clients = new Dictionary<int, RemotingClient>();

    internal void Connect()
    {
      serviceBrokerProxy.Connect();
    }

    internal void Disconnect()
    {
      foreach (var connection in clients)
      {
          connection.Value.Disconnect();
      }
      // Clearing the cache makes the next GetService open fresh connections.
      clients.Clear();

      serviceBrokerProxy.Disconnect();
    }

    #region event handlers

    private void ArpDomainOnSetupPlc(object sender, EventArgs e)
    {
      if (e.GetIsChanging() == false)
      {
        Connect();
      }
    }

    private void ArpDomainOnResetPlc(object sender, EventArgs e)
    {
      // Same teardown as Disconnect, run only once the reset has finished.
      if (e.GetIsChanging() == false)
      {
        foreach (var connection in clients)
        {
          connection.Value.Disconnect();
        }
        clients.Clear();

        serviceBrokerProxy.Disconnect();
      }
    }

    #endregion

  }
}

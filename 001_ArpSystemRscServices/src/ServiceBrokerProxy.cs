/*
 * Wraps one RemotingClient that talks to the service broker on a fixed loopback port, and
 * ServiceManager uses it to resolve provider handles and service info. Connect must come before
 * the lookups, which throw InvalidOperationException otherwise. Every client call runs under the
 * client's SyncRoot so that concurrent callers do not interleave requests on the one connection.
 */
using System;
using System.Net;
using Ade.CommonRemoting;
using Ade.CommonRemoting.Internal;
using Ade.CommonRemoting.Internal.Commands;
using Eclr;

namespace Arp.System.Rsc.Services
{
  internal class ServiceBrokerProxy : IDcgFixedTypeLayout
  {
    private const int invariantTcpPort = 41120;

    private RemotingClient remotingClient = new RemotingClient();  

    public ServiceBrokerProxy()
    {
    }

    public bool IsConnected
    {
      get { return remotingClient.IsConnected; }
    }

    internal void Connect()
    {
      lock (remotingClient.SyncRoot)
      {
        remotingClient.Connect(IPAddress.Loopback, invariantTcpPort);

        Log.Debug("Connected ServiceBrokerProxy successfully to: 127.0.0.1:{0}", invariantTcpPort);
      }
    }

    internal void Disconnect()
    {
      lock (remotingClient.SyncRoot)
      {
        remotingClient.Disconnect();
      }
    }

    /// <summary>
    /// The handle is zeroed first so callers see 0 when the broker does not fill it; ServiceManager
    /// treats 0 as provider not found.
    /// </summary>
    internal void GetServiceProviderHandle(string serviceProviderName, out short serviceProviderHandle)
    {
      serviceProviderHandle = 0;

      if (string.IsNullOrEmpty(serviceProviderName))
        throw new ArgumentNullException();
      if (!IsConnected)
        throw new InvalidOperationException("ServiceBokerProxy is not connected");

      lock (remotingClient.SyncRoot)
      {
        remotingClient.GetServiceProviderHandle(serviceProviderName, ref serviceProviderHandle);
      }
    }

    /// <summary>
    /// Both handles start at 0 and are filled by the broker through ref; empty names throw before
    /// any network use.
    /// </summary>
    internal void GetServiceHandles(string serviceName, string serviceProviderName, out short serviceHandle, out short serviceProviderHandle)
    {
      serviceProviderHandle = 0;
      serviceHandle = 0;

      if (string.IsNullOrEmpty(serviceName))
        throw new ArgumentNullException();
      if (string.IsNullOrEmpty(serviceProviderName))
        throw new ArgumentNullException();
      if (!IsConnected)
        throw new InvalidOperationException("ServiceBokerProxy is not connected");

      lock (remotingClient.SyncRoot)
      {
        remotingClient.GetServiceHandles(serviceName, serviceProviderName, ref serviceHandle, ref serviceProviderHandle);
      }
    }

    /// <summary>
    /// A zero handle, which GetServiceProviderHandle leaves when nothing is filled, is rejected
    /// before any broker call.
    /// </summary>
    internal IpcServiceInfo GetServiceInfo(string serviceName, short serviceProviderHandle)
    {
      if (string.IsNullOrEmpty(serviceName))
        throw new ArgumentNullException();
      if (serviceProviderHandle == 0)
        throw new ArgumentNullException();
      if (!IsConnected)
        throw new InvalidOperationException("ServiceBokerProxy is not connected");

      lock (remotingClient.SyncRoot)
      {
        return remotingClient.GetServiceInfo(serviceName, serviceProviderHandle);
      }
    }

  }
}

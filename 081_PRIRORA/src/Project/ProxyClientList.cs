namespace Project
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using PRIRORA.NetworkServiceManagerLib;
  using PRIRORA.NetworkTypes;
  using PRIRORA.ProjectLib;
  using System.ServiceModel;
  using PRIRORA.Severity;

  /// <summary>
  /// Memory storage of all proxy clients that are connected In Project
  /// </summary>
  class ProxyClientList
  {
    /// <summary>
    /// The component types that this list accepts
    /// </summary>
    private readonly HashSet<ComponentType> acceptedTypes = new HashSet<ComponentType>()
    {
      ComponentType.AudioServer,
      ComponentType.IosClient,
      ComponentType.MidiClient,
      ComponentType.UpdateClient,
      ComponentType.VideoClient,
    };

    /// <summary>
    /// A storage of clients for fast lookup through their unique id
    /// </summary>
    private readonly Dictionary<Guid, ProxyClient> clients = new Dictionary<Guid, ProxyClient>();

    /// <summary>
    /// Storage for operation contexts of WCF callbacks over TCP networks
    /// </summary>
    private readonly OperationContextManagerWithKeepAlive<Guid, IProjectServiceCallback> contexts =
        new OperationContextManagerWithKeepAlive<Guid, IProjectServiceCallback>(TimeSpan.FromSeconds(45.0));
    /// <summary>
    /// Supports logging of client connection events
    /// </summary>
    private static readonly SeverityTraceSource trace =
      new SeverityTraceSource("ProxyClientConnections", SourceLevels.Warning);

    /// <summary>
    /// Event raised when a proxy client is added
    /// </summary>
    public event EventHandler ProxyClientCommsOpen;


    /// <summary>
    /// Event raised when a proxy client is removed
    /// </summary>
    public event EventHandler ProxyClientRemoved;

    /// <summary>
    /// Event raised when a network proxy client's channel goes down
    /// </summary>
    public event EventHandler ProxyClientCommsDown;

    /// <summary>
    /// Find a proxy client based on its unique id
    /// </summary>
    /// <param name="uniqueId">The client's session guid</param>
    /// <returns>The corresponding proxy client instance, or null</returns>
    public ProxyClient GetProxyClientFromGuid(Guid uniqueId)
    {
      // This scans the values instead of using the dictionary key; that gives the same result only
      // while each key equals its client's UniqueId, as AddProxyClient keeps it.
      var client = clients.Values.FirstOrDefault(candidate => candidate.UniqueId == uniqueId);
      ProxyClientList.trace.TraceEvent(TraceEventType.Information, 0, "GetProxyClientFromGuid returns {0}", client != null ? client.Details.ToString() : "null");
      return client;
    }

    /// <summary>
    /// Returns list of proxy clients whose work can be assigned
    /// </summary>
    /// <returns>List of clients that are ready and assigned to data</returns>
    public List<ProxyClient> GetAssignableClients()
    {
      // The list is copied, so callers can enumerate it while clients are added or removed.
      return this.clients.Values.Where(client => client.CommsReady && client.Details.AssignedToData()).ToList();
    }

    /// <summary>
    /// Returns a list of the current proxy clients
    /// </summary>
    /// <returns>Copy of all of the current proxy clients</returns>
    public List<ProxyClient> GetProxyClients()
    {
      return this.clients.Values.ToList();
    }

    /// <summary>
    /// Find proxy clients based on their IP address
    /// </summary>
    /// <param name="ipAddress">The desired device's IP address</param>
    /// <returns>
    /// A list of all registered proxy clients whose recorded IP address equals ipAddress
    /// </returns>
    public List<ProxyClient> GetProxyClientsFromIpAddress(string ipAddress)
    {
        return this.clients.Values.Where(client => client.Details.IpAddress == ipAddress).ToList();
    }

    /// <summary>
    /// Signal that a WCF communications channel to one clients has gone down (faulted)
    /// </summary>
    /// <param name="channel">The faulted communications channel</param>
    public void FireProxyClientCommsDown(IContextChannel channel)
    {
      // Only network clients have channels, so a faulted channel belonging to an unknown client is
      // only logged.
      var client = this.clients.Values.OfType<ProxyClientNetwork>().FirstOrDefault(candidate => candidate.Channel == channel);
      if (client != null)
      {
        client.CancelAnyCurrentRequest();
        this.CallProxyClientChangeEvent(this.ProxyClientCommsDown, client);
      }

      // channel is dereferenced here, so a null channel throws even when no client matched.
      ProxyClientList.trace.TraceEvent(TraceEventType.Information, 0, "FireProxyClientCommsDown chan={0}, proxy={1}", channel.SessionId, client != null ? client.Details.ToString() : "null (not found)");
    }

    /// <summary>
    /// Deal with the situation when a client's computer closes down unexpectedly
    /// </summary>
    /// <param name="uniqueId">The client's unique id</param>
    public void RemoveProxyClientWithGuid(Guid uniqueId)
    {
      ProxyClient client;
      if (this.clients.TryGetValue(uniqueId, out client))
      {
        ProxyClientList.trace.TraceEvent(TraceEventType.Information, 0, "RemoveProxyClientWithGuid called with {0} {1}", uniqueId, client.Details);
        // The request is cancelled and the client removed from the map before subscribers hear of
        // the removal, so handlers no longer see it in the list.
        client.CancelAnyCurrentRequest();

        this.clients.Remove(uniqueId);
        if (client is ProxyClientNetwork)
        {
          this.contexts.RemoveOperationContext(uniqueId);
        }

        this.CallProxyClientChangeEvent(this.ProxyClientRemoved, client);
        // The client is disposed last, after subscribers have been notified, so handlers can still
        // read it.
        client.Dispose();
      }
      else
      {
        ProxyClientList.trace.TraceEvent(TraceEventType.Information, 0, "RemoveProxyClientWithGuid did not find any client with {0}", uniqueId);
      }
    }


    /// <summary>
    /// Remove all non-local network proxy clients from our List of currently known clients
    /// </summary>
    public void RemoveAllNetworkClients()
    {
      // A copy is taken because RemoveProxyClientWithGuid changes the dictionary during the loop.
      List<ProxyClientNetwork> networkClients = this.clients.Values.OfType<ProxyClientNetwork>().ToList();
      ProxyClientList.trace.TraceEvent(TraceEventType.Information, 0, "RemoveAllNetworkClients called with {0} remotes", networkClients.Count);
      foreach (ProxyClientNetwork networkClient in networkClients)
      {
        // Network clients marked local are kept.
        if (!networkClient.Details.IsLocal)
        {
          this.RemoveProxyClientWithGuid(networkClient.UniqueId);
        }
      }
    }

    /// <summary>
    /// Method to write to the console the identity of the network and app local client details
    /// </summary>
    internal void WriteClientsToConsole()
    {
      foreach (ProxyClient proxyInterface in this.GetProxyClients())
      {
        Console.WriteLine("{0} {1}", proxyInterface is ProxyClientLocalProcess ? "AppLocal" : "Network ", proxyInterface.ToString());
      }
    }

    /// <summary>
    /// This method adds a proxy client to the handler
    /// raises the ProxyClientCommsOpen event
    /// </summary>
    /// <param name="client">The proxy client to use</param>
    internal void AddProxyClient(ProxyClient client)
    {
      if (!this.IsAcceptedType(client))
      {
        ProxyClientList.trace.TraceEvent(TraceEventType.Error, 0, "AddProxyClient: Cannot deal with this proxy type {0} yet", client.Details.Type);
        throw new InvalidOperationException("Bad client app component type");
      }

      if (this.clients.ContainsKey(client.UniqueId))
      {
        // Network client down and up or remote reboots etc..
        var previousProxyClientWithSameSessionId = this.clients[client.UniqueId];
        ProxyClientList.trace.TraceEvent(TraceEventType.Information, 0, "AddProxyClient: refreshing already present client {0}", previousProxyClientWithSameSessionId);
        previousProxyClientWithSameSessionId.CancelAnyCurrentRequest();
        previousProxyClientWithSameSessionId.Dispose();
      }

      // A client matching on data index, type and machine name is only warned about; both
      // instances stay in the list.
      var duplicatedClientIdentity = this.clients.Values.FirstOrDefault(other => object.Equals(other.Details.DataIndex, client.Details.DataIndex) && other.Details.Type == client.Details.Type && other.Details.MachineName == client.Details.MachineName);

      if (duplicatedClientIdentity != null)
      {
        ProxyClientList.trace.TraceEvent(TraceEventType.Warning, 0, string.Format("AddProxyClient: adding a client whose details match existing client {0}", duplicatedClientIdentity.Details));
      }

      this.clients[client.UniqueId] = client;
      if (client is ProxyClientNetwork networkClientToAdd)
      {
        // Network clients also store their operation context so the keep-alive manager can track
        // them under the same id.
        this.contexts.StoreOperationContext(networkClientToAdd.UniqueId, networkClientToAdd.CurrentContext);
      }

      ProxyClientList.trace.TraceEvent(TraceEventType.Information, 0, "AddProxyClient called with client {0}", client.Details);
      this.CallProxyClientChangeEvent(this.ProxyClientCommsOpen, client);
    }

    /// <summary>
    /// Method returns true if the added client has a component type this list accepts
    /// </summary>
    /// <param name="client">The client being added</param>
    /// <returns>The component type is in our Client/Service list</returns>
    private bool IsAcceptedType(ProxyClient client)
    {
      return this.acceptedTypes.Contains(client.Details.Type);
    }

    /// <summary>
    /// Generates specific client events
    /// Is a guard method against unsubscribed event objects (null) and against
    /// exceptions thrown by subscribers
    /// </summary>
    /// <param name="handler">The event to be fired</param>
    /// <param name="client">The object with which the event is associated</param>
    private void CallProxyClientChangeEvent(EventHandler handler, ProxyClient client)
    {
        try
        {
            // A subscriber's exception is logged and swallowed, so one handler failing stops any
            // later handlers in the same invocation list but never reaches the caller.
            handler?.Invoke(client, EventArgs.Empty);
        }

        catch (Exception ex)
        {
            ProxyClientList.trace.TraceEvent(TraceEventType.Error, 0, "CallProxyClientChangeEvent threw {0}", ex);
        }
    }
  }
}

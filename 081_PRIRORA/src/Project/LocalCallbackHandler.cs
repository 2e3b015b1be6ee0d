namespace Project
{
  using System;
  using System.Diagnostics;

  using PRIRORA.NetworkTypes;
  using PRIRORA.ProjectLib;

  /// <summary>
  /// This class is used to represent any local client that is connected to this program rather than remotely. 
  /// It communicates directly between the Server and one of its Clients that are on the same local machine
  /// </summary>
  class LocalCallbackHandler : ProjectServiceCallbackHandler
  {
    /// <summary>
    /// Local reference stored initially at construction, to the service this client is for 
    /// </summary>
    private readonly ProjectService service;

    /// <summary>
    /// Whether the client has already been handed to the service
    /// </summary>
    private bool registered;

    /// <summary>
    /// Initializes a new instance of the LocalCallbackHandler class, indicating the client that connects to the service, and the service to which it connects
    /// </summary>
    /// <param name="target">The local client</param>
    /// <param name="rtid">The service to connect to</param>
    public LocalCallbackHandler(Client target, ProjectService rtid) : base(target)
    {
      // Only audio server clients may be handled locally; any other type fails construction, so
      // this check runs before the handler subscribes to anything.
      if (target.Details.Type != ComponentType.AudioServer)
      {
        throw new InvalidOperationException("Non-audio server clients should not be local to server");
      }

      this.service = rtid;
      // Registration with the service is deferred until the client reports a ready state change,
      // rather than happening at construction.
      this.ProjectClient.ReadyStateChanged += this.OnReadyStateChanged;
    }

    /// <summary>
    /// Not supported for a local client; logs an error
    /// </summary>
    public override void DisconnectFromService()
    {
      // A local client has no channel to drop, so this only logs an error and leaves the client
      // registered.
      ProjectServiceCallbackHandler.Trace.TraceEvent(TraceEventType.Error, 0, "DisconnectFromService not implemented for local client");
    }

    /// <summary>
    /// Not supported for a local client; logs an error
    /// </summary>
    public override void ConnectToService()
    {
      // A local client has no channel to open; registration happens through OnReadyStateChanged
      // instead.
      ProjectServiceCallbackHandler.Trace.TraceEvent(TraceEventType.Error, 0, "ConnectToService not implemented for local client");
    }

    /// <summary>
    /// A method to send a ClientWorkRequest from the specified client to the service associated with this callback handler
    /// For local clients, the request is passed directly to the service object
    /// </summary>
    /// <param name="workRequest">The work request to be sent</param>
    protected override void SendRequestReplyToServer(ClientWorkRequest workRequest)
    {
      //// Send to local object instance
      this.service.ReturnRequestReply(this.ProjectClient.UniqueId, workRequest);
    }

    /// <summary>
    /// Eventhandler for ReadyStateChanged events emanating from client
    /// </summary>
    /// <param name="sender">Notifying object</param>
    /// <param name="e">Event arguments</param>
    private void OnReadyStateChanged(object sender, EventArgs e)
    {
      //// ignore repeats
      if (this.registered)
      {
        return;
      }
      // The flag is set before AddLocalClient is called, so a ready state change raised again
      // during that call returns early instead of adding the client twice.
      this.registered = true;
      this.service.AddLocalClient(this.ProjectClient, this);
    }
  }
}

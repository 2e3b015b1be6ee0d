/*
 * Serves an audio-server client running in the same process as the project service by calling that
 * service directly instead of through a channel. Replies go straight to the service's
 * ReturnRequestReply, while connect and disconnect only log errors. On the first ready-state
 * change the client registers itself with the server as an app-local proxy client; m_doneShutDown
 * makes later changes do nothing.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;

namespace Project
{
    /// <summary>
    /// A project callback handler which doesn't use a channel but directly accesses the server.
    /// </summary>
    class LocalServiceCallbackHandler : ProjectServiceCallbackHandler
    {
        private readonly ProjectService m_server;
        private bool m_doneShutDown;

        public LocalServiceCallbackHandler(Client client, ProjectService server)
            : base(client)
        {
            // Only AudioServer clients are accepted; any other type throws.
            if (client.Details.Type != ComponentType.AudioServer)
            {
                throw new InvalidOperationException("Non-audio server clients should not be local to server");
            }
            

            m_server = server;
            ProjectClient.ReadyStateChanged += OnReadyStateChanged;
        }

        public override void DisconnectFromService()
        {
            Trace.TraceEvent(TraceEventType.Error, 0, 
                "DisconnectFromService not implemented for local client");
        }

        public override void ConnectToService()
        {
            Trace.TraceEvent(TraceEventType.Error, 0, 
                "ConnectToService not implemented for local client");
        }

        protected override void SendRequestReplyToServer(ClientWorkRequest workRequest)
        {
            ((IProjectService)m_server).ReturnRequestReply(ProjectClient.UniqueId, workRequest);
        }

        private void OnReadyStateChanged(object sender, EventArgs e)
        {
            if (m_doneShutDown) return;
            m_doneShutDown = true;
            m_server.AddAppLocalProxyClient(ProjectClient, this);
        }
    }
}

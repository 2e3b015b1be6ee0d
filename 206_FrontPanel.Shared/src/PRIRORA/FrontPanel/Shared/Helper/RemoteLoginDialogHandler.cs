namespace PRIRORA.FrontPanel.Shared.Helper
{
    using System;
    using System.Diagnostics;

    using PRIRORA.ModalDialogLib;
    using PRIRORA.Severity;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Asks for the password of the remote console while the connected remote server waits for one, and hands the
    /// answer to the connection list. The prompt is hidden when the server stops asking. An answer other than Ok
    /// sends nothing; the list then clears its prompt and asks again after its wait.
    /// </summary>
    public class RemoteLoginDialogHandler
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(RemoteLoginDialogHandler), SourceLevels.Warning);

        private readonly RemoteConnectionsViewModel m_connections;
        private readonly object m_lock = new object();
        private Guid? m_dialogId;

        public RemoteLoginDialogHandler(RemoteConnectionsViewModel connections)
        {
            m_connections = connections;
            m_connections.RemoteServerRequiresPasswordChanged += OnRemoteServerRequiresPasswordChanged;
        }

        private void OnRemoteServerRequiresPasswordChanged(object sender, EventArgs e)
        {
            ModalDialogManager manager = Singleton<ModalDialog>.Instance.DialogManager;
            lock (m_lock)
            {
                if (m_connections.RemoteServerRequiresPassword)
                {
                    if (m_dialogId.HasValue)
                    {
                        return;
                    }

                    if (manager == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "No dialog manager to ask for the remote console's password.");
                        return;
                    }

                    var request = new RequestData(DialogType.PasswordPrompt, "Remote Login", "Enter the remote console's password",
                        NetworkDisplayScope.LocalMachine, RequestData.SetupMenuAppComponents());
                    request.OnResponseReceived += OnResponseReceived;
                    m_dialogId = manager.ShowDialog(request);
                }
                else if (m_dialogId.HasValue)
                {
                    manager?.HideDialog(m_dialogId.Value);
                    m_dialogId = null;
                }
            }
        }

        private void OnResponseReceived(DialogResponseData response)
        {
            lock (m_lock)
            {
                m_dialogId = null;
            }

            m_connections.SetPasswordForRemoteServer(response.Type == ResponseType.Ok ? response.ResponseString : null);
        }
    }
}

/*
 * Turns connectivity commands arriving through an assigner control into connect or disconnect
 * calls on a project service callback handler. The constructor builds a non-assignable control,
 * subscribes to its display changes, then assigns it by name to "PendingConnectivityCommand" at
 * system level, so values written there reach OnConnectivityCommandChanged.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    public class ConnectivityCommandHandler
    {
        private readonly AutoEventAssignerControl m_connectivityCommand;

        public ConnectivityCommandHandler(ProjectServiceCallbackHandler handler)
        {
            m_handler = handler;
            m_connectivityCommand = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.P22_NotAssignable,
                0,
                0);
            // Subscribed before the assignment below, so any value delivered once the control is
            // assigned already has a handler.
            m_connectivityCommand.DisplayChanged += OnConnectivityCommandChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(m_connectivityCommand, "PendingConnectivityCommand",
                AssignerRegularity.P5_Always, 0, 0, AssignerFunctionLocation.System);
        }

        private void OnConnectivityCommandChanged(object o, ValueEventArgs valueEventArgs)
        {
            // Other argument types and a null handler are ignored, as is any command other than
            // the three tested below.
            if (valueEventArgs is ServerConnectionChangeValueEventArgs serverConnectionChangeArgs && m_handler != null)
            {
                if (serverConnectionChangeArgs.Command == ServerConnectivityCommand.RemotelyConnect ||
                    serverConnectionChangeArgs.Command == ServerConnectivityCommand.AutoConnect)
                {
                    m_handler.ConnectToService();
                }
                else if (serverConnectionChangeArgs.Command == ServerConnectivityCommand.RemotelyDisconnect)
                {
                    m_handler.DisconnectFromService();
                }
            }
        }

        private readonly ProjectServiceCallbackHandler m_handler;
    }
}

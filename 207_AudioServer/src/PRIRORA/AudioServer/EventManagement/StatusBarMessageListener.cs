using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.EventManagement
{
    /// <summary>
    /// Listens to the status messages the surfaces show (each surface's status bar reporter, 166, forwards them to
    /// "StatusBarListener") and pulses "StatusBarListenerOutput" on and off for each error among them, so an event's
    /// console function source (the setup menu's "Error Status", 196) follows the errors.
    /// </summary>
    public sealed class StatusBarMessageListener : Singleton<StatusBarMessageListener>
    {
        private ListenerFunction m_listener;
        private ReadonlyLedAssignerFunction m_output;

        public void Init()
        {
            m_output = new ReadonlyLedAssignerFunction("StatusBarListenerOutput", AssignerRegularity.Global, 0, 0, LedStatus.Off, new[] { "Error", "Error Status" });
            m_listener = new ListenerFunction(this);
        }

        private void MessageShown(MsgEventArgs message)
        {
            if (message is ErrorMsgEventArgs)
            {
                m_output.SendLedStatusToDisplays(LedStatus.On);
                m_output.SendLedStatusToDisplays(LedStatus.Off);
            }
        }

        /// <summary>The surfaces' reporters (166) assign to it at PerSecond 0 0.</summary>
        private sealed class ListenerFunction : AssignerFunction
        {
            private readonly StatusBarMessageListener m_listener;

            public ListenerFunction(StatusBarMessageListener listener)
                : base("StatusBarListener", AssignerRegularity.PerSecond, 0, 0, DisplayAs.Text, null,
                       InputValidity.InputValid, OutputValidity.OutputInvalid, DisplayUnits.None)
            {
                m_listener = listener;
            }

            protected override void Input(ValueEventArgs e)
            {
                if (e is MsgValueEventArgs message && message.MsgValue != null)
                    m_listener.MessageShown(message.MsgValue);
            }
        }
    }
}

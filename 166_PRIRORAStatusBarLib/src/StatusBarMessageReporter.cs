/*
 * Relays status messages from the local "Combined Status" function to the server function
 * "StatusBarListener". Init assigns an AutoEventAssignerControl to the listener, then assigns a
 * forwarding control to "Combined Status" that targets it. Each message shown on the forwarding
 * control is wrapped as a MsgValueEventArgs and sent through the listener control, so it reaches
 * the server as a value rather than a message. Nothing is relayed until Init has run.
 */
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.StatusBarLib
{
    public class StatusBarMessageReporter : Singleton<StatusBarMessageReporter>
    {
        #region Constructor
        public StatusBarMessageReporter()
        {
        }

        public void Init()
        {
            AutoEventAssignerControl msgDisplayControl = new AutoEventAssignerControl("StatusBarReporterControl", AssignerRegularity.Measured, 0, 0); // dummy regular and offset

            AssignerLib.Assigner.TheAssigner.AssignByName(msgDisplayControl, "StatusBarListener", AssignerRegularity.PerSecond, 0, 0, AssignerFunctionLocation.Server); // dummy regular and offset

            // The listener control is created and assigned first so it can be handed to the
            // forwarding control as its target.
            MessageForwardingControl menuNextRepeaterControl = new MessageForwardingControl("StatusBarListenerControl", msgDisplayControl);
            AssignerLib.Assigner.TheAssigner.AssignByName(menuNextRepeaterControl, "Combined Status", AssignerRegularity.OnChange, 0, 0, AssignerFunctionLocation.Local);
        }
        #endregion
        private class MessageForwardingControl : AssignerControl
        {
            private readonly AssignerControl m_Target;
            public MessageForwardingControl(string name, AssignerControl target)
                : base(name, AssignerRegularity.Measured, 0, 0)
            {
                m_Target = target;
            }

            public override void DisplayMessage(MsgEventArgs m)
            {
                if (m != null)
                {
                    // Null messages are dropped; all others are wrapped so they can travel through
                    // Send as a value.
                    m_Target.Send(new MsgValueEventArgs(m));
                }
            }


            /// <summary>
            /// Value input is ignored here, so only messages are forwarded.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
            }

            public override void Prepare(PrepareEventArgs e)
            {
            }
        }
    }
}

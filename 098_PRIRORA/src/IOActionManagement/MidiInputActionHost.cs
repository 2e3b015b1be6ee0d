/*
 * Connects a MIDI input port to the shared input-action host. The constructor creates the port and
 * subscribes to its message event. Each message is handed to the base ProcessActivity. Routing
 * reaches the port through TriggerSignalDest, and Dispose removes the subscription before
 * releasing the port.
 */
using PRIRORA.IOActionManagement;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;

namespace IOActionManagement
{
    internal sealed class MidiInputActionHost : InputActionHost
    {
        MidiSignalDest port = null;

        public MidiInputActionHost(int actionHostUid, InputAction.FireHandler fireHandler)
            : base(fireHandler)
        {
            // Port ids run one above the host uid, so uid 0 maps to port 1.
            Port = new MidiSignalDest(actionHostUid + 1);
            Port.DetectedMessage += InputDetected;
        }

        public override bool IsRoutable
        {
            get { return true; }
        }

        private MidiSignalDest Port
        {
            get { return port; }
            set { port = value; }
        }

        internal override ITriggerSignalDest TriggerSignalDest
        {
            get { return Port; }
        }

        public override bool ProcessesSettings(InputActionEventArgs actionSettings)
        {
            return actionSettings is MidiInputActionEventArgs;
        }

        private void InputDetected(object sender, MidiInputEventArgs e)
        {
            ProcessActivity(e);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                {
                    return;
                }

                MidiSignalDest p = Port;

                if (p != null)
                {
                    // Detaching first keeps messages from reaching a disposed host, and the
                    // finally block still runs base disposal if the port's Dispose throws.
                    p.DetectedMessage -= InputDetected;
                    p.Dispose();
                    Port = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}

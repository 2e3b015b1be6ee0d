/*
 * Connects a GPI input port to the shared input-action host. The constructor creates a port with
 * MAX_PIN_ID pins and subscribes to its activity event. Each detected activity goes to the base
 * ProcessActivity. Routing reaches the port through TriggerSignalDest, and Dispose removes the
 * subscription and releases the port.
 */
using PRIRORA.GpiIO;
using PRIRORA.IOActionManagement;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;

namespace IOActionManagement
{
    internal sealed class GpiInputActionHost : InputActionHost
    {
        public const int MAX_PIN_ID = 12;
        GpiSignalDest port;

        public GpiInputActionHost(int uid, InputAction.FireHandler fireHandler) :
            base(fireHandler)
        {
            // The port id is one above the host uid, so uid 4 gives port 5.
            Port = new GpiSignalDest(uid + 1, MAX_PIN_ID);
            Port.DetectedActivity += InputDetected;
        }

        public override bool IsRoutable
        {
            get { return true; }
        }

        private GpiSignalDest Port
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
            // A null argument fails the type test, so it yields false.
            return actionSettings is GpioInputActionEventArgs;
        }

        private void InputDetected(object sender, GpiInputEventArgs e)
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

                GpiSignalDest p = Port;

                if (p != null)
                {
                    // Unsubscribing first keeps the port from calling back into a host being torn
                    // down, and clearing Port lets a repeated Dispose skip this block.
                    p.DetectedActivity -= InputDetected;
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

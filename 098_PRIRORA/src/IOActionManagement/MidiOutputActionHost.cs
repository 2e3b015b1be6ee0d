/*
 * Drives a MIDI output port from output actions. The constructor creates the port,
 * ApplyActionToOutput passes MIDI settings on to the port's GenerateOutput, and Dispose releases
 * the port. Routing sees the port as ListDeployment.
 */
using PRIRORA.IOActionManagement;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.RoutingEngine.IO;

namespace IOActionManagement
{
    internal sealed class MidiOutputActionHost : OutputActionHost
    {
        MidiSignalSource port = null;

        public MidiOutputActionHost(int actionHostUid)
        {
            // Port id is the host uid plus one.
            Port = new MidiSignalSource(actionHostUid + 1);
        }

        public override bool IsRoutable
        {
            get { return true; }
        }

        private MidiSignalSource Port
        {
            get { return port; }
            set { port = value; }
        }

        internal override ITriggerSignalSource ListDeployment
        {
            get { return Port; }
        }

        protected override void ApplyActionToOutput(OutputActionEventArgs actionSettings)
        {
            MidiOutputActionEventArgs settings = actionSettings as MidiOutputActionEventArgs;

            // Port is read into a local once, so output is skipped entirely after Dispose has set
            // it to null.
            MidiSignalSource o = Port;

            if (o != null)
            {
                o.GenerateOutput(settings);
            }
        }

        public override bool ProcessesSettings(OutputActionEventArgs actionSettings)
        {
            return actionSettings is MidiOutputActionEventArgs;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                {
                    return;
                }

                MidiSignalSource p = Port;

                if (p != null)
                {
                    // Clearing Port after disposal makes a repeated Dispose, and any later
                    // ApplyActionToOutput, skip the port.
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

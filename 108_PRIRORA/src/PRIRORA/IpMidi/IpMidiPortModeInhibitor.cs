using PRIRORA.MidiUtilsLib;

namespace PRIRORA.IpMidi
{
    /// <summary>
    /// A port may switch modes only while it is unconfigured; once set, it stays locked to that
    /// mode.
    /// </summary>
    public class IpMidiPortModeInhibitor : IInhibitsIpMidiPortMode
    {
        public IpMidiPortModeInhibitor()
        {
        }

        public bool PortModeIsInhibited(MidiPortMode currentMode, MidiPortMode modeToVerify)
        {
            // If the new mode is the same as what is already configured, we're not inhibited
            if (currentMode == modeToVerify)
            {
                return false;
            }

            // If current port mode is configured, and the new one isn't that, we are inhibited
            if (currentMode != MidiPortMode.None)
            {
                return true;
            }


            // Current mode is None (not configured), so any requested mode is allowed.
            return false;
        }
    }
}

/*
 * Display data for one setup row: its label and LED colour. ProtocolAndIpMidiPortsSetupViewModel
 * fills one for each DAW and one extra for MTC.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DawControl
{
    /// <summary>
    /// As a struct, an entry read from a dictionary is a copy, so setting a property on it does not
    /// change the stored entry.
    /// </summary>
    public struct DawControlSetupDisplayDetails
    {
        private string description;
        private LedColourType dawColour;

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
            }
        }

        public LedColourType DawColour
        {
            get { return dawColour; }
            set
            {
                dawColour = value;
            }
        }
    }
}

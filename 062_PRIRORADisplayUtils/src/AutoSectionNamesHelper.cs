/*
 * Gives each AutoSection a long and a short display label through two switch statements. Any value
 * a switch does not name falls back to its enum name via ToString(). The two lists cover different
 * values: eq gets "EQ" as its short label but "eq" as its long one.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Helper methods for dealing with AutoSection.
    /// </summary>
    public static class AutoSectionNamesHelper
    {
        /// <summary>
        /// Example: dyn1 gives "Dynamics 1" here and "Dyn1" from ShortDisplayName.
        /// </summary>
        public static string FullDisplayName(this AutoSection autoSection)
        {
            switch (autoSection)
            {
                case AutoSection.inputCaption: return "Name Eyeconix Colour";
                case AutoSection.vcaGroup: return "VCA Grouping";
                case AutoSection.fx: return "FX";
                case AutoSection.allPassFilter: return "All Pass Filter";
                case AutoSection.displaySettings: return "Display Settings";
                case AutoSection.muteMaster: return "Mute Group Master";
                case AutoSection.chanFader: return "Fader";
                case AutoSection.chanMuteSolo: return "Mute";
                case AutoSection.auxBus: return "Aux";
                case AutoSection.auxBusDry: return "Dry Aux";
                case AutoSection.masterBus: return "Master";
                case AutoSection.masterBusDry: return "Dry Master";
                case AutoSection.stemBus: return "Stem";
                case AutoSection.stemBusDry: return "Dry Stem";
                case AutoSection.mixMinusBus: return "Mix Minus";
                case AutoSection.trackBus: return "Track Bus";
                case AutoSection.autoMix: return "Auto Mix";
                case AutoSection.dyn1: return "Dynamics 1";
                case AutoSection.dyn2: return "Dynamics 2";
                case AutoSection.busSettings: return "Bus Settings";
                case AutoSection.layerBankView: return "Layer & Bank";
                case AutoSection.chanFader2: return "Fader 2";
                case AutoSection.chanFaderRemote: return "Fader Remote";
                case AutoSection.externalControl: return "External Control";
                case AutoSection.audioFollowVideo: return "AFV";
                // Unlisted sections, such as delay or pan, show their raw enum names as long
                // labels.
                default: return autoSection.ToString();
            }
        }

        // By contrast with the Full Display Name, the Short Name is intended for use
        // where we don't want to use a huge amount of space.
        public static string ShortDisplayName(this AutoSection autoSection)
        {
            // Short labels are not unique. chanFader and chanFader2 both give "Fader", and delay
            // and allPassFilter both give "Delay", so a short label cannot identify a section.
            switch (autoSection)
            {
                case AutoSection.dyn1: return "Dyn1";
                case AutoSection.dyn2: return "Dyn2";
                case AutoSection.delay: return "Delay";
                case AutoSection.eq: return "EQ";
                case AutoSection.chanFader: return "Fader";
                case AutoSection.chanFader2: return "Fader";
                case AutoSection.filter: return "Filter";
                case AutoSection.input: return "Input";
                case AutoSection.chanMuteSolo: return "Mute";
                case AutoSection.pan: return "Pan";
                case AutoSection.allPassFilter: return "Delay";
                case AutoSection.dynamicsComp: return "Comp";
                case AutoSection.dynamicsGate: return "Gate";
                // Sections listed only in the long switch, such as vcaGroup, appear here under
                // their enum names.
                default: return autoSection.ToString();
            }
        }
    }
}

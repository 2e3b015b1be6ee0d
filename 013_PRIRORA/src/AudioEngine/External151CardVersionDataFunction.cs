/*
 * Publishes version information for one external card as a display-only assigner function bound to
 * that card's port. SendVersionData turns a name, installed and expected version numbers, a status
 * text and a flag into a one-entry version list. It sends an empty list when the installed version
 * is zero, and ResetCurrentVersion uses that zero path. Input does nothing.
 */
namespace AudioEngine
{
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    internal sealed class External151CardVersionDataFunction : AssignerFunction
    {
        /// <summary>
        /// The regular number is derived from the card's BlacklightPortIndex under BlacklightPort
        /// regularity.
        /// </summary>
        public External151CardVersionDataFunction(External151Card formDictionary)
            : base(
                name: "External151CardVersionData",
                regularity: AssignerRegularity.BlacklightPort, 
                regular: AssignerRegularityHelper.ToRegular(
                    regularity: AssignerRegularity.BlacklightPort, 
                    position: formDictionary.BlacklightPortIndex),
                index: 0, 
                displayAs: DisplayAs.Version, 
                initialValue: null, 
                inputValid: InputValidity.None, 
                outputValid: OutputValidity.ValueOnly, 
                displayUnits: DisplayUnits.Hex, 
                baseColour: LedColourType.Standard, 
                addFunction: true)
        {
        }

        /// <summary>
        /// Publishes the "no current version" state; the zero version number makes SendVersionData send
        /// an empty version list.
        /// </summary>
        internal void ResetCurrentVersion()
        {
            SendVersionData(name: "", versionNumber: 0, configurationVersionNumber: 0, description: "Error: No current version", sequenceCompatible: false);
        }

        public void SendVersionData(
            string name, uint versionNumber, uint configurationVersionNumber, string description, bool sequenceCompatible)
        {
            string configurationVersionString = configurationVersionNumber.ToString(provider: System.Globalization.CultureInfo.InvariantCulture);
            // A zero configuration version is shown as an empty required-version string instead of
            // "0".
            if (configurationVersionNumber == 0)
            {
                configurationVersionString = "";
            }

            VersionListValueEventArgs valueEventArgs;

            string versionNumberString = versionNumber.ToString(provider: System.Globalization.CultureInfo.InvariantCulture);
            // A version of 0 sends an empty list, and the name, description and other arguments
            // are dropped.
            if (versionNumber > 0)
            {
                // sequenceCompatible is passed as updateRequired, and the entry always gets the
                // Export button label.
                valueEventArgs = new VersionListValueEventArgs(new[] {
                    new VersionData(
                        name: name, 
                        currentVersion: versionNumberString, 
                        requiredVersion: configurationVersionString, 
                        status: description, 
                        updateRequired: sequenceCompatible,
                        buttonLabel: "Export") });
            }
            else
            {
                valueEventArgs = new VersionListValueEventArgs();
            }

            SendToDisplays(e: valueEventArgs);
        }

        /// <summary>
        /// Inputs are ignored, matching InputValidity.None.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }
    }
}

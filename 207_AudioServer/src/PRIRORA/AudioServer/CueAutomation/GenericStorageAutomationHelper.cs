namespace PRIRORA.AudioServer.CueAutomation
{
    /// <summary>
    /// The start-up step the audio server (020) runs before the cue manager is made: it sets up the automation
    /// script names that the upgrade of legacy automation snapshots reads.
    /// </summary>
    public static class GenericStorageAutomationHelper
    {
        /// <summary>
        /// Nothing to set up here: the tree holds neither the script names nor the legacy snapshot upgrade that reads
        /// them (the cue list has no legacy format to upgrade).
        /// </summary>
        public static void SetupAutomationScriptNamesUsingNetworkGenericStorage()
        {
        }
    }
}

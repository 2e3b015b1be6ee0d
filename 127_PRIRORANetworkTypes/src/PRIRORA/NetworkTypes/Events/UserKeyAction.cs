namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum UserKeyAction
    {
        // Members are added by the parts that name them.
        // How a user key or path control source (069) follows its switch: each press toggles the status (Once);
        // a short press toggles it and a held one acts while held (Continuous); a held press toggles it and a
        // short one acts while held (EdgeIfHeld). Any other action follows the switch.
        Once,
        Continuous,
        EdgeIfHeld,
        // The path control source's "Off" action (150's PathControlEventSourceSettingsView): no toggling, the status
        // follows the switch. Numbered clear of the values above.
        Off = 100,
    }
}

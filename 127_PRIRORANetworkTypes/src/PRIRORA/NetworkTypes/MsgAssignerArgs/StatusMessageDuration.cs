namespace PRIRORA.NetworkTypes.MsgAssignerArgs
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum StatusMessageDuration
    {
        Persistent,
        Short,
        Standard,
        Long,
        // Shown until the user has seen it (038's "cannot connect" error).
        Wait,
        Medium = Standard,
        // A short-lived message (192's misconfigured tile notice).
        Temporary = Short,
        // A message left up for a long while (030's MADI port lost lock warning).
        ShowForALongWhile = Long,
        // A timed message of low priority (040's failed route warning).
        TimedLow = Wait + 1,
        // A notice to the user (196's show files page: a read-only show cannot be saved); shown for the standard time.
        Notification,
        // Shown for as long as the status bar gives a message by default (064's reports of Dante network routing activity).
        Auto = Notification + 1,
        // Shown for three and a half seconds (064's route-not-made warning).
        ThreePointFiveSeconds = Auto + 1,
        // The normal (standard) time (017's Blacklight port error warnings).
        Normal = Standard,
        // The durations of the routing engine's client service messages (143): failed manual
        // routes, and failed auto routes.
        Many = ThreePointFiveSeconds + 1,
        Moderate = Many + 1,
        // The event manager's warnings on its commands (069: the event list full or empty).
        Commands = Moderate + 1,
        // The audio server's documentation export messages (020). Numbered clear of the values above.
        Message = 100,
    }
}

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Values the event manager (069) and the event view models (196) share.</summary>
    public static class EventsConstants
    {
        /// <summary>
        /// The path assignment of a path control source that is assigned to no path: regularity
        /// Nil (the regularity a path link is removed with), regular 0, control 0.
        /// </summary>
        public static readonly PathControlPathAssignment PathControlUnassigned =
            new PathControlPathAssignment { Regularity = AssignerRegularity.Nil, Regular = 0, PathControlIndex = 0 };
    }
}

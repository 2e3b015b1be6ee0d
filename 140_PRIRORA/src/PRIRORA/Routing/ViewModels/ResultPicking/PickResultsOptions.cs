namespace PRIRORA.Routing.ViewModels.ResultPicking
{
    /// <summary>
    /// What an <see cref="IPicksQueryResults"/> is asked to pick: every result of a range
    /// (exhaustive) or only its ends, only results the subject can be routed to, and whether a
    /// single route is all that may be made.
    /// </summary>
    public class PickResultsOptions
    {
        public bool Exhaustive { get; set; }

        public bool Routable { get; set; }

        public bool SingleRouteOnly { get; set; }
    }
}

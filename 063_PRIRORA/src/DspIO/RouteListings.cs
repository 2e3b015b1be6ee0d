namespace DspIO
{
    // The route listings of the Signalroutes / SIGNALROUTES commands (SignalroutesCommand,
    // DspSignalRoutesCommand): one routable paired with the route lines printed under it.

    /// <summary>A DSP source and the route lines printed under it (DspSignalRoutesCommand).</summary>
    internal sealed class SourceRouteListing<TSource, TRoutes>
    {
        public readonly TSource source;
        public readonly TRoutes routes;

        public SourceRouteListing(TSource source, TRoutes routes)
        {
            this.source = source;
            this.routes = routes;
        }
    }

    /// <summary>A DSP destination and the route lines printed under it (DspSignalRoutesCommand).</summary>
    internal sealed class DestRouteListing<TDest, TRoutes>
    {
        public readonly TDest dest;
        public readonly TRoutes routes;

        public DestRouteListing(TDest dest, TRoutes routes)
        {
            this.dest = dest;
            this.routes = routes;
        }
    }

    /// <summary>A DSP source and the route lines printed under it (SignalroutesCommand).</summary>
    internal sealed class SignalroutesSourceListing<TSource, TRoutes>
    {
        public readonly TSource source;
        public readonly TRoutes routes;

        public SignalroutesSourceListing(TSource source, TRoutes routes)
        {
            this.source = source;
            this.routes = routes;
        }
    }

    /// <summary>A DSP destination and the route lines printed under it (SignalroutesCommand).</summary>
    internal sealed class SignalroutesDestListing<TDest, TRoutes>
    {
        public readonly TDest dest;
        public readonly TRoutes routes;

        public SignalroutesDestListing(TDest dest, TRoutes routes)
        {
            this.dest = dest;
            this.routes = routes;
        }
    }
}

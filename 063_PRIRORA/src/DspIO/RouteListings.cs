namespace DspIO
{
    // The route listings of the Signalroutes / SIGNALROUTES commands (ToolbarStackPluginEventArgs,
    // ClientDesignerPaneEditor): one routable paired with the route lines printed under it.

    /// <summary>A DSP source and the route lines printed under it (ClientDesignerPaneEditor).</summary>
    internal sealed class SelectionPaneEditor<TSource, TRoutes>
    {
        public readonly TSource source;
        public readonly TRoutes routes;

        public SelectionPaneEditor(TSource source, TRoutes routes)
        {
            this.source = source;
            this.routes = routes;
        }
    }

    /// <summary>A DSP destination and the route lines printed under it (ClientDesignerPaneEditor).</summary>
    internal sealed class OutlineStreamPaneEditor<TDest, TRoutes>
    {
        public readonly TDest dest;
        public readonly TRoutes routes;

        public OutlineStreamPaneEditor(TDest dest, TRoutes routes)
        {
            this.dest = dest;
            this.routes = routes;
        }
    }

    /// <summary>A DSP source and the route lines printed under it (ToolbarStackPluginEventArgs).</summary>
    internal sealed class ContextFactoryPluginEventArgs<TSource, TRoutes>
    {
        public readonly TSource source;
        public readonly TRoutes routes;

        public ContextFactoryPluginEventArgs(TSource source, TRoutes routes)
        {
            this.source = source;
            this.routes = routes;
        }
    }

    /// <summary>A DSP destination and the route lines printed under it (ToolbarStackPluginEventArgs).</summary>
    internal sealed class ResourceAttributePluginEventArgs<TDest, TRoutes>
    {
        public readonly TDest dest;
        public readonly TRoutes routes;

        public ResourceAttributePluginEventArgs(TDest dest, TRoutes routes)
        {
            this.dest = dest;
            this.routes = routes;
        }
    }
}

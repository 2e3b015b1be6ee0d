namespace PRIRORA.DanteRouting
{
    /// <summary>
    /// Written for the build: the DanteRouting parts (trackers, reinitialiser, invalidation handler)
    /// export themselves as this type, and DanteRoutingBootstrapComponent imports them all at server
    /// start, which creates them.
    /// </summary>
    public interface IDanteRoutingInitComponent
    {
    }
}

namespace PRIRORA.DanteHC.Driver
{
    /// <summary>
    /// Written for the build: the Dante HC parts (045's bridge: config reappliers, VTL count functions,
    /// IP address monitor) export themselves as this type, and DanteHcBootstrapComponent imports them all
    /// at server start, which creates them.
    /// </summary>
    public interface IDanteHcInitComponent
    {
    }
}

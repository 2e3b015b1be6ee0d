namespace PRIRORA.BulkIO.GenericControl
{
    /// <summary>
    /// The MADI resources of a Dante expansion, as DanteExpansionMadiResourcesBuilder builds and
    /// hands them out. Its callers use no member of it.
    /// </summary>
    public interface IProvidesDanteExpansionMadiResources
    {
    }
}

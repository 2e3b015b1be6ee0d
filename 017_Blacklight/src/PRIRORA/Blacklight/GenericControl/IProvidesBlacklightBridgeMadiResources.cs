namespace PRIRORA.Blacklight.GenericControl
{
    /// <summary>
    /// The contract under which the MADI resources of the Blacklight ports are exported for a Blacklight
    /// bridge (BlacklightIOProvider exports itself under it); no caller reads a member through it.
    /// </summary>
    public interface IProvidesBlacklightBridgeMadiResources
    {
    }
}

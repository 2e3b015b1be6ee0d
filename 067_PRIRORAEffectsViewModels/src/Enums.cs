namespace PRIRORA.Effects.ViewModels
{
    /// <summary>
    /// Where an effects container is hosted; Invalid marks that no host is known.
    /// </summary>
    public enum EffectsContainerHosts
    {
        Invalid,
        EffectsRack,
        ChannelDetailsInsert,
        // The host whose effects parameter display control groups the effects parameter groups (065) build.
        AuxEditor
    };

    public enum Batching { Unknown, NotBatched, Batched };
}

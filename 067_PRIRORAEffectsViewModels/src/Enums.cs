/*
 * Enums for where an effects container is hosted and for batching state.
 */
namespace PRIRORA.Effects.ViewModels
{
    public enum EffectsContainerHosts
    {
        Invalid,
        EffectsRack,
        ChannelDetailsInsert
    };

    public enum Batching { Unknown, NotBatched, Batched };
}

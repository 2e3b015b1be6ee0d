/*
 * Contract for a source of DSP usage by effects rack type, with an event raised when it changes.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels
{
    public interface IProvidesDspUsageByEffectType
    {
        EffectsRackTypeDspUsageValueEventArgs UsageByEffectType { get; }
        event System.EventHandler UsageByEffectTypeChanged;
    }
}

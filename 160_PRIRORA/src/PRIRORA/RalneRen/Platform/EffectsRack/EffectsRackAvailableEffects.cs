using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.EffectsRack
{
    /// <summary>
    /// The effects a channel of a given leg count and format kind can insert (067 FxListDisplayViewModel, which builds
    /// the effects list menu from them): every rack type the racks offer for it, with the blocks one instance takes,
    /// marked unallocated (it can be inserted) while the racks have that many blocks free.
    /// </summary>
    public static class EffectsRackAvailableEffects
    {
        public static IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> GetEffects(AvailableEffectsRackBlocksValueEventArgs availableBlocks, int numLegs, bool hasFormat)
        {
            return availableBlocks.Effects
                .Where(effect => effect.NumLegs == numLegs && effect.HasFormat == hasFormat)
                .Select(effect => Tuple.Create(
                    effect.RackType,
                    effect.NumBlocks <= availableBlocks.AvailableBlocks ? EffectStatus.EffectUnallocated : EffectStatus.EffectAllocated,
                    effect.NumBlocks))
                .ToList();
        }
    }
}

/*
 * Menu item wrapping an EffectsRackType. In EffectCategoryFilter's tables these items are always
 * leaves.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public class EffectTypeMenuItemContainer : EffectMenuItemContainer
    {
        public EffectTypeMenuItemContainer(EffectsRackType type)
        {
            Type = type;
        }

        public EffectsRackType Type { get; private set; }
    }
}

/*
 * Menu item wrapping an EffectCategory. EffectCategoryFilter.GetChildContainers resolves such
 * items to child lists.
 */
namespace PRIRORA.DisplayUtils
{
    public class EffectCategoryMenuItemContainer : EffectMenuItemContainer
    {
        public EffectCategoryMenuItemContainer(EffectCategory category)
        {
            Category = category;
        }

        public EffectCategory Category { get; private set; }
    }
}

/*
 * Empty abstract base, so category and type items share one list.
 */
namespace PRIRORA.DisplayUtils
{
    public abstract class EffectMenuItemContainer
    {
    }
}

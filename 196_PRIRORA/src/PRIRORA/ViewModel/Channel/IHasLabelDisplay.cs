/*
 * Gives an object a label display view model that views can bind to.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    public interface IHasLabelDisplay
    {
        LabelDisplayViewModel Label { get; }
    }
}

/*
 * Groups a real-valued control, an LED switch for selecting it and a second real-valued control,
 * with change notification for consumers.
 */
using System.ComponentModel;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Define a selectable value
    /// </summary>
    public interface ISelectableRealValue : INotifyPropertyChanged
    {
        RealAssignerControlViewModel RealValueViewModel { get; }
        LedSwitchAssignerControlViewModel SelectViewModel { get; }
        RealAssignerControlViewModel SecondaryRealValueViewModel { get; }
    }
}

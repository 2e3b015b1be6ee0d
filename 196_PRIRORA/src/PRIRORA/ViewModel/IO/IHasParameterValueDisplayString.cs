/*
 * Exposes the display string view model of the selected parameter value, with change notification.
 */
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO
{
    public interface IHasParameterValueDisplayString : INotifyPropertyChanged
    {
        ValueDisplayStringViewModel SelectedValueDisplayString { get; }
    }
}

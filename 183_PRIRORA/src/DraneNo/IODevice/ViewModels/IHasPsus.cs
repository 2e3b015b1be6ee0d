/*
 * Exposes the power supplies as a read-only observable collection of view models.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasPsus
    {
        //Collection of power supplies
        ReadOnlyObservableCollection<PsuViewModel> Psus { get; }
    }
}

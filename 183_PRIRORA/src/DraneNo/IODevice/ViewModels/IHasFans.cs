/*
 * Exposes the fans as a read-only observable collection of view models.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasFans
    {
        //Collection of fans
        ReadOnlyObservableCollection<FanViewModel> Fans { get; }
    }
}

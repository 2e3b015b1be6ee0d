/*
 * Exposes temperature sensors as a read-only observable collection of TemperatureSensorViewModel
 * items.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasTemperatureSensors
    {
        //Collection of temperature sensors
        ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; }
    }
}

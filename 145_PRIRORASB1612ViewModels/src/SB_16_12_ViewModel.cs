using System.Collections.ObjectModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Base of the SB 16.12 models' view models: the box's fans, power supplies and temperature sensors, whose counts
    /// the model passes (SB_16_12_A_ViewModel: 1, 2, 1).
    /// </summary>
    public abstract class SB_16_12_ViewModel : DanteDeviceViewModel, IHasFans, IHasPsus
    {
        protected SB_16_12_ViewModel(int fanCount, int psuCount, int temperatureSensorCount)
        {
            Fans = BuildCollection<FanViewModel>(fanCount, number => new FanViewModel { Number = number });
            Psus = BuildCollection<PsuViewModel>(psuCount, number => new PsuViewModel { Number = number });
            TemperatureSensors = BuildCollection<TemperatureSensorViewModel>(temperatureSensorCount, number => new TemperatureSensorViewModel { Number = number });
            AddChildren(Fans);
            AddChildren(Psus);
            AddChildren(TemperatureSensors);
        }

        [AssignableComponent("Fans")]
        public ReadOnlyObservableCollection<FanViewModel> Fans { get; private set; }

        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }

        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; private set; }
    }
}

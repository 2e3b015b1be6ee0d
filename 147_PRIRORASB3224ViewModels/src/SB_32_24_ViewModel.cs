/*
 * Gives a Dante device view model three hardware groups (fans, power supplies and temperature
 * sensors), each exposed read-only and sized by counts a subclass passes to the constructor. The
 * constructor fills each group through BuildCollection, then hands the groups to AddChildren.
 */
#region

using System.Collections.ObjectModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;

#endregion

namespace PRIRORA.SB_32_24.ViewModels
{
    public abstract class SB_32_24_ViewModel : DanteDeviceViewModel, IHasFans, IHasPsus
    {
        protected SB_32_24_ViewModel(int fanCount, int psuCount, int temperatureSensorCount)
        {
            // Each factory takes the number BuildCollection supplies and stores it as that item's
            // Number.
            Fans = BuildCollection<FanViewModel>(fanCount, number => new FanViewModel {Number = number});
            Psus = BuildCollection<PsuViewModel>(psuCount, number => new PsuViewModel {Number = number});
            TemperatureSensors = BuildCollection<TemperatureSensorViewModel>(temperatureSensorCount,
                                                                             number =>
                                                                                 new TemperatureSensorViewModel
                                                                                 {
                                                                                     Number = number
                                                                                 });

            // This runs only after all three groups are built, and adds them in this order: fans,
            // power supplies, temperatures.
            AddChildren(Fans);
            AddChildren(Psus);
            AddChildren(TemperatureSensors);
        }

        /// <summary>
        /// The attribute text labels each group for the assigner, and with private setters only
        /// this class can replace a collection.
        /// </summary>
        [AssignableComponent("Fans")]
        public ReadOnlyObservableCollection<FanViewModel> Fans { get; private set; }

        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }

        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; private set; }
    }
}

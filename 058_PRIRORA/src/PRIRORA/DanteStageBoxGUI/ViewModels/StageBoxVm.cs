/*
 * Abstract view model for a stage box with a chosen number of inputs and outputs. The constructor
 * builds fixed collections of two fans, two power supplies and seven temperature sensors. It then
 * creates the sync, operating-level, auto-pad, recalibrate, ownership, channel, GPIO, protect and
 * reset view models and registers all of them as children. Each is exposed through a property
 * tagged either as a named assignable component or as a device control, whose function name gets
 * the "DanteStageBox.Device." prefix. Regular reports a one-based number derived from Index.
 */
using System.Collections.ObjectModel;
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces.Device;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public abstract class StageBoxVm
        : DanteDeviceViewModel, IOwnable, IHasChannels, IHasGpio, IHasFans, IHasPsus, IHasTemperatureSensors,
            IHasAutoPad, IHasOperatingLevel, IHasRecalibrateAll, IHasDeviceProtect, IResettable
    {
        /// <summary>
        /// numInputs and numOutputs go only to ChannelsVm; every other count is fixed here.
        /// </summary>
        protected StageBoxVm(int numInputs, int numOutputs)
        {
            Fans = BuildCollection(2, x => new FanViewModel {Number = x});
            Psus = BuildCollection(2, x => new PsuViewModel {Number = x});
            TemperatureSensors = BuildCollection(7, x => new TemperatureSensorViewModel {Number = x});

            AddChildren(Fans);
            AddChildren(Psus);
            AddChildren(TemperatureSensors);

            // Each assignment inside the argument list sets a property and passes that same
            // instance to AddChildren; interface-typed properties are cast back to their concrete
            // view models.
            AddChildren(
                StageBoxSync = new LedSwitchAssignerControlViewModel(),
                (OperatingLevel = new OperatingLevelViewModel()) as OperatingLevelViewModel,
                AutoPadEnable = new LedSwitchAssignerControlViewModel(),
                RecalibrateAll = new LedSwitchAssignerControlViewModel(),
                (Ownership = new DeviceOwnershipViewModel()) as DeviceOwnershipViewModel,
                (Channels = new ChannelsVm(numInputs, numOutputs)) as ChannelsVm,
                (Gpio = new GpioVm()) as GpioVm,
                DeviceProtectMode = new LedAssignerControlViewModel(),
                Reset = new LedSwitchAssignerControlViewModel()
                );
        }

        /// <summary>
        /// Index 0 gives Regular 1, and Index 3 gives 4.
        /// </summary>
        [ScopeRegularSpecifierProperty] public int Regular => Index + 1;

        [AssignableComponent("StatusSync")] public LedSwitchAssignerControlViewModel StageBoxSync { get; private set; }

        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel { get; private set; }

        [AssignableDeviceControlAttribute("AutoPadEnable")]
        public LedSwitchAssignerControlViewModel AutoPadEnable { get; private set; }
        [AssignableDeviceControlAttribute("RecalibrateAll")]
        public LedSwitchAssignerControlViewModel RecalibrateAll { get; private set; }

        [AssignableComponent("Ownership")] public IOwnership Ownership { get; private set; }

        [AssignableComponent("Fans")]
        public ReadOnlyObservableCollection<FanViewModel> Fans { get; private set; }

        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }

        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; private set; }

        [AssignableComponent("Channels")] public IChannelsVm Channels { get; private set; }

        [AssignableComponent("GPIO")] public IGpioVm Gpio { get; private set; }

        /// <summary>
        /// The function name here is "DanteStageBox.Device.DeviceProtect", even though the property
        /// is DeviceProtectMode.
        /// </summary>
        [AssignableDeviceControlAttribute("DeviceProtect")]
        public LedAssignerControlViewModel DeviceProtectMode { get; private set; }
        [AssignableDeviceControlAttribute("DeviceReset")]
        public LedSwitchAssignerControlViewModel Reset { get; private set; }
    }
}

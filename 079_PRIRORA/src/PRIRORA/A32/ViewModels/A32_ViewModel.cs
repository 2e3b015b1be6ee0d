using System.Collections.ObjectModel;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.A32.ViewModels
{
    /// <inheritdoc />
    [DeviceClassification("A32")]
    [ScopeNamePrefix("NetIoA32." )]
    [ScopeRegularity(Regularity)]
    public class A32_ViewModel : MixedFormatStageBoxViewModel
    {
        /// <inheritdoc />
        public A32_ViewModel() : this(32, 32, false)
        {
        }

        /// <summary>
        /// Public construction always passes 32 inputs, 32 transmit channels and no head amp
        /// control; other counts only arise through this private constructor.
        /// </summary>
        private A32_ViewModel(ushort ioChannelCount, ushort transmitChannelCount, bool hasHa)
        {
            //Initialise the PSUs
            Psus = DanteDeviceViewModel.BuildCollection(2, i => new PsuViewModel {Number = i});
            // One sensor and two PSUs are built here; BuildCollection passes the number i to each
            // item, which becomes its Number.
            TemperatureSensors = DanteDeviceViewModel.BuildCollection(1, i => new TemperatureSensorViewModel { Number = i });
            // Psus and TemperatureSensors must be assigned before they are added as children, or
            // null collections would be registered.
            AddChildren(Psus);
            AddChildren(TemperatureSensors);

            // Each assignment runs inside the argument list, so the properties are set before
            // AddChildren receives the three components.
            AddChildren
            (
                (OperatingLevel = new OperatingLevelViewModel()) as OperatingLevelViewModel,
                (Ownership = new DeviceOwnershipWithChannelsViewModel()) as DeviceOwnershipWithChannelsViewModel,
                (Channels = new AnalogueChannelsViewModel(ioChannelCount, transmitChannelCount, null, hasHa)) as AnalogueChannelsViewModel
            );
        }
        /// <summary>
        ///     Provides the Regular position in Assigner
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        /// <summary>
        /// Provides a view of the proper operating level of the device.
        /// </summary>
        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel { get; private set; }


        /// <summary>
        /// An <see cref="IOwnership"/> for this device.
        /// </summary>
        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        /// <summary>
        /// Provides a view of the proper channel lists of the device.
        /// </summary>
        [AssignableComponent("Channels")]
        public IChannelsVm Channels { get; private set; }


        /// <summary>
        /// The <see cref="PsuViewModel"/> instances
        /// available on this device.
        /// </summary>
        [AssignableComponent("PSUs")]
        public ReadOnlyObservableCollection<PsuViewModel> Psus { get; private set; }

        /// <summary>
        /// The <see cref="NetworkTypes.Transmitable.Temperature.TemperatureSensor"/>
        /// available on this device.
        /// </summary>
        [AssignableComponent("Temperatures")]
        public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors { get; private set; }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.IO.Device
{
    /// <summary>
    /// Provides the necessary abstraction for UI rendering and interaction for <see cref="D3232Settings"/>.
    /// </summary>
    public class D3232ViewModel : StageBoxViewModel
    {
        /// <summary>
        /// The number of channels a device exposes
        /// </summary>
        public const int InputCount = 32;

        /// <summary>
        /// The number of channels a device exposes
        /// </summary>
        public const int OutputCount = 32;

        /// <summary>
        /// An array of <see cref="AesInputPairViewModel"/> instances, each of which provides a UI control view for a single 
        /// Digital Input channel of a 16 channel AES Interface.
        /// </summary>
        private ReadOnlyCollection<AesInputPairViewModel> m_inputPairs;
        /// <summary>
        /// An array of <see cref="AesOutputPairViewModel"/> instances, each of which provides a UI control view for a single 
        /// Digital Output channel of a 16 channel AES Interface.
        /// </summary>
        private ReadOnlyCollection<AesOutputPairViewModel> m_outputPairs;

        /// <summary>
        /// Initializes a new instance of the <see cref="D3232ViewModel" /> class.
        /// </summary>
        /// <param name="devicesHost">
        /// A <see cref="IHostsDevices"/> instance that provides access to other <see cref="IODeviceViewModel"/> instances 
        /// on the network to which this instance belongs.
        /// </param>
        /// <param name="settings">
        /// An instance of <see cref="D3232Settings"/> which is used to configure this new instance.
        /// </param>
        public D3232ViewModel(IHostsDevices devicesHost, D3232Settings settings) : base(devicesHost, settings, "AES")
        {
            // LoadSettings depends on Index and Host, which are set by the base constructor.
            LoadSettings(settings);
        }

        /// <summary>
        /// Gets an Image file path of an image to be used for the banner in this Input Range Control.
        /// </summary>
        public string D3232BannerImage
        {
            get { return @"Common\Banners\D-3232-ban.png"; }
        }

        /// <summary>
        /// Gets the D-3232 icon path.
        /// </summary>
        public string D3232IconImage
        {
            get { return @"Common\Icons\D-3232.png"; }
        }

        /// <summary>
        /// Gets an array of <see cref="AesInputPairViewModel"/>, each of which provides a ViewModel for a single 
        /// Digital Input channel of a 16 channel AES Interface.
        /// </summary>
        public ReadOnlyCollection<AesInputPairViewModel> InputPairs
        {
            get { return m_inputPairs; }
            private set { m_inputPairs = value; }
        }

        /// <summary>
        /// Gets an array of <see cref="AesOutputPairViewModel"/>, each of which provides a ViewModel for a single 
        /// Digital Output channel of a 16 channel AES Interface.
        /// </summary>
        public ReadOnlyCollection<AesOutputPairViewModel> OutputPairs
        {
            get { return m_outputPairs; }
            private set { m_outputPairs = value; }
        }

        /// <summary>
        /// This private method initializes the state of this instance to reflect the state of the supplied AES settings.
        /// </summary>
        /// <param name="settings">
        /// An instance of <see cref="D3232Settings"/> which contains the settings 
        /// this instance is to be initialized to reflect.
        /// </param>
        private void LoadSettings(D3232Settings settings)
        {
            // Inputs and outputs use separate host-wide blocks of 32, so box 1 covers inputs 32 to
            // 63 and outputs 32 to 63.
            int firstInput = Index * InputCount;

            // The literal 32 here must stay equal to InputCount, or the route names will drift
            // from the channel block.
            var inputRouteNames = Host.BulkInputs.Skip(firstInput).Take(32)
                .Select(bulkIo => bulkIo.RouteNames).ToArray();

            // The builder groups the channels into AES pairs, so the route names passed in are per
            // channel while each view model covers a pair.
            var inputPairs = AesInputPairViewModel.Build(
                new AesInputPairViewModel.RangeSpecification(settings.AesInputs) {RouteNames = inputRouteNames});

            InputPairs = new ReadOnlyCollection<AesInputPairViewModel>(inputPairs);

            int firstOutput = Index * OutputCount;

            // The literal 32 here must stay equal to OutputCount for the same reason as for
            // inputs.
            var outputRouteNames = Host.BulkOutputs.Skip(firstOutput).Take(32)
                .Select(bulkIo => bulkIo.RouteNames).ToArray();

            var outputPairs = AesOutputPairViewModel.Build(
                new AesOutputPairViewModel.RangeSpecification(settings.AesOutputs) {RouteNames = outputRouteNames});

            OutputPairs = new ReadOnlyCollection<AesOutputPairViewModel>(outputPairs);

            // All input pairs are registered before all output pairs, so the child order is inputs
            // then outputs.
            foreach (DeviceIOViewModel deviceIO in Enumerables.Flatten<DeviceIOViewModel>(InputPairs, OutputPairs))
            {
                AddChildDeviceIO(deviceIO);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources. The Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly or indirectly by a user's code. Managed and unmanaged resources can be disposed.
        /// If disposing equals false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. Only unmanaged resources can be disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only references are cleared, and the pair view models are not disposed here.
                    InputPairs = null;
                    OutputPairs = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Resolves a node path from a given <see cref="DeviceIOSettingsValueEventArgs"/> instance.
        /// </summary>
        internal override bool ResolvePathAndDeleteImage(DeviceIOSettingsValueEventArgs args)
        {
            if (base.ResolvePathAndDeleteImage(args))
            {
                return true;
            }

            var channelSettings = args.Settings;
            var index = args.SettingsIndex;

            if (channelSettings is AesInputPairSettings)
            {
                var inputPairs = InputPairs;
                // The index is checked against the pair collection, so SettingsIndex must count
                // pairs rather than channels.
                if (inputPairs.Count <= index)
                {
                    throw new ArgumentException("Invalid AES input pair index", "args");
                }

                var inputPair = inputPairs[index];
                return inputPair.ProcessSettingsFromServer(channelSettings as AesInputPairSettings);
            }

            if (channelSettings is AesOutputPairSettings)
            {
                var outputPairs = OutputPairs;
                // This is the same pair-index rule as for inputs, applied to the outputs.
                if (outputPairs.Count <= index)
                {
                    throw new ArgumentException("Invalid AES output pair index", "args");
                }

                var outputPair = outputPairs[index];
                return outputPair.ProcessSettingsFromServer(channelSettings as AesOutputPairSettings);
            }

            return false;
        }
    }
}

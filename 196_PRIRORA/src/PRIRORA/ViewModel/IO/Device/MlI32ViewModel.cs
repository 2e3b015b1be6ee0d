using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;

namespace PRIRORA.ViewModel.IO.Device
{
    /// <summary>
    /// Provides the necessary abstraction for UI rendering and interaction for <see cref="MlI32Settings"/>.
    /// </summary>
    public class MlI32ViewModel : StageBoxViewModel
    {
        /// <summary>
        /// The number of channels a ML-I32 exposes
        /// </summary>
        public const int InputCount = 32;

        /// <summary>
        /// An array of <see cref="AdcViewModel"/> instances, each of which provides a UI control view for a single 
        /// Analogue Input channel of a 32 channel Analogue to Digital Converter.
        /// </summary>
        private ReadOnlyCollection<AdcViewModel> m_adcs;

        /// <summary>
        /// Initializes a new instance of the <see cref="MlI32ViewModel" /> class.
        /// </summary>
        /// <param name="devicesHost">
        /// A <see cref="IHostsDevices"/> instance that provides access to other <see cref="IODeviceViewModel"/> instances 
        /// on the network to which this instance belongs.
        /// </param>
        /// <param name="settings">
        /// An instance of <see cref="MlI32Settings"/> which is used to configure this new instance.
        /// </param>
        public MlI32ViewModel(IHostsDevices devicesHost, MlI32Settings settings) : base(devicesHost, settings, "In")
        {
            // The instance's Index and Host come from the base constructor, so LoadSettings can
            // only run after it.
            LoadSettings(settings);
        }

        /// <summary>
        /// Gets an Image file path of an image to be used for the banner in this Input Range Control.
        /// </summary>
        public string MlI32BannerImage
        {
            get { return @"Common\Banners\ML-I32-ban.png"; }
        }

        /// <summary>
        /// Gets the ML-I32 Icon path.
        /// </summary>
        public string MlI32IconImage
        {
            get { return @"Common\Icons\ML-I32.png"; }
        }

        /// <summary>
        /// Gets an array of <see cref="AdcViewModel"/>, each of which provides a ViewModel for a single 
        /// Analogue Input channel of a 32 channel Analogue to Digital Converter.
        /// </summary>
        public ReadOnlyCollection<AdcViewModel> Adcs
        {
            get { return m_adcs; }
            private set { m_adcs = value; }
        }

        /// <summary>
        /// This private method initializes the state of this instance to reflect the state of the supplied ML-I32 settings.
        /// </summary>
        /// <param name="settings">
        /// An instance of <see cref="MlI32Settings"/> which contains the settings this instance is to be initialized to reflect.
        /// </param>
        private void LoadSettings(MlI32Settings settings)
        {
            if (settings.Adcs == null)
            {
                throw new ArgumentException("No valid ADC settings in ML 32.32 settings");
            }

            // Each ML-I32 owns a block of 32 host-wide channels, so box 2 starts at channel 64 and
            // covers channels 64 to 95.
            int firstChannel = Index * InputCount;

            // Skip and Take do not throw when the host list is short, so a box near the end of the
            // list gets fewer gains than channels.
            var gains = Host.AdcGains.Skip(firstChannel).Take(InputCount).ToArray();
            // Route names are taken from the same block of 32 as the gains so that each ADC pairs
            // with its own host channel.
            var routeNames = Host.BulkInputs.Skip(firstChannel).Take(InputCount)
                .Select(bulkIo => bulkIo.RouteNames).ToArray();

            var adcs = AdcViewModel.Build(
                new AdcViewModel.AdcRangeSpecification(settings, gains) {RouteNames = routeNames});

            // The collection is wrapped read-only so that bindings cannot add or remove channels
            // after construction.
            Adcs = new ReadOnlyCollection<AdcViewModel>(adcs);

            // Naming schemes are applied before the ADCs are added as children.
            AddStandardInputsNamingSchemes(Adcs);

            foreach (var adc in Adcs)
            {
                AddChildDeviceIO(adc);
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
                    // Only the reference is dropped here, and the ADC view models themselves are
                    // not disposed by this class.
                    Adcs = null;
                }
            }
            finally
            {
                // The base dispose runs in finally so that it still happens if clearing the
                // collection throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Resolves a node path from a given <see cref="DeviceIOSettingsValueEventArgs"/> instance.
        /// </summary>
        internal override bool ResolvePathAndDeleteImage(DeviceIOSettingsValueEventArgs args)
        {
            // The base class gets the first chance at the settings, and channel lookup happens
            // only when it declines.
            if (base.ResolvePathAndDeleteImage(args))
            {
                return true;
            }

            var channelSettings = args.Settings;
            var index = args.SettingsIndex;

            if (channelSettings is AdcSettings)
            {
                var adcs = Adcs;
                // The index is compared only against the upper bound, so a negative index reaches
                // the indexer and throws there instead.
                if (adcs.Count <= index)
                {
                    throw new ArgumentException("Invalid ADC index", "args");
                }

                var adc = adcs[index];
                return adc.ProcessSettingsFromServer(channelSettings as AdcSettings);
            }

            return false;
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    /// <summary>
    /// Provides the necessary abstraction for UI rendering and interaction for <see cref="MlO32Settings"/>.
    /// </summary>
    public class MlO32ViewModel : StageBoxViewModel
    {
        /// <summary>
        /// The number of channels a ML-O32 exposes
        /// </summary>
        public const int OutputCount = 32;

        /// <summary>
        /// An array of <see cref="DacViewModel"/> instances, each of which provides a UI control view for a single 
        /// Analogue Output channel of a 32 channel Digital to Analogue Converter.
        /// </summary>
        private ReadOnlyCollection<DacViewModel> m_dacs;
        /// <summary>
        /// Backing store for <see cref="DacGain"/>
        /// </summary>
        private SelectableRealAssignerControlData m_dacGain;

        /// <summary>
        /// Initializes a new instance of the <see cref="MlO32ViewModel" /> class.
        /// </summary>
        /// <param name="devicesHost">
        /// A <see cref="IHostsDevices"/> instance that provides access to other <see cref="IODeviceViewModel"/> instances 
        /// on the network to which this instance belongs.
        /// </param>
        /// <param name="settings">
        /// An instance of <see cref="MlO32Settings"/> which is used to configure this new instance.
        /// </param>
        public MlO32ViewModel(IHostsDevices devicesHost, MlO32Settings settings) : base(devicesHost, settings, "Out")
        {
            // LoadSettings needs Index from the base constructor, and the gain lookup below needs
            // the same Index.
            LoadSettings(settings);
            var index = Index;
            var dacGains = devicesHost.DacGains;
            if (dacGains != null)
            {
                // A DAC gain exists per box and not per channel, so it is looked up by box index;
                // a host with too few gains leaves DacGain null.
                DacGain = dacGains.Length > index ? dacGains[index] : null;
            }
        }

        /// <summary>
        /// Gets an Image file path of an image to be used for the banner in this Input Range Control.
        /// </summary>
        public string MlO32BannerImage
        {
            get { return @"Common\Banners\ML-O32-ban.png"; }
        }

        /// <summary>
        /// Gets the ML-O32 Icon path.
        /// </summary>
        public string MlO32IconImage
        {
            get { return @"Common\Icons\ML-O32.png"; }
        }

        /// <summary>
        /// Gets an array of <see cref="DacViewModel"/>, each of which provides a ViewModel for a single 
        /// Analogue Output channel of a 32 channel Digital to Analogue Converter.
        /// </summary>
        public ReadOnlyCollection<DacViewModel> Dacs
        {
            get { return m_dacs; }
            private set { m_dacs = value; }
        }

        /// <summary>
        /// This is the single gain control for the whole box, and it is null when the host has no
        /// gain for this index.
        /// </summary>
        public SelectableRealAssignerControlData DacGain
        {
            get { return m_dacGain; }
            private set { m_dacGain = value; }
        }

        /// <summary>
        /// This private method initializes the state of this instance to reflect the state of the supplied ML-O32 settings.
        /// </summary>
        /// <param name="settings">
        /// An instance of <see cref="MlO32Settings"/> which contains the settings this instance is to be initialized to reflect.
        /// </param>
        private void LoadSettings(MlO32Settings settings)
        {
            if (settings.Dacs == null)
            {
                throw new ArgumentException("No valid DAC settings in ML 32.32 settings");
            }

            // Each ML-O32 owns a block of 32 host-wide output channels, so box 1 covers channels
            // 32 to 63.
            int firstChannel = Index * OutputCount;

            // Take does not throw on a short host list, so fewer route names than DACs can be
            // passed on.
            var routeNames = Host.BulkOutputs.Skip(firstChannel).Take(OutputCount)
                .Select(bulkIo => bulkIo.RouteNames).ToArray();

            var dacs = DacViewModel.Build(
                new DacViewModel.DacRangeSpecification(settings) {RouteNames = routeNames});

            Dacs = new ReadOnlyCollection<DacViewModel>(dacs);

            // Naming schemes are applied before the DACs are registered as children.
            AddStandardOutputsNamingSchemes(Dacs);
            foreach (var dac in Dacs)
            {
                AddChildDeviceIO(dac);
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
                    Dacs = null;
                    // Only references are cleared, and the DAC view models and gain control are
                    // not disposed here.
                    DacGain = null;
                }
            }
            finally
            {
                // The base dispose runs in finally so that it still happens if clearing the
                // collections throws.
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

            if (channelSettings is DacSettings)
            {
                var dacs = Dacs;
                // Only the upper bound is checked, so a negative index fails in the indexer.
                if (dacs.Count <= index)
                {
                    throw new ArgumentException("Invalid DAC index", "args");
                }

                var dac = dacs[index];
                return dac.ProcessSettingsFromServer(channelSettings as DacSettings);
            }

            return false;
        }
    }
}

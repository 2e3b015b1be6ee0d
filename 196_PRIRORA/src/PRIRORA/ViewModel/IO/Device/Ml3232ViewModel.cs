/*
 * Stage-box view model for a device with 32 inputs and 32 outputs. It builds one AdcViewModel per
 * input and one DacViewModel per output from the host's shared gain and bulk IO arrays, and it
 * picks this device's DAC gain control. BuildIos slices each host array by this device's Index, so
 * device n uses entries n*32 through n*32+31. Each ADC and DAC is passed to AddChildDeviceIO, so
 * their change requests flow up through the base with this device's index attached. Incoming
 * settings go to the base first, then to a single ADC or DAC chosen by settings type and
 * SettingsIndex.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.ViewModel.IO.Device
{
    public class Ml3232ViewModel : StageBoxViewModel
    {
        #region Constants

        public const int InputCount = 32;
        public const int OutputCount = 32;

        #endregion

        #region Construction

        public Ml3232ViewModel(IHostsDevices devicesHost, Ml3232Settings settings) : base(devicesHost, settings, "I/O")
        {
            PriroraAssert.Assert(devicesHost != null);
            PriroraAssert.Assert(settings != null);

            BuildIos(settings);

            int index = Index;

            var dacGains = devicesHost.DacGains;
            // A null DacGains array leaves DacGain unset. An array with no entry at Index leaves
            // DacGain null; for example, a device at Index 2 with a two-element array gets no DAC
            // gain control.
            if (dacGains != null)
                DacGain = dacGains.Length > index ? dacGains[index] : null;
        }

        #endregion

        #region Properties

        public string Ml3232BannerImage
        {
            get { return @"Common\Banners\ML-3232-ban.png"; }
        }

        public string Ml3232IconImage
        {
            get {
                return @"Common\Icons\ML-3232.png";
            }
        }

        private ReadOnlyCollection<AdcViewModel> adcs;
        public ReadOnlyCollection<AdcViewModel> Adcs
        {
            get { return adcs; }
            private set
            {
                adcs = value;
            }
        }

        private ReadOnlyCollection<DacViewModel> dacs;
        public ReadOnlyCollection<DacViewModel> Dacs
        {
            get { return dacs; }
            private set
            {
                dacs = value;
            }
        }

        private SelectableRealAssignerControlData dacGain;
        public SelectableRealAssignerControlData DacGain
        {
            get { return dacGain; }
            private set
            {
                dacGain = value;
            }
        }

        #endregion

        #region Methods

        private void BuildIos(Ml3232Settings settings)
        {
            // With Index 1 the offset is 32, so the ADCs take host gains and bulk inputs 32
            // through 63. If the host arrays are shorter, Skip and Take return fewer items instead
            // of throwing.
            int index = Index * 32;
            SelectableRealAssignerControlData[] gains = Host.AdcGains.Skip(index).Take(InputCount).ToArray();
            RouteNamesAssignerControlViewModel[] routeNamesCollections =
              Host.BulkInputs.Skip(index).Take(InputCount).Select(bulkIo => bulkIo.RouteNames).ToArray();
            var adcRangeSpecification = new AdcViewModel.AdcRangeSpecification(settings, gains) { RouteNames = routeNamesCollections };
            Adcs = new ReadOnlyCollection<AdcViewModel>(AdcViewModel.Build(adcRangeSpecification));

            int offset = Index * OutputCount;
            var routeNamesCollections2 = Host.BulkOutputs.Skip(offset).Take(OutputCount).Select(bulkIo => bulkIo.RouteNames).ToArray();
            var dacRangeSpecification = new DacViewModel.DacRangeSpecification(settings) { RouteNames = routeNamesCollections2 };
            Dacs = new ReadOnlyCollection<DacViewModel>(DacViewModel.Build(dacRangeSpecification));

            // The naming schemes are built from the finished ADC and DAC collections, so they must
            // be added after Adcs and Dacs are set.
            AddStandardInputsNamingSchemes(Adcs);
            AddStandardOutputsNamingSchemes(Dacs);

            // Flatten yields the ADCs first, then the DACs. The result of AddChildDeviceIO is
            // ignored, so an IO that AddChildren rejects is simply left unhooked.
            foreach (DeviceIOViewModel deviceIO in new IEnumerable<DeviceIOViewModel>[] { Adcs, Dacs }.Flatten())
            {
                AddChildDeviceIO(deviceIO);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Adcs = null;
                    Dacs = null;
                    DacGain = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        internal override bool ResolvePathAndDeleteImage(DeviceIOSettingsValueEventArgs e)
        {
            // If the base handled the settings, this returns true at once. Only settings the base
            // did not handle are matched to an ADC or DAC here.
            if (base.ResolvePathAndDeleteImage(e)) return true;

            object settings = e.Settings;
            int settingsIndex = e.SettingsIndex;

            if (settings is AdcSettings)
            {
                ReadOnlyCollection<AdcViewModel> adcs = Adcs;
                // A SettingsIndex at or beyond Count (for example 32 when there are 32 ADCs)
                // throws ArgumentException naming settingsIndex.
                if (adcs.Count <= settingsIndex) throw new ArgumentException("Invalid ADC index", "settingsIndex");
                return adcs[settingsIndex].ProcessSettingsFromServer(settings as AdcSettings);
            }

            if (settings is DacSettings)
            {
                ReadOnlyCollection<DacViewModel> dacs = Dacs;
                if (dacs.Count <= settingsIndex) throw new ArgumentException("Invalid DAC index", "settingsIndex");
                return dacs[settingsIndex].ProcessSettingsFromServer(settings as DacSettings);
            }

            // Settings that are neither ADC nor DAC settings are reported as not handled.
            return false;
        }

        #endregion
    }
}

/*
 * Holds the assigner-bound settings and control view models for a device slot, and builds the
 * element shown for it from the device settings list. When the Settings list changes, each entry
 * becomes a concrete device view model through a factory chosen by the settings' runtime type. One
 * entry gives a single device, and two or more give a stack of the first two. Edit requests raised
 * by the element are forwarded to ChangeSettings, and server change notifications from
 * ChangeSettings are passed back to the element. LoadInScope registers the children under fixed
 * control names, numbering the gain and LED arrays from 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.IO.Device
{
    public class DevicesViewModel : ContainerViewModel, ILoadsInAssignerScope
    {

        /// <summary>
        /// Maps each supported settings type to a constructor of its device view model. Lookups use
        /// the exact runtime type.
        /// </summary>
        private readonly Dictionary<Type, DeviceServiceDelegate> deviceFactories;
        /// <summary>
        /// Serialises the compare, dispose and swap in the DeviceElement setter.
        /// </summary>
        private readonly object deviceElementLock = new object();
        private readonly IHostsDevices devicesHost;
        /// <summary>
        /// Number of ADC gain controls created in CreateChildren.
        /// </summary>
        private readonly int ioCount;
        private DeviceElementViewModel deviceElement;
        private bool hostsStack;
        private DeviceClassificationsViewModel supportedClassifications;
        private SettingsViewModel settings;
        private ChangeSettingsViewModel changeSettings;
        private SettingsViewModel conflictingSettings;
        private SettingsViewModel redundantDeviceSettings;
        private ResolveConflictsViewModel resolveConflicts;
        private SetDeviceViewModel setDevice;
        private VersionListAssignerControlViewModel firmware;
        private SelectableRealAssignerControlData[] adcGains;
        private SelectableRealAssignerControlData[] dacGains;
        private LedSwitchAssignerControlViewModel[] attentionLedsClearers;

        public DevicesViewModel(IHostsDevices devicesHost, int ioCount)
        {
            this.devicesHost = devicesHost;
            this.ioCount = ioCount;
            // Factories and children are created before the event subscriptions, because the
            // handlers use Settings, ChangeSettings and deviceFactories.
            deviceFactories = CreateDeviceFactories(devicesHost);
            CreateChildren();

            Settings.SettingsChanged += OnSettingsChanged;
            ChangeSettings.SettingChangedInServer += OnSettingChangedInServer;
        }

        /// <summary>
        /// Warnings and verbose messages about server setting changes are written through this
        /// source.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("IO.Device.DevicesViewModel");

        private void CreateChildren()
        {
            AddChildren(
                SupportedClassifications = new DeviceClassificationsViewModel(),

                Settings = new SettingsViewModel(),

                ChangeSettings = new ChangeSettingsViewModel(),

                ConflictingSettings = new SettingsViewModel(),

                ResolveConflicts = new ResolveConflictsViewModel(),

                SetDevice = new SetDeviceViewModel(),

                Firmware = new VersionListAssignerControlViewModel()
            );

            // One ADC gain per IO: an ioCount of 8 gives eight controls, later named AdcGain1 to
            // AdcGain8, and an ioCount of 0 gives an empty array. A negative count makes
            // Enumerable.Range throw.
            AddChildren(
                (AdcGains = Enumerable.Range(1, ioCount).Select(n => new SelectableRealAssignerControlData()).ToArray())
            );

            // DAC gains and attention LED clearers are fixed at two each, whatever ioCount is.
            AddChildren(
                (DacGains = Enumerable.Range(1, 2).Select(n => new SelectableRealAssignerControlData()).ToArray())
            );

            AddChildren(
                (AttentionLedsClearers = Enumerable.Range(1, 2).Select(n => new LedSwitchAssignerControlViewModel()).ToArray())
            );
        }

        private static Dictionary<Type, DeviceServiceDelegate> CreateDeviceFactories(IHostsDevices devicesHost)
        {
            // The captured devicesHost is passed to every device view model created later, and
            // each lambda casts the settings to its key type.
            return new Dictionary<Type, DeviceServiceDelegate>
            {
                { typeof(D3232Settings), settings => new D3232ViewModel(devicesHost, settings as D3232Settings) },
                { typeof(GenericMadiDeviceSettings), settings => new GenericMadiDeviceViewModel(devicesHost, settings as GenericMadiDeviceSettings) },
                { typeof(LiveRecorderSettings), settings => new LiveRecorderViewModel(devicesHost, settings as LiveRecorderSettings) },
                { typeof(Ml3232Settings), settings => new Ml3232ViewModel(devicesHost, settings as Ml3232Settings) },
                { typeof(MlI32Settings), settings => new MlI32ViewModel(devicesHost, settings as MlI32Settings) },
                { typeof(MlO32Settings), settings => new MlO32ViewModel(devicesHost, settings as MlO32Settings) },
            };
        }

        public IHostsDevices DevicesHost => devicesHost;

        public DeviceClassificationsViewModel SupportedClassifications
        {
            get => supportedClassifications;
            private set => supportedClassifications = value;
        }

        public SettingsViewModel Settings
        {
            get => settings;
            private set => settings = value;
        }

        public ChangeSettingsViewModel ChangeSettings
        {
            get => changeSettings;
            private set => changeSettings = value;
        }

        public SettingsViewModel ConflictingSettings
        {
            get => conflictingSettings;
            private set => conflictingSettings = value;
        }

        /// <summary>
        /// Set by other code in the assembly rather than created in CreateChildren, so it is null
        /// until then and is not registered in LoadInScope.
        /// </summary>
        public SettingsViewModel RedundantDeviceSettings
        {
            get => redundantDeviceSettings;
            internal set => redundantDeviceSettings = value;
        }

        public ResolveConflictsViewModel ResolveConflicts
        {
            get => resolveConflicts;
            private set => resolveConflicts = value;
        }

        public SetDeviceViewModel SetDevice
        {
            get => setDevice;
            private set => setDevice = value;
        }

        public VersionListAssignerControlViewModel Firmware
        {
            get => firmware;
            private set => firmware = value;
        }

        public SelectableRealAssignerControlData[] AdcGains
        {
            get => adcGains;
            private set => adcGains = value;
        }

        public SelectableRealAssignerControlData[] DacGains
        {
            get => dacGains;
            private set => dacGains = value;
        }

        public LedSwitchAssignerControlViewModel[] AttentionLedsClearers
        {
            get => attentionLedsClearers;
            private set => attentionLedsClearers = value;
        }

        public DeviceElementViewModel DeviceElement
        {
            get => deviceElement;
            private set
            {
                // The stack flag is computed under the lock but applied after it, together with
                // the property change notification.
                var hostsStack = false;
                lock (deviceElementLock)
                {
                    // Assigning the current element again returns early without notifying.
                    // Otherwise the replaced element is disposed, and the new one's change
                    // requests are routed to OnRequestChangeSettings.
                    if (deviceElement == value)
                        return;

                    deviceElement?.Dispose();

                    deviceElement = value;

                    if (deviceElement != null)
                    {
                        deviceElement.RequestChangeSettings += OnRequestChangeSettings;
                        hostsStack = deviceElement is DeviceStackViewModel;
                    }
                }
                OnPropertyChanged(nameof(DeviceElement));
                HostsStack = hostsStack;
            }
        }

        public bool HostsStack
        {
            get => hostsStack;
            private set
            {
                if (hostsStack == value)
                    return;
                hostsStack = value;
                OnPropertyChanged(nameof(HostsStack));
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Setting DeviceElement to null goes through the setter, which disposes the
                // current element.
                if (disposing)
                    DeviceElement = null;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void OnSettingsChanged(object sender, EventArgs e)
        {
            var settingsViewModel = sender as SettingsViewModel;
            // The handler is attached only to Settings, so the sender is expected to be that
            // SettingsViewModel.
            PriroraAssert.Assert(settingsViewModel != null);
            UpdateDeviceElement(settingsViewModel.All);
        }

        /// <summary>
        /// Builds the element from at most the first two entries. A null or empty list clears it,
        /// and so does an unknown type in either entry. One entry gives that device, and two or
        /// more give a stack. For example, [Ml3232Settings, D3232Settings, X] yields a stack of an
        /// Ml3232ViewModel and a D3232ViewModel, and X is ignored.
        /// </summary>
        private void UpdateDeviceElement(IList<DeviceSettings> settingsList)
        {
            if (settingsList == null || settingsList.Count == 0)
            {
                DeviceElement = null;
                return;
            }

            var deviceElement1 = CreateDeviceViewModel(settingsList[0]);
            if (deviceElement1 == null)
            {
                DeviceElement = null;
                return;
            }

            if (settingsList.Count == 1)
            {
                DeviceElement = deviceElement1;
                return;
            }

            var deviceElement2 = CreateDeviceViewModel(settingsList[1]);
            if (deviceElement2 == null)
            {
                DeviceElement = null;
                return;
            }

            DeviceElement = CreateDeviceStack(deviceElement1, deviceElement2);
        }

        private void OnSettingChangedInServer(object sender, DeviceIOSettingsValueEventArgs e)
        {
            // DeviceElement is read once, so the null check and the forwarding use the same
            // instance even if the setter runs meanwhile.
            var deviceElement = DeviceElement;
            if (deviceElement == null)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "{0} Received notification that settings have changed, but no device element is configured", this);
                return;
            }
            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} got changed settings {1} on {2}.{3}", DevicesHost, e.Settings, e.DeviceIndex, e.SettingsIndex);
            // The element applies the settings to itself; its boolean result is not used here.
            deviceElement.ResolvePathAndDeleteImage(e);
        }

        private void OnRequestChangeSettings(DeviceIOSettingsValueEventArgs e)
        {
            var activity = ChangeSettings;
            // Requests are dropped when ChangeSettings is null.
            activity?.RequestChange(e);
        }

        private DeviceViewModelBase CreateDeviceViewModel(DeviceSettings deviceSettings)
        {
            Dictionary<Type, DeviceServiceDelegate> factories = deviceFactories;
            DeviceServiceDelegate factory;
            // A subtype of a registered settings type has a different runtime type, finds no
            // factory and gives null.
            if (factories == null || !factories.TryGetValue(deviceSettings.GetType(), out factory))
                return null;
            return factory(deviceSettings);
        }

        private static DeviceStackViewModel CreateDeviceStack(DeviceViewModelBase first, DeviceViewModelBase second)
        {
            // UpdateDeviceElement returns early on a null device, so both arguments are set here.
            PriroraAssert.Assert(first != null);
            PriroraAssert.Assert(second != null);

            return new DeviceStackViewModel(first, second);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each single child is registered under a fixed assigner name; SetDevice uses its
            // property name.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { SupportedClassifications, "SupportedDeviceClassifications" },
                { Settings, "DevicesSettings" },
                { ChangeSettings, "ChangeDeviceSettings" },
                { ConflictingSettings, "ConflictingDevicesSettings" },
                { ResolveConflicts, "ResolveDeviceConflict" },
                { SetDevice, nameof(SetDevice) },
                { Firmware, "DeviceFirmware" },
            });

            // Numbers each control from 1 and adds the prefix, so DacGains yields DacGain1 and
            // DacGain2.
            Action<IEnumerable<IBuildsAssignerControl>, string> addIndexed = (controls, prefix) => assignerScope.BuildAssignerControls(controls.Select((vm, n) => new { vm, n = n + 1 }).ToDictionary(kv => kv.vm, kv => prefix + kv.n.ToString()));

            addIndexed(AdcGains, "AdcGain");
            addIndexed(DacGains, "DacGain");
            addIndexed(AttentionLedsClearers, "ClearAttentionLeds");
        }
        /// <summary>
        /// Signature of the factory entries in deviceFactories.
        /// </summary>
        private delegate DeviceViewModelBase DeviceServiceDelegate(DeviceSettings settings);
    }
}

/*
 * Base for single-device view models. The index, classification and id are fixed from the initial
 * settings. The constructor then builds the host Rx/Tx flags and the name behaviour before showing
 * those settings. Later server updates arrive through ResolvePathAndDeleteImage and take the same
 * UpdateFromSettings path, which shows only the fields that are present. Name edits are not shown
 * locally but sent out as a change request. Input validity follows the host Tx flag.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.IO.Device
{
    public abstract class DeviceViewModelBase : DeviceElementViewModel
    {
        private readonly int index;
        private readonly Classification classification;
        private readonly string id;
        private BoolViewModel hostHasRx;
        private BoolViewModel hostHasTx;

        protected DeviceViewModelBase(IHostsDevices devicesHost, DeviceSettings deviceSettings)
            : base(devicesHost)
        {
            // A settings object without an index yields 0.
            index = deviceSettings.Index ?? 0;
            classification = deviceSettings.Classification;
            id = deviceSettings.Id;
            // The children must exist before UpdateFromSettings runs, because it displays values
            // into HostHasRx and HostHasTx.
            InitializeChildren();
            UpdateFromSettings(deviceSettings);
        }

        public sealed override int Index => index;

        public Classification Classification => classification;

        public string Id => id;

        public BoolViewModel HostHasRx
        {
            get => hostHasRx;
            private set => hostHasRx = value;
        }

        public BoolViewModel HostHasTx
        {
            get => hostHasTx;
            private set => hostHasTx = value;
        }

        private void InitializeChildren()
        {
            HostHasRx = new BoolViewModel();

            HostHasTx = new BoolViewModel();
            HostHasTx.ValueChanged += OnHostHasTxChanged;

            // Validity starts as WillBeAcquired and becomes Valid only while the host Tx flag is
            // true, through OnHostHasTxChanged.
            LocalInputValidity = InputValidity.WillBeAcquired;

            AddChildren(HostHasRx, HostHasTx);

            InitializeName();
        }

        private void InitializeName()
        {
            Name.GetDefaultValue = () => DeviceSettings.DefaultNameToken;
            Name.RequestSetValue = OnNameSetRequested;
        }

        private void OnNameSetRequested(string name)
        {
            // The request carries only the name and this device's index. The name is displayed
            // only when a settings update containing it reaches UpdateFromSettings.
            RequestChangeSettings(new DeviceIOSettingsValueEventArgs() { DeviceIndex = Index, Settings = new DeviceSettings() { Name = name }});
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Clearing the flags makes a late HostHasTx change event return early in
                    // OnHostHasTxChanged.
                    HostHasTx = null;
                    HostHasRx = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void OnHostHasTxChanged(object sender, EventArgs e)
        {
            var hasTx = HostHasTx;
            if (hasTx == null)
                return;
            LocalInputValidity = hasTx.Value ? InputValidity.Valid : InputValidity.WillBeAcquired;
        }

        internal override bool ResolvePathAndDeleteImage(DeviceIOSettingsValueEventArgs e)
        {
            var settings = e.Settings;
            // A settings object that is not DeviceSettings casts to null, so UpdateFromSettings
            // returns false.
            if (settings != null && UpdateFromSettings(settings as DeviceSettings))
                return true;
            return false;
        }

        private static void DisplayIfSet<T>(PropertyViewModel<T> property, T? value) where T : struct
        {
            if (value.HasValue && property != null)
                property.Display(value.Value);
        }

        /// <summary>
        /// Returns true for any non-null settings. Null fields are skipped, so a partial update,
        /// such as one holding only a Name, leaves the other displayed values unchanged.
        /// </summary>
        internal bool UpdateFromSettings(DeviceSettings deviceSettings)
        {
            if (deviceSettings == null)
                return false;

            var name = deviceSettings.Name;
            if (name != null)
                Name?.Display(name);
            DisplayIfSet(HostHasRx, deviceSettings.HostHasRx);
            DisplayIfSet(HostHasTx, deviceSettings.HostHasTx);
            DisplayIfSet(WasAutoDetected, deviceSettings.WasAutodetected);
            DisplayIfSet(IsOnline, deviceSettings.IsOnline);
            return true;
        }
    }
}

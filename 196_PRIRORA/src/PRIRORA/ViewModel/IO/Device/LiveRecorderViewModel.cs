/*
 * Device view model for a live recorder. It adds a RecorderViewModel child, shows the recorder
 * number and rehearse state taken from settings, and turns the recorder's own requests into
 * settings-change requests. The constructor creates the recorder before applying the initial
 * settings, because ApplySettings writes into Recorder. Each request from the recorder, arriving
 * through the IHostsRecorder members, is wrapped in a LiveRecorderSettings that carries only the
 * one changed value. Settings handled by ResolvePathAndDeleteImage are applied the same way as at
 * construction.
 */
#region Using Directives


using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.ViewModel.IO.Device
{
    public class LiveRecorderViewModel : DeviceViewModelBase, IHostsRecorder
    {
        #region Construction

        public LiveRecorderViewModel(IHostsDevices devicesHost, LiveRecorderSettings settings) : base(devicesHost, settings)
        {
            CreateRecorder();

            ApplySettings(settings);
        }

        #endregion

        #region Properties

        public string Rate48000BannerImage
        {
            get { return @"Common\Banners\LR64_Banner.png"; }
        }

        public string Rate96000BannerImage
        {
            get { return @"Common\Banners\LR32_Banner.png"; }
        }

        public string Rate48000IconImage
        {
            get {
                return @"Common\Icons\LR64_icon.png";
            }
        }

        public string Rate96000IconImage {
            get { return @"Common\Icons\LR32_icon.png"; }
        }
        #endregion

        #region Methods

        private void CreateRecorder()
        {
            // The recorder receives this as its host, so its requests come back through the
            // IHostsRecorder methods below.
            AddChildren(Recorder = new RecorderViewModel(this, "Not Set"));
        }

        private RecorderViewModel recorder;
        public RecorderViewModel Recorder
        {
            get { return recorder; }
            private set
            {
                recorder = value;
            }
        }

        void IHostsRecorder.RequestSetRehearseModeState(bool engaged)
        {
            // This calls RequestChangeSettings directly rather than through
            // OnRequestChangeSettings, so a target must be assigned before the recorder makes a
            // request. No DeviceIndex is set on these args.
            RequestChangeSettings(new DeviceIOSettingsValueEventArgs {
              Settings = new LiveRecorderSettings { RehearseModeEngaged = engaged }
            });
        }

        void IHostsRecorder.RequestSetRecorderNumber(int number)
        {
            RequestChangeSettings(new DeviceIOSettingsValueEventArgs {
              Settings = new LiveRecorderSettings { RecorderNumber = number }
            });
        }

        internal override bool ResolvePathAndDeleteImage(DeviceIOSettingsValueEventArgs e)
        {
            // Settings are applied only when the base reports success. Otherwise the method
            // returns false and the recorder is left unchanged.
            if (!base.ResolvePathAndDeleteImage(e)) return false;
            LiveRecorderSettings settings = e.Settings as LiveRecorderSettings;
            if (settings != null)
                ApplySettings(settings);
            return true;
        }

        private void ApplySettings(LiveRecorderSettings settings)
        {
            // Both fields are nullable, so a partial settings object updates only the values it
            // carries. For example, RecorderNumber 3 with RehearseModeEngaged null changes only
            // the number display.
            int? recorderNumber = settings.RecorderNumber;
            if (recorderNumber.HasValue)
                Recorder.DisplayNumber(recorderNumber.Value);

            bool? rehearsalModeOn = settings.RehearseModeEngaged;
            if (rehearsalModeOn.HasValue)
                Recorder.DisplayRehearse(rehearsalModeOn.Value);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Recorder = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}

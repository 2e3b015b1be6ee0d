using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    /// <summary>
    /// Root VM for handling changes to individual I/O settings. 
    /// It sends messages from this client to the server.
    /// </summary>
    public sealed class ChangeSettingsViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Root VM that sends setting changes to the server and passes server-confirmed changes on
        /// to subscribers.
        /// </summary>
        protected override bool UsePrepareAndDisplayStateInvalidation => false;

        public ChangeSettingsViewModel()
        {
        }

        /// <summary>
        /// Called when VM requests a change in settings.
        /// </summary>
        public bool RequestChange(DeviceIOSettingsValueEventArgs args)
        {
            // The request is handed to the assigner control and always reports success.
            // Confirmation arrives later through HandleDisplay.
            EventAssignerControl.Send(args);
            return true;
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Only device I/O setting events are accepted. Any other event type throws rather than
            // being ignored.
            if (!(e is DeviceIOSettingsValueEventArgs args))
                throw new ArgumentException($@"Unable to process type: {e.GetType()}", nameof(e));

            OnSettingChangedInServer(args);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Handlers are dropped so subscribers are no longer referenced after disposal.
                    SettingChangedInServer = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Fired when a setting on server device changes.
        ///
        /// Event sender is this class (<see cref="ChangeSettingsViewModel"/>).
        /// </summary>
        public event EventHandler<DeviceIOSettingsValueEventArgs> SettingChangedInServer;

        private void OnSettingChangedInServer(DeviceIOSettingsValueEventArgs args)
        {
            SettingChangedInServer?.Invoke(this, args);
        }
    }
}

/*
 * Assigner control that fetches the settings of every device from the server and exposes them for
 * binding. HandlePrepare sends a new DevicesSettingsValueEventArgs request through the event
 * assigner control. The reply arrives in HandleDisplay, which sorts the settings by Index into
 * All, picks the entries with index 0 and 1, sets HasAny and then raises SettingsChanged. DeAssign
 * assigns the control to the assigner entry named "No Function".
 */
#region Using Directives

using System;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.ViewModel.IO.Device
{
    public class SettingsViewModel : AssignerControlViewModel
    {
        #region Construction

        internal SettingsViewModel()
        {
        }

        #endregion

        #region AssignerControlViewModel Members

        protected override bool UsePrepareAndDisplayStateInvalidation => false;

        #endregion

        #region Events

        public event EventHandler SettingsChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the same array is set
        /// again, unlike AtIndex0 and AtIndex1.
        /// </summary>
        private DeviceSettings[] all;
        public DeviceSettings[] All
        {
            get { return all; }
            private set
            {
                all = value;

                OnPropertyChanged("All");
            }
        }

        private DeviceSettings atIndex0;
        public DeviceSettings AtIndex0
        {
            get { return atIndex0; }
            private set
            {
                // This reference comparison skips the notification when the same settings object
                // is set again.
                if (atIndex0 == value) { return; }

                atIndex0 = value;
                OnPropertyChanged("AtIndex0");
            }
        }

        private DeviceSettings atIndex1;
        public DeviceSettings AtIndex1
        {
            get { return atIndex1; }
            private set
            {
                if (atIndex1 == value) { return; }

                atIndex1 = value;
                OnPropertyChanged("AtIndex1");
            }
        }

        private bool hasAny;
        public bool HasAny
        {
            get { return hasAny; }
            private set
            {
                hasAny = value;
                OnPropertyChanged("HasAny");
            }
        }

        #endregion

        #region Methods

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Preparing sends out a settings request.  The reply gets
            // handled in the HandleDisplay method, which sets the data for the
            // rest of the properties.

            EventAssignerControl eventAssignerControl = EventAssignerControl;
            // Without an event assigner control no request is sent, so no reply to it can arrive
            // and the properties keep their old values.
            if (eventAssignerControl != null)
                eventAssignerControl.Send(new DevicesSettingsValueEventArgs());
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // The type check throws for any other args, so content is non-null below.
            DevicesSettingsValueEventArgs content = e as DevicesSettingsValueEventArgs;
            if (!(e is DevicesSettingsValueEventArgs))
                throw new ArgumentException("Unexpected event args", "e");

            DeviceSettings[] devicesSettings = content.DevicesSettings;

            // All is a sorted copy, while AtIndex0 and AtIndex1 search the unsorted reply. For a
            // reply with Index values 1 then 0, All holds them in order 0, 1, and each AtIndex
            // property gets its match, or null if no entry has that index. When two entries share
            // an index, FirstOrDefault takes the first one in reply order.
            All = devicesSettings.OrderBy(settings => settings.Index).ToArray();

            AtIndex0 = devicesSettings.FirstOrDefault(settings => settings.Index == 0);
            AtIndex1 = devicesSettings.FirstOrDefault(settings => settings.Index == 1);

            HasAny = devicesSettings.Length != 0;

            // SettingsChanged is raised last, so handlers see all the properties already updated.
            OnSettingsChanged();
        }

        public void DeAssign()
        {
            AssignerLib.Assigner.TheAssigner.AssignByName(EventAssignerControl, "No Function",
                                              AssignerRegularity.Continuous, 0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    SettingsChanged = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void OnSettingsChanged()
        {
            // Copying the handler to a local first means that clearing SettingsChanged between the
            // check and the call cannot cause a null call.
            var handler = SettingsChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}

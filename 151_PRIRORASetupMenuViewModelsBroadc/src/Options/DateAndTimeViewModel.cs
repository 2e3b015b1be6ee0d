/*
 * Backs the system date and time options screen. It holds controls for the NTP server address,
 * manual time and date entry text, NTP sync on/off and last-request status, a manual time zone
 * entry and the list of available time zones. All seven are created as children in the
 * constructor. LoadInScope binds them under a scope extended with SystemTime.
 */
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    using System.Collections.Generic;

    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;

    /// <summary>
    /// Derives from ViewModel, not ContainerViewModel like the other option view models, but still
    /// registers its controls through AddChildren.
    /// </summary>
    public class DateAndTimeViewModel : ViewModel, ILoadsInAssignerScope
    {
        private readonly ValueDisplayStringViewModel ntpServerAddress;
        private readonly ValueDisplayStringViewModel systemTimeManualUpdateText;
        private readonly ValueDisplayStringViewModel systemDateManualUpdateText;
        private readonly LedSwitchAssignerControlViewModel ntpSyncOnOffStatus;
        private readonly LedSwitchAssignerControlViewModel lastNtpRequestSuccessful;
        private readonly StringAssignerControlViewModel systemTimeZoneManualUpdate;
        private readonly StringListAssignerControlViewModel systemTimeZonesAvailable;

        public DateAndTimeViewModel()
        {
            // All fields are readonly and set only here, so each property always returns the same
            // child instance.
            this.AddChildren(
                this.ntpServerAddress = new ValueDisplayStringViewModel
                {
                    InputTextIncludesUnits = false
                },
                this.systemTimeManualUpdateText = new ValueDisplayStringViewModel(),
                this.systemDateManualUpdateText = new ValueDisplayStringViewModel(),
                this.ntpSyncOnOffStatus = new LedSwitchAssignerControlViewModel(),
                this.lastNtpRequestSuccessful = new LedSwitchAssignerControlViewModel(),
                this.systemTimeZoneManualUpdate = new StringAssignerControlViewModel(),
                this.systemTimeZonesAvailable = new StringListAssignerControlViewModel());
        }

        public ValueDisplayStringViewModel NtpServerAddress
        {
            get { return this.ntpServerAddress; }
        }

        public ValueDisplayStringViewModel SystemTimeManualUpdateText
        {
            get 
            {
                return this.systemTimeManualUpdateText;
            }
        }

        public ValueDisplayStringViewModel SystemDateManualUpdateText
        {
            get 
            {
                return this.systemDateManualUpdateText;
            }
        }

        public LedSwitchAssignerControlViewModel NtpSyncOnOffStatus
        {
            get 
            {
                return this.ntpSyncOnOffStatus;
            }
        }

        public LedSwitchAssignerControlViewModel LastNtpRequestSuccessful
        {
            get
            {
                return this.lastNtpRequestSuccessful;
            }            
        }

        public StringAssignerControlViewModel SystemTimeZoneManualUpdate
        {
            get
            {
                return this.systemTimeZoneManualUpdate;
            }            
        }

        public StringListAssignerControlViewModel SystemTimeZonesAvailable
        {
            get
            {
                return this.systemTimeZonesAvailable;
            }            
        }

        /// <summary>
        /// Binds the seven controls under an extended scope and loads no other children.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Reassigns only the local parameter, so the caller's scope is unchanged; every key
            // below is resolved within the scope returned by Extend.
            assignerScope = assignerScope.Extend("SystemTime.");

            // Each key matches its property name exactly.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { this.NtpServerAddress, "NtpServerAddress" },
                { this.SystemTimeManualUpdateText, "SystemTimeManualUpdateText" },
                { this.SystemDateManualUpdateText, "SystemDateManualUpdateText" },
                { this.NtpSyncOnOffStatus, "NtpSyncOnOffStatus" },
                { this.LastNtpRequestSuccessful, "LastNtpRequestSuccessful" },
                { this.SystemTimeZoneManualUpdate, "SystemTimeZoneManualUpdate" },
                { this.SystemTimeZonesAvailable, "SystemTimeZonesAvailable" },
            });
        }
    }
}

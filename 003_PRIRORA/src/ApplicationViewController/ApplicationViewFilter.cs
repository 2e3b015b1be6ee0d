/*
 * Decides which applications may be offered. While the connection-active setting is true every
 * application is available; otherwise the applications in the restricted list are withheld.
 * FilterChanged fires whenever that setting flips.
 */
using System;
using System.Collections.Generic;
using PRIRORA.ApplicationViewController;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace ApplicationViewController
{
    internal class ApplicationViewFilter
    {
        /// <summary>
        /// Only set from the ValueChanged handler, so it stays false, and the list restricted,
        /// until the setting first changes.
        /// </summary>
        private bool isConnectionActive;

        public EventHandler FilterChanged;

        private readonly List<ScreenViewMenuRootItem> restrictedApplications = new List<ScreenViewMenuRootItem>()
            {
                ScreenViewMenuRootItem.AllApplications, 
                ScreenViewMenuRootItem.FirmwareMonitor,
                ScreenViewMenuRootItem.ProductionTest,
                ScreenViewMenuRootItem.ArguementViewer
            };


        public ApplicationViewFilter()
        {
            ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting.ValueChanged += ConnectionActiveSetting_ValueChanged;
        }

        private void ConnectionActiveSetting_ValueChanged(object sender, EventArgs e)
        {
            var value = ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting.GetBoolValue();
            // Repeated notifications with an unchanged value do not raise FilterChanged.
            if (this.isConnectionActive != value)
            {
                this.isConnectionActive = value;
                OnFilterChanged();
            }
        }

        public bool IsApplicationAvailable(ScreenViewMenuRootItem view)
        {
            if (this.isConnectionActive)
                return true;

            // Example: with the connection inactive, FirmwareMonitor is unavailable, while any
            // view not in the list is available.
            return !restrictedApplications.Contains(view);
        }



        private void OnFilterChanged()
        {
            var t = FilterChanged;
            if (t != null)
                t(this, EventArgs.Empty);
        }
    }
}

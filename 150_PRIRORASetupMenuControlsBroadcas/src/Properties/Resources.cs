namespace PRIRORA.SetupMenu.Controls.Broadcast.Properties
{
    /// <summary>
    /// The texts the setup menu's IO pages (IOSetupTEngine's physical devices, engine IO and backup surface views) show
    /// through <c>{x:Static props:Resources.Name}</c>.
    /// </summary>
    public static class Resources
    {
        public static string ActionsToolTip => "Actions";
        public static string DanteDevicesWithoutRoutingHeaderText => "Dante Devices Without Routing";
        public static string DeselectClearSettingsButton => "Deselect";
        public static string DiagnosticHeaderText => "Diagnostics";
        public static string DisableSnapshotMessageFilterOption => "Disable Snapshot Message Filter";
        public static string EnableMKIIIDiagnosticText => "Enable MKIII Diagnostics";
        public static string EnablePoECompatibilityHeaderText => "Enable PoE Compatibility";
        public static string EnableSDPDiagnosisText => "Enable SDP diagnosis on the selected device";
        public static string EnableSDPDiagnosticText => "Enable SDP Diagnostics";
        public static string IODeviceResetDefaultsButton => "Reset Defaults";
        public static string IPAddressHeaderText => "IP Address";
        public static string LocalIoDevicePropertiesHeaderText => "Local IO Device Properties";
        public static string ManagementVlanHeaderText => "Management VLAN";
        public static string MaxDeviceID128 => "Maximum Device ID: 128";
        public static string NetworkSettingsAutoTextHeaderText => "Addressing";
        public static string NetworkSettingsNameHeaderText => "Name";
        public static string RedundantDevicesHeaderText => "Redundant Devices";
        public static string RefreshToolTip => "Refresh";
        public static string RemoteDevicesHeaderText => "Remote Devices";
        public static string RemoteIPAddressHeaderText => "Remote IP Address";
        public static string SettingsDescriptionText => "Description";
        public static string SetupRebootRemote => "Reboot";
        public static string SetupRemoteToDefaultText => "Reset to Default";
    }
}

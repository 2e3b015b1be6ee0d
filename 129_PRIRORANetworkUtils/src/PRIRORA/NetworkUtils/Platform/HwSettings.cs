namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Hardware state of one adapter as Win32_NetworkAdapter reports it. MacAddress has no
    /// separators ("001B44113AB7"), the same form as PhysicalAddress.ToString().
    /// </summary>
    public class HwSettings
    {
        /// <summary>NetConnectionStatus value of a connected adapter.</summary>
        public const int MediaConnected = 2;

        public HwSettings()
        {
        }

        public HwSettings(HwSettings other)
        {
            NetConnectionId = other.NetConnectionId;
            Description = other.Description;
            PnpDeviceId = other.PnpDeviceId;
            MacAddress = other.MacAddress;
            Enabled = other.Enabled;
            MediaConnectionStatus = other.MediaConnectionStatus;
            ConfigManagerErrCode = other.ConfigManagerErrCode;
            Availability = other.Availability;
            LastErrorCode = other.LastErrorCode;
            ErrorDescription = other.ErrorDescription;
        }

        public string NetConnectionId { get; set; }
        public string Description { get; set; }
        public string PnpDeviceId { get; set; }
        public string MacAddress { get; set; }
        public bool Enabled { get; set; }
        /// <summary>The Win32_NetworkAdapter NetConnectionStatus value.</summary>
        public int MediaConnectionStatus { get; set; }
        public bool BoolMediaConnectionStatus => MediaConnectionStatus == MediaConnected;
        public ConfigManagerErrorCode ConfigManagerErrCode { get; set; }
        public DeviceAvailablity Availability { get; set; }
        public uint LastErrorCode { get; set; }
        public string ErrorDescription { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as HwSettings;
            return other != null &&
                NetConnectionId == other.NetConnectionId && Description == other.Description &&
                PnpDeviceId == other.PnpDeviceId && MacAddress == other.MacAddress && Enabled == other.Enabled &&
                MediaConnectionStatus == other.MediaConnectionStatus && ConfigManagerErrCode == other.ConfigManagerErrCode &&
                Availability == other.Availability && LastErrorCode == other.LastErrorCode &&
                ErrorDescription == other.ErrorDescription;
        }

        public override int GetHashCode()
        {
            return (PnpDeviceId ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("Name='{0}' Description='{1}' PnP='{2}' MAC={3} Enabled={4} ConnectionStatus={5} ErrorCode={6} Availability={7} LastError={8} '{9}'",
                NetConnectionId, Description, PnpDeviceId, MacAddress, Enabled, MediaConnectionStatus,
                ConfigManagerErrCode, Availability, LastErrorCode, ErrorDescription);
        }
    }
}

namespace PRIRORA.ScreenConfigurationLib
{
    /// <summary>
    /// Power-related settings for display adaptor state changes.
    /// </summary>
    public class HibernationSettings
    {
        public HibernationSettings() {}

            /// <summary>
        /// Location of display adaptor for power state monitoring.
        /// </summary>
        public string DisplayAdaptor { get; set; }
	
        /// <summary>
        /// Control whether to shut off power on hibernate.
        /// </summary>
        public bool TurnOffOnHibernate { get; set; }
	
        /// <summary>
        /// Controls which D-State to report in standby.
        /// </summary>
        public PowerState StandbyPowerState { get; set; }
	
        /// <summary>
        /// Controls whether to shut off power on standby.
        /// </summary>
        public bool TurnOffOnStandby { get; set; }
    }
}

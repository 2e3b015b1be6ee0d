using PRIRORA.NetworkTypes;

namespace PRIRORA.ScreenConfigurationLib
{
    /// <summary>
    /// A class to abstract an individual screen device's state details related to hibernation
    /// </summary>
    public class HibernationSettings
    {
        /// <summary>
        /// The adaptor device's DisplayDevice.DeviceID e.g. \\?\PCI#VEN_XXXX&amp;DEV_XXXX&amp;SUBSYS_XXXXXXXX&amp;REV_XX#XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX#{Guid}
        /// </summary>
        public string DisplayAdaptor = string.Empty;

        /// <summary>
        /// What power state should the screen be put into when the computer hibernates?
        /// </summary>
        public PowerState StandbyPowerState = PowerState.Off;

        /// <summary>
        /// Should a hibernate event turn off the display?
        /// </summary>
        public bool TurnOffOnHibernate = true;

        /// <summary>
        /// Should a standby event (sleep/resume idle/hibernate) turn off the display?
        /// </summary>
        public bool TurnOffOnStandby = true;

        /// <summary>
        /// Returns the contents of the object as a string.
        /// </summary>
        public override string ToString()
        {
            return
                $"DisplayAdaptor: {DisplayAdaptor}, StandbyPowerState: {StandbyPowerState}, TurnOffOnHibernate: {TurnOffOnHibernate}, TurnOffOnStandby: {TurnOffOnStandby}";
        }
    }
}

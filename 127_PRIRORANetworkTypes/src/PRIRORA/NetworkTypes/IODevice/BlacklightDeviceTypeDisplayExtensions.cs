namespace PRIRORA.NetworkTypes.IODevice
{
    using System.Text;

    /// <summary>
    /// How the setup menu's surface to engine page (151) shows a Blacklight port's configured device type.
    /// </summary>
    public static class BlacklightDeviceTypeDisplayExtensions
    {
        /// <summary>
        /// True for a Dante HC card fitted on board (with or without sample rate conversion), as opposed to a Dante HC
        /// bridge at an external location.
        /// </summary>
        public static bool DeviceIsInternalDanteHcCard(this BlacklightDeviceType deviceType)
        {
            return deviceType == BlacklightDeviceType.DanteOnboard || deviceType == BlacklightDeviceType.DanteSrcOnboard;
        }

        /// <summary>The type's name in words, a space before each inner capital that follows a lower case letter ("Dante Onboard").</summary>
        public static string GetDeviceTypeDisplayString(this BlacklightDeviceType deviceType)
        {
            var name = deviceType.ToString();
            var text = new StringBuilder(name.Length + 4);
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
                    text.Append(' ');
                text.Append(name[i]);
            }
            return text.ToString();
        }
    }
}

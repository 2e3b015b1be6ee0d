namespace PRIRORA.NetworkTypes
{
    public static class ChannelNameOptionHelper
    {
        /// <summary>
        /// The order in which switched-on name options are tried; ChannelNameData (the path's own
        /// name) comes last, as the fallback that is always on.
        /// </summary>
        public static readonly ChannelNameOption[] PriorityOrder =
        {
            ChannelNameOption.UserLabel,
            ChannelNameOption.InheritedLabel,
            ChannelNameOption.IoLogicalDevice,
            ChannelNameOption.IoPhysicalDevice,
            ChannelNameOption.PathNumber,
            ChannelNameOption.ChannelNameData,
        };

        /// <summary>The caption of a name option's soft key menu item: its name in words ("User Label").</summary>
        public static string GetSoftKeyFunctionMenuItemName(ChannelNameOption option)
        {
            return System.Text.RegularExpressions.Regex.Replace(option.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        /// <summary>The name of the setting function that switches a name option on or off.</summary>
        public static string GetSettingFunctionName(ChannelNameOption option)
        {
            return "ChannelNameOption" + option;
        }

        /// <summary>The name of the control that shows and switches a name option's setting: its function's name + "Ctrl".</summary>
        public static string GetSettingControlName(this ChannelNameOption option)
        {
            return GetSettingFunctionName(option) + "Ctrl";
        }
    }
}

using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.RalneRen.Platform.DisplayStrings
{
	/// <summary>
	/// Lets channel name displays follow the channel name option settings of the settings viewer.
	/// </summary>
	public static class ChannelNameDisplayStringInit
	{
		/// <summary>
		/// Runs after the SystemSettingsViewer has been created. When a name option is switched,
		/// every display that shows channel names is refreshed.
		/// </summary>
		public static void Init()
		{
			ChannelNameOptionPriorityStack.RegisterOptionsSwitchedOnDelegate(IsOptionSwitchedOn);

			if (Options.Options.HasChannelNameOptionSetting)
			{
				foreach (BoolSettingViewer setting in SystemSettingsViewer.TheSettingsViewer.CurrentChannelNameOptions.Values)
				{
					setting.ValueChanged += (sender, e) => ValueDisplayStringGenerator.ChannelNameDisplayStringChanged();
				}
			}
		}

		/// <summary>
		/// Without the channel name option setting, every option stays at the settings' default: on.
		/// </summary>
		private static bool IsOptionSwitchedOn(ChannelNameOption option)
		{
			if (!Options.Options.HasChannelNameOptionSetting)
			{
				return true;
			}

			BoolSettingViewer setting;
			return SystemSettingsViewer.TheSettingsViewer.CurrentChannelNameOptions.TryGetValue(option, out setting) &&
				setting.GetBoolValue();
		}
	}
}

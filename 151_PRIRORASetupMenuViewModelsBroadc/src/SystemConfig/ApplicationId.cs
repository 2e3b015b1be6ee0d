/*
 * Lists the applications, each with a Description that gives its display name.
 */
using System.ComponentModel;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    public enum ApplicationId
    {
        [Description("Audio Server")]
        AudioServer,
        /// <summary>
        /// Display names can differ from member names: MeterDataManager shows as "Meters Server"
        /// and ControlSurface as "Tiles".
        /// </summary>
        [Description("Meters Server")]
        MeterDataManager,
        [Description("Overview")]
        OverviewScreen,
        [Description("Small Screen")]
        SmallScreen,
        [Description("Tiles")]
        ControlSurface,
        [Description("Tiny Screen")]
        TinyScreen,
        [Description("Front Panel")]
        FrontPanel,
        [Description("Automation Menu")]
        AutomationMenu,
        [Description("Effects Menu")]
        EffectsMenu,
        [Description("Setup Menu")]
        SetupMenu,
        [Description("Channel View")]
        ChannelView,
        [Description("Channel View 2")]
        ChannelView2
    }
}

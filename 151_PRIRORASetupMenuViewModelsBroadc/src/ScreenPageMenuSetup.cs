using System.ComponentModel;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast
{
    /// <summary>
    /// Setup menu pages; the Description text is the displayed label. System is shown as "Service",
    /// so the label and member name differ.
    /// </summary>
    public enum ScreenPageMenuSetupItem
    {
        [Description("Options")]
        Options,
        [Description("Console Configuration")]
        ConsoleConfiguration,
        [Description("MeterBridge Configuration")]
        MeterBridgeConfiguration,
        [Description("Access Control")]
        AccessControl,
        [Description("Layer Manager")]
        LayerManager,
        [Description("I/O Setup")]
        IOSetup,
        [Description("I/O Management")]
        IOManagement,
        [Description("Path Live Setup")]
        PathLiveSetup,
        [Description("Event Manager")]
        EventManager,
        [Description("Signal Switchers")]
        SignalSwitchers,
        [Description("Routing")]
        Routing,
        [Description("MixPass")]
        MixPass,
        [Description("Showfiles")]
        Showfiles,
        [Description("Presets")]
        Presets,
        [Description("Service")]
        System,
        [Description("Surface Lock")]
        SurfaceLock,
        [Description("Power")]
        Power,
        // The setup pages that the setup menu's item disabler (078) enables and disables by connection, connectivity
        // mode and access rights, and the page it returns to when the connection is lost (Setup).
        Setup,
        Setup_Profile,
        Setup_SwapSpm,
        Setup_ConfigureSpm,
        Setup_Banks,
        Setup_Accessories,
        Setup_LineUpGenerator,
        Setup_ChannelStrip,
        Setup_LoudnessSettings,
        Setup_IOPanelSettings,
        Setup_DefineSpeakerLayouts,
        Setup_ExportSessionFile,
        Setup_CopySettings,
        Setup_ReplaceAssignment,
        Setup_OutputConfiguration,
        Setup_LoadSessionFile
    }

    /// <summary>
    /// Option sub-pages of the Options page; there is no Description, so labels come from elsewhere
    /// or from the names.
    /// </summary>
    public enum ScreenPageMenuSetupOptionsItem
    {
        Console,
        System,
        User,
        Path,
        Meters,
        Network,
        SurfaceToEngine,
        ExternalCommunication,
        Monitoring,
        Surface,
        PA,
        DAW,
        Automation,
        // The options page the setup menu's item disabler (078) returns to when the connection is lost.
        OverviewScreen
    }

    /// <summary>
    /// Sub-pages of the Routing page.
    /// </summary>
    public enum ScreenPageMenuSetupRoutingItem
    {
        SystemRouting,
        PatchManager
    }
}

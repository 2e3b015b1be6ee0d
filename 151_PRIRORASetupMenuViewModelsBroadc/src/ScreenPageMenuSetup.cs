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
        Power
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
        Automation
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

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// The names of the path live setup's controls, as the setup menu's path live page (151) builds them in its
    /// "PathLiveSetup." scope: its global, studio and control room settings ("Global.", "Studio.", "ControlRoom."),
    /// with their trigger path ("TriggerPath.") and transmit bus ("TransmitBus.") slots. Each name is the control's
    /// scope path and property name.
    /// </summary>
    public static class Tokens
    {
        public static class PathLiveSetup
        {
            public static class ControlRoom
            {
                public const string DefaultSource = "PathLiveSetup.ControlRoom.DefaultSource";
                public const string DefaultSourceIsActive = "PathLiveSetup.ControlRoom.DefaultSourceIsActive";
                public const string InhibitBusIdent = "PathLiveSetup.ControlRoom.InhibitBusIdent";
                public const string InhibitBusTalkback = "PathLiveSetup.ControlRoom.InhibitBusTalkback";
                public const string InhibitBusTone = "PathLiveSetup.ControlRoom.InhibitBusTone";
                public const string InhibitSourceSelectorChanges = "PathLiveSetup.ControlRoom.InhibitSourceSelectorChanges";
                public const string InhibitToneToPathInput = "PathLiveSetup.ControlRoom.InhibitToneToPathInput";
                public const string InihibitRoutingChanges = "PathLiveSetup.ControlRoom.InihibitRoutingChanges";
                public const string MonitorCut = "PathLiveSetup.ControlRoom.MonitorCut";
                public const string MonitorDim = "PathLiveSetup.ControlRoom.MonitorDim";
                public const string PathLive = "PathLiveSetup.ControlRoom.PathLive";
                public const string PathLiveSourceRoutingTags = "PathLiveSetup.ControlRoom.PathLiveSourceRoutingTags";
                public const string PathLiveTest = "PathLiveSetup.ControlRoom.PathLiveTest";
                public const string SourceInputRouteInhibit = "PathLiveSetup.ControlRoom.SourceInputRouteInhibit";
                public const string TransmissionModeOff = "PathLiveSetup.ControlRoom.TransmissionModeOff";
                public const string TransmissionModeOnAir = "PathLiveSetup.ControlRoom.TransmissionModeOnAir";
                public const string TransmissionModeRehearse = "PathLiveSetup.ControlRoom.TransmissionModeRehearse";
                public const string UseGlobalDestPaths = "PathLiveSetup.ControlRoom.UseGlobalDestPaths";
                public const string UseGlobalSourcePaths = "PathLiveSetup.ControlRoom.UseGlobalSourcePaths";
                public const string UseGlobalSourceTags = "PathLiveSetup.ControlRoom.UseGlobalSourceTags";
                public static class TransmitBus
                {
                    public static class AssignedPath
                    {
                        public const string RegularityRegular = "PathLiveSetup.ControlRoom.TransmitBus.AssignedPath.RegularityRegular";
                    }
                }
                public static class TriggerPath
                {
                    public static class AssignedPath
                    {
                        public const string RegularityRegular = "PathLiveSetup.ControlRoom.TriggerPath.AssignedPath.RegularityRegular";
                    }
                }
            }
            public static class Global
            {
                public const string InhibitBusIdent = "PathLiveSetup.Global.InhibitBusIdent";
                public const string InhibitBusTalkback = "PathLiveSetup.Global.InhibitBusTalkback";
                public const string InhibitBusTone = "PathLiveSetup.Global.InhibitBusTone";
                public const string InhibitToneToPathInput = "PathLiveSetup.Global.InhibitToneToPathInput";
                public const string InihibitRoutingChanges = "PathLiveSetup.Global.InihibitRoutingChanges";
                public const string PathLive = "PathLiveSetup.Global.PathLive";
                public const string PathLiveSourceRoutingTags = "PathLiveSetup.Global.PathLiveSourceRoutingTags";
                public const string PathLiveTest = "PathLiveSetup.Global.PathLiveTest";
                public const string SourceInputRouteInhibit = "PathLiveSetup.Global.SourceInputRouteInhibit";
                public const string TransmissionModeOff = "PathLiveSetup.Global.TransmissionModeOff";
                public const string TransmissionModeOnAir = "PathLiveSetup.Global.TransmissionModeOnAir";
                public const string TransmissionModeRehearse = "PathLiveSetup.Global.TransmissionModeRehearse";
                public static class TransmitBus
                {
                    public static class AssignedPath
                    {
                        public const string RegularityRegular = "PathLiveSetup.Global.TransmitBus.AssignedPath.RegularityRegular";
                    }
                }
                public static class TriggerPath
                {
                    public static class AssignedPath
                    {
                        public const string RegularityRegular = "PathLiveSetup.Global.TriggerPath.AssignedPath.RegularityRegular";
                    }
                }
            }
            public static class Studio
            {
                public const string DefaultSourceIsActive = "PathLiveSetup.Studio.DefaultSourceIsActive";
                public const string InhibitBusIdent = "PathLiveSetup.Studio.InhibitBusIdent";
                public const string InhibitBusTalkback = "PathLiveSetup.Studio.InhibitBusTalkback";
                public const string InhibitBusTone = "PathLiveSetup.Studio.InhibitBusTone";
                public const string InhibitSourceSelectorChanges = "PathLiveSetup.Studio.InhibitSourceSelectorChanges";
                public const string InhibitToneToPathInput = "PathLiveSetup.Studio.InhibitToneToPathInput";
                public const string InihibitRoutingChanges = "PathLiveSetup.Studio.InihibitRoutingChanges";
                public const string MonitorCut = "PathLiveSetup.Studio.MonitorCut";
                public const string MonitorDim = "PathLiveSetup.Studio.MonitorDim";
                public const string MonitorTbInhibit = "PathLiveSetup.Studio.MonitorTbInhibit";
                public const string PathLive = "PathLiveSetup.Studio.PathLive";
                public const string PathLiveSourceRoutingTags = "PathLiveSetup.Studio.PathLiveSourceRoutingTags";
                public const string PathLiveTest = "PathLiveSetup.Studio.PathLiveTest";
                public const string SourceInputRouteInhibit = "PathLiveSetup.Studio.SourceInputRouteInhibit";
                public const string TransmissionModeOff = "PathLiveSetup.Studio.TransmissionModeOff";
                public const string TransmissionModeOnAir = "PathLiveSetup.Studio.TransmissionModeOnAir";
                public const string TransmissionModeRehearse = "PathLiveSetup.Studio.TransmissionModeRehearse";
                public const string UseGlobalDestPaths = "PathLiveSetup.Studio.UseGlobalDestPaths";
                public const string UseGlobalSourcePaths = "PathLiveSetup.Studio.UseGlobalSourcePaths";
                public const string UseGlobalSourceTags = "PathLiveSetup.Studio.UseGlobalSourceTags";
                public static class TransmitBus
                {
                    public static class AssignedPath
                    {
                        public const string RegularityRegular = "PathLiveSetup.Studio.TransmitBus.AssignedPath.RegularityRegular";
                    }
                }
                public static class TriggerPath
                {
                    public static class AssignedPath
                    {
                        public const string RegularityRegular = "PathLiveSetup.Studio.TriggerPath.AssignedPath.RegularityRegular";
                    }
                }
            }
        }
    }

    /// <summary>The names of the path live setup's control and function groups: global, studio and control room.</summary>
    public static class Groups
    {
        public const string ControlMonitorControlGroup = "PathLiveSetup.ControlMonitorControlGroup";
        public const string ControlMonitorFunctionGroup = "PathLiveSetup.ControlMonitorFunctionGroup";
        public const string GlobalControlGroup = "PathLiveSetup.GlobalControlGroup";
        public const string GlobalFunctionGroup = "PathLiveSetup.GlobalFunctionGroup";
        public const string StudioControlGroup = "PathLiveSetup.StudioControlGroup";
        public const string StudioFunctionGroup = "PathLiveSetup.StudioFunctionGroup";
    }
}

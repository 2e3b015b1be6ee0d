namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum AccessControlledFeature
    {
        TemplateManagerMode,
        RoutingPhysicalView,
        RoutingAccess,
        SystemTime,
        OptionsNetworkIpSetup,
        RemoteWithoutDiscoverySettings,
        OptionsDormantSurfaceModeConfig,
        OptionsHcCardConfig,
        ConsoleConfiguration,
        IoSetup,
        IoManagement,
        ConfigLoadExport,
        OptionsPa,
        ServicePages,
        PowerOff,
        EventManager,
        MeterBridgeConfig,
        MonitorSetup,
        LoadWithoutExternalRoutes,
        LoadWithOwnershipOverride,
        PatchRouting,
        OptionsDanteDomainManagerConfig,
        SystemModelId,
        SystemSampleRate,
        // The setup pages the setup menu's item disabler (078) enables by access rights: output configuration,
        // assignment swap and session file loading.
        OutputConfigure,
        AssignmentSwap,
        ExportLoadSetup,
    }
}

namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ConnectivityMode
    {
        Internal,
        Online,
        Standard,
        Normal = Standard,
        OnlyDataManager,
        Isolated,
        // The front panel's own server and a remote one (038 FrontPanelConnectivityFunctions, its "Connectivity Main"
        // and "Connectivity Remote" switches); Connectivity (038) names the same two modes MAIN and Remote.
        Local,
        Preview,
        // A surface reached over the network (109's KVM card GPIO assignment).
        Network,
        MAIN = Local,
        Remote = Preview,
        // Named by the graphics assigner (092).
        ISOLATING = Isolated,
        // 196's connectivity settings view model (numbered clear of the aliases above).
        SpinnerOnAndEngineControlledManageSpinners = 100,
    }
}

namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PhysicalModel
    {
        // Members are added by the parts that name them.
        Invalid,
        TV_T200,
        TV_T100,
        London_L200,
        London_L100,
        Vienna_V200,
        Live_L100,
        Radio_J100,
        Vienna_V100,
        Radio_R200,
        S500_Full,
        S300,
        Tcr,
        DCP12,
        RP120,
        // The model whose front panel starts in the remote mode (038 FrontPanelConnectivityFunctions).
        N5,
        // The virtual models, which have no sync card (168 Discovery).
        VirtualTenFiveOne,
        VirtualTenTwo,
        // The broadcast tile manager (193): the TS300 console, and the default broadcast model it writes when
        // no tile is found (ConsoleHardwareConfigStore.DefaultBroadcastTileConfigPhysicalModel).
        Ts = S300,
        TcrSpecific = S500_Full,
        // 196's connectivity settings and physical model view models (numbered clear of the aliases above).
        Leveler = 100,
        Simulation = 101,
        // The surface configuration's models (028's SurfaceConfigElement writes a Tempest surface's configuration
        // file as Onyx).
        Tempest,
        Onyx,
    }
}

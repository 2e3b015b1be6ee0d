namespace PRIRORA.NetworkDatabaseLib
{
    /// <summary>
    /// A machine's part in its network group. Where two versions of a program name one rank differently,
    /// the later name is an alias of the first.
    /// </summary>
    public enum MachineRank
    {
        None,
        Standalone,
        StandAlone = Standalone,
        Master,
        Primary = Master,
        MasterBackup,
        BackUpPrimary = MasterBackup,
        MasterStandby,
        Backup,
        FourthPrimary = Backup,
        Slave,
        Secondary,
        Tertiary,
        RedundantPrimary,
        Dual,
        Main,
        MainConsole = Main,
        Control,
        Express,
        DataServer,
        TempestProcessingServer,
    }
}

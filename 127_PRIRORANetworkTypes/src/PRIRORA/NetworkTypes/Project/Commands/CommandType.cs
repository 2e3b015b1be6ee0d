namespace PRIRORA.NetworkTypes.Project.Commands
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum CommandType
    {
        // Members are added by the parts that name them.
        None,
        CheckClientsUnSavedConfig,
        LoadAllClientsConfiguration,
        RestoreClientsConfiguration,
        SaveConfigurationAs,
        SaveAllClientsConfiguration,
        ClearAllClientsConfiguration,
        SafeShutdownAllClients,
        CopyClientConfig,
        ConsoleConfigurationWaitCommand,
        // A command that failed (the graphics assigner, 092, stops cleaning user layers on it).
        Fail,
        // The command on which 133's patch file browser hides its current patch name (nothing in the tree sends it).
        HideShowfile,
    }
}

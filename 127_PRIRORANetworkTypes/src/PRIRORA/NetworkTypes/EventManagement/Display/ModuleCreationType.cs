namespace PRIRORA.NetworkTypes.EventManagement.Display
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ModuleCreationType
    {
        Unknown,
        // How the event view models (196) see a module made: through the API, by assigning it to an assigner module, by duplicating its event, by loading a show.
        Api,
        AssignedToAssignerModule,
        Duplicated,
        Loaded,
    }
}

namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum DeviceListSortingType
    {
        // Members are added by the parts that name them.
        // How the setup menu's device lists (150) are sorted: in the order the devices came (the default), by device
        // type, by name.
        Default = 0,
        DeviceType = 1,
        Alphabetical = 2,
    }
}

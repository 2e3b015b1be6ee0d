namespace PRIRORA.NetworkTypes
{
    /// <summary>Where an assigner control lives.</summary>
    public enum AssignerControlLocation
    {
        Local,
        Main,
        PhysicalLedButton,
        Assigner = Local,
    }
}

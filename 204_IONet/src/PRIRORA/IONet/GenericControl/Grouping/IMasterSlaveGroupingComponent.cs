namespace PRIRORA.IONet.GenericControl.Grouping
{
    /// <summary>
    /// A function that takes part in a master/slave grouping: its masters and slaves are given by
    /// the provider set on it.
    /// </summary>
    public interface IMasterSlaveGroupingComponent
    {
        IProvidesMasterSlaveGrouping MasterSlaveGroupingProvider { get; set; }
    }
}

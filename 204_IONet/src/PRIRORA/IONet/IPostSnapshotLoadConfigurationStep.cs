namespace PRIRORA.IONet
{
    /// <summary>
    /// A configuration step that a part registers with <see cref="NetManager.RegisterPostSnapshotLoadConfigurationStep"/>:
    /// it is run on the network each time a snapshot has been loaded (045's Dante HC dual-domain channels
    /// configurator applies each configured device's channels to its host).
    /// </summary>
    public interface IPostSnapshotLoadConfigurationStep
    {
        void Configure(NetManager netManager);
    }
}

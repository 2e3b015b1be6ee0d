namespace PRIRORA.AudioServer.SystemCapabilities
{
    /// <summary>
    /// The I/O availability of each system model family (reached through
    /// <c>Singleton&lt;SystemCapabilitiesManager&gt;</c>; the server's model monitor applies the one of the
    /// current model). The tree holds no table of I/O that a model leaves out, so each model here has all of
    /// its I/O available.
    /// </summary>
    public sealed class SystemCapabilitiesManager
    {
        private SystemCapabilitiesManager()
        {
        }

        public IoAvailability T500IOAvailability { get; } = new IoAvailability();

        public IoAvailability T500T25IOAvailability { get; } = new IoAvailability();

        public IoAvailability T300T25IOAvailability { get; } = new IoAvailability();

        public IoAvailability T300T80IOAvailability { get; } = new IoAvailability();

        public IoAvailability TcrT25IOAvailability { get; } = new IoAvailability();

        public IoAvailability TcrT80IOAvailability { get; } = new IoAvailability();
    }
}

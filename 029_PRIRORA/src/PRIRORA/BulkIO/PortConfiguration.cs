namespace PRIRORA.BulkIO
{
    using NetworkTypes.IODevice;

    /// <summary>
    /// Snapshot of a MADI port: its redundancy and the settings of the devices on it.
    /// </summary>
    public class PortConfiguration
    {
        public PortConfiguration(int indexInRange)
        {
            this.IndexInRange = indexInRange;
        }

        /// <summary>
        /// Zero-based index of the port on its card.
        /// </summary>
        public int IndexInRange { get; private set; }

        public Redundancy Redundancy { get; set; }

        public DeviceSettings[] DevicesSettings { get; set; }
    }

    /// <summary>
    /// Snapshot of a MADI port range (card): its index, name and primary ports.
    /// </summary>
    public class CardConfiguration
    {
        public CardConfiguration(int index, string name, PortConfiguration[] portConfigurations)
        {
            this.Index = index;
            this.Name = name;
            this.PortConfigurations = portConfigurations;
        }

        public int Index { get; private set; }

        public string Name { get; private set; }

        public PortConfiguration[] PortConfigurations { get; private set; }
    }
}

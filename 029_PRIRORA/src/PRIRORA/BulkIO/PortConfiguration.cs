namespace PRIRORA.BulkIO
{
    using System.Linq;
    using System.Runtime.Serialization;
    using NetworkTypes.IODevice;

    /// <summary>
    /// Snapshot of a MADI port: its redundancy and the settings of the devices on it (saved in the audio server's
    /// project, 020's IO configuration memento).
    /// </summary>
    [DataContract]
    public class PortConfiguration
    {
        public PortConfiguration(int indexInRange)
        {
            this.IndexInRange = indexInRange;
        }

        /// <summary>
        /// Zero-based index of the port on its card.
        /// </summary>
        [DataMember]
        public int IndexInRange { get; private set; }

        [DataMember]
        public Redundancy Redundancy { get; set; }

        [DataMember]
        public DeviceSettings[] DevicesSettings { get; set; }

        /// <summary>
        /// Equal when the index, the redundancy and the device settings (each by its own Equals)
        /// are: 030's port controller tells a changed port by comparing two configurations read at
        /// different times.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as PortConfiguration;
            return other != null && other.IndexInRange == IndexInRange && other.Redundancy.Equals(Redundancy)
                && SameItems(other.DevicesSettings, DevicesSettings);
        }

        public override int GetHashCode()
        {
            return IndexInRange;
        }

        internal static bool SameItems<T>(T[] first, T[] second)
        {
            return first == null ? second == null : second != null && first.SequenceEqual(second);
        }
    }

    /// <summary>
    /// Snapshot of a MADI port range (card): its index, name and primary ports (saved in the audio server's project).
    /// </summary>
    [DataContract]
    public class CardConfiguration
    {
        public CardConfiguration(int index, string name, PortConfiguration[] portConfigurations)
        {
            this.Index = index;
            this.Name = name;
            this.PortConfigurations = portConfigurations;
        }

        [DataMember]
        public int Index { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public PortConfiguration[] PortConfigurations { get; private set; }

        /// <summary>
        /// Equal when the index, the name and every port's configuration are (030's card
        /// controller tells a changed card this way).
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CardConfiguration;
            return other != null && other.Index == Index && other.Name == Name
                && PortConfiguration.SameItems(other.PortConfigurations, PortConfigurations);
        }

        public override int GetHashCode()
        {
            return Index;
        }
    }
}

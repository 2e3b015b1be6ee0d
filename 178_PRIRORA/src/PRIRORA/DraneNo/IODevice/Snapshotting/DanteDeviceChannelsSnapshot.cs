/*
 * Maps each SubHostId to a ChannelsSnapshotLookup, and the base class creates an empty one on
 * demand through the factory passed by the constructor. For data-contract serialisation, the
 * static constructor registers the type, and only entries that hold data are written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.IODevice.Snapshotting;

namespace PRIRORA.DraneNo.IODevice.Snapshotting
{
    [DataContract, KnownType(typeof (ChannelsSnapshotLookup)), KnownType(typeof (SubHostId))]
    public class DanteDeviceChannelsSnapshot : PRIRORA.IODevice.Snapshotting.Lookup<SubHostId, ChannelsSnapshotLookup>
    {
        static DanteDeviceChannelsSnapshot()
        {
            Lookup.AddKnownTypes(typeof (DanteDeviceChannelsSnapshot));
        }

        public DanteDeviceChannelsSnapshot()
            : base(() => new ChannelsSnapshotLookup())
        {
        }

        [DataMember]
        private Dictionary<SubHostId, ChannelsSnapshotLookup> ChannelRangeSettingsBySubHostId
        {
            get
            {
                // Entries whose HasData is false are dropped, so empty per-sub-host lookups are
                // not persisted; on read, the setter copies the received dictionary into the
                // backing field.
                return m_valueByKey.Where(pair => pair.Value.HasData).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            set { m_valueByKey = new Dictionary<SubHostId, ChannelsSnapshotLookup>(value); }
        }
    }
}

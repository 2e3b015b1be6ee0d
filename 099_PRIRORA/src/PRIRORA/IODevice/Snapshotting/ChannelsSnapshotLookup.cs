/*
 * Groups IndexedSnapshotLookup values by IoStyle and serializes them as a data contract through a
 * private dictionary property that keeps only entries holding data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IODevice.Snapshotting
{
	[DataContract]
	public class ChannelsSnapshotLookup:Lookup<IoStyle,IndexedSnapshotLookup>
	{
		/// <summary>
		/// Runs once before the type is first used, registering it with Lookup's known types so
		/// serializers can resolve it.
		/// </summary>
		static ChannelsSnapshotLookup()
		{
			Lookup.AddKnownTypes(new[]{typeof(ChannelsSnapshotLookup)});
		}
		public ChannelsSnapshotLookup():base(()=>new IndexedSnapshotLookup())
		{
			
		}
		[DataMember()]
		private Dictionary<IoStyle, IndexedSnapshotLookup> IndexedSnapshotsByIoStyle
		{
			get
			{
				// Entries whose HasData is false are left out, so they are absent after a
				// serialize and deserialize round trip.
				return m_valueByKey.Where(pair => pair.Value.HasData).ToDictionary(pair => pair.Key, pair =>
				                                                                                          {
				                                                                                          	return pair.Value;
				                                                                                          });
			}
			set
			{
				m_valueByKey=new Dictionary<IoStyle, IndexedSnapshotLookup>(value);
			}
		}
	}
}

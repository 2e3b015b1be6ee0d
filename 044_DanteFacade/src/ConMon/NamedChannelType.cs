/*
 * Provides a fixed two-way mapping between ChannelType values and short lowercase names. Both
 * lookups scan the static table in order and return the first match. An unknown name yields
 * ChannelType.None, and an unknown id, including None itself, yields an empty string. Name
 * matching uses string equality, so it is exact and case-sensitive.
 */
using System.Security;

namespace DanteFacade.ConMon
{
    public class NamedChannelType
    {
        ChannelType m_id;
        string m_name;

        static readonly NamedChannelType[] Instances = new[]
        {
            new NamedChannelType(ChannelType.Control, "control"),
            new NamedChannelType(ChannelType.Metering, "metering"),
            new NamedChannelType(ChannelType.Status, "status"),
            new NamedChannelType(ChannelType.Broadcast, "broadcast"),
            new NamedChannelType(ChannelType.Local, "local"),
            new NamedChannelType(ChannelType.Serial, "serial"),
            new NamedChannelType(ChannelType.KeepAlive, "keepalive"),
            new NamedChannelType(ChannelType.VendorBroadcast, "vbroadcast"),
            new NamedChannelType(ChannelType.Monitoring, "monitoring"),
        };

        /// <summary>
        /// The private constructor means only the entries in the static table ever exist.
        /// </summary>
        NamedChannelType(ChannelType id, string name)
        {
            m_id = id;
            m_name = name;
        }

        public ChannelType Id => m_id;

        public string Name => m_name;

        public static ChannelType GetChannelType(string name)
        {
            foreach (var channelType in Instances)
            {
                if (channelType.m_name == name)
                    return channelType.m_id;
            }
            return ChannelType.None;
        }

        public static string GetName(ChannelType id)
        {
            foreach (var channelType in Instances)
            {
                if (channelType.m_id == id)
                    return channelType.m_name;
            }
            return string.Empty;
        }
    }
}

using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// The top domain of a device or machine on the network. Its <see cref="HostID"/> is given
    /// when the domains manager registers it.
    /// </summary>
    public class Host : Domain
    {
        public Host(string name, DeviceID deviceId, Classification classification)
            : base(null, 0, name, IoStyle.System)
        {
            DeviceID = deviceId;
            Classification = classification;
        }

        public HostID HostID { get; internal set; }

        public override Address Address => new Address(HostID);

        public DeviceID DeviceID { get; internal set; }

        public Classification Classification { get; }

        public SampleRate AudioSampleRate { get; set; }

        /// <summary>The group the host belongs to; see <see cref="DomainsManager.AssignToGroup"/>.</summary>
        public Groups.GroupingID GroupingID { get; set; }

        /// <summary>
        /// Puts the host's sub hosts in the order <paramref name="order"/> gives them (it is given
        /// them by number, in their order now); other sub domains keep their places after them.
        /// </summary>
        public void ReOrderSubHosts(Func<System.Collections.Generic.Dictionary<int, SubHost>, System.Collections.Generic.Dictionary<int, SubHost>> order)
        {
            ReorderSubDomains(subDomains =>
            {
                var subHosts = subDomains.OfType<SubHost>().ToDictionary(subHost => (int)subHost.Number, subHost => subHost);
                return order(subHosts).Values.Cast<Domain>().Concat(subDomains.Where(domain => !(domain is SubHost))).ToList();
            });
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// Carries a domain, the domains below it and the chain of its ancestors to a network client.
    /// A domain itself cannot travel (it is a node of a live tree); the container holds a
    /// description of each domain and builds a copy of the tree where it is read.
    /// </summary>
    [DataContract]
    public sealed class DomainSerializationContainer
    {
        [DataMember] private Entry[] ancestors;
        [DataMember] private Entry entry;
        private Domain domain;

        public DomainSerializationContainer(Domain domain)
        {
            entry = new Entry(domain, true);
            var chain = new List<Entry>();
            for (var ancestor = domain.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                chain.Insert(0, new Entry(ancestor, false));
            }
            ancestors = chain.ToArray();
        }

        /// <summary>
        /// A copy of the domain and of the domains below it, under copies of its ancestors; built
        /// on first use.
        /// </summary>
        public Domain Domain
        {
            get
            {
                lock (this)
                {
                    if (domain == null)
                    {
                        Domain parent = null;
                        foreach (var ancestor in ancestors) { parent = ancestor.Build(parent); }
                        domain = entry.Build(parent);
                    }
                    return domain;
                }
            }
        }

        /// <summary>Builds a copy of the domain and the domains below it under <paramref name="parent"/>.</summary>
        internal Domain BuildUnder(Domain parent) => entry.Build(parent);

        private enum Kind { Host, SubHost, Slot, Io, Component }

        [DataContract]
        [KnownType(typeof(Tag))]
        [KnownType(typeof(GlobalTagReference))]
        [KnownType(typeof(GlobalTag))]
        private sealed class Entry
        {
            [DataMember] private Kind kind;
            [DataMember] private ushort number;
            [DataMember] private string name;
            [DataMember] private IoStyle ioStyle;
            [DataMember] private NetworkStatus netStatus;
            [DataMember] private Layers layers;
            [DataMember] private Address aliasing;
            [DataMember] private Address aliasedBy;
            [DataMember] private ITag[] tags;
            [DataMember] private ushort hostId;
            [DataMember] private string deviceId;
            [DataMember] private Classification classification;
            [DataMember] private SampleRate audioSampleRate;
            [DataMember] private Arrangement arrangement;
            [DataMember] private Signals carriedSignals;
            [DataMember] private uint summingCount;
            [DataMember] private bool isConnected;
            [DataMember] private Entry[] subDomains;

            public Entry(Domain domain, bool withSubDomains)
            {
                number = domain.Number;
                name = domain.Name;
                ioStyle = domain.IOStyle;
                netStatus = domain.NetStatus;
                layers = domain.Layers;
                aliasing = domain.Aliasing;
                aliasedBy = domain.AliasedBy;
                tags = domain.Tags;
                switch (domain)
                {
                    case Host host:
                        kind = Kind.Host;
                        hostId = host.HostID.Value;
                        deviceId = host.DeviceID?.Value;
                        classification = host.Classification;
                        audioSampleRate = host.AudioSampleRate;
                        break;
                    case SubHost _:
                        kind = Kind.SubHost;
                        break;
                    case Slot slot:
                        kind = Kind.Slot;
                        arrangement = slot.ArrangementOfSubDomains;
                        break;
                    case Io io:
                        kind = Kind.Io;
                        carriedSignals = io.CarriedSignals;
                        summingCount = io.SummingCount;
                        isConnected = io.IsConnected;
                        break;
                    case Component component:
                        kind = Kind.Component;
                        carriedSignals = component.CarriedSignals;
                        summingCount = component.SummingCount;
                        isConnected = component.IsConnected;
                        break;
                    default:
                        throw new NotSupportedException($"{domain.GetType()} is no kind of domain that travels.");
                }
                subDomains = withSubDomains ? domain.SubDomains.Select(sub => new Entry(sub, true)).ToArray() : new Entry[0];
            }

            public Domain Build(Domain parent)
            {
                Domain domain;
                switch (kind)
                {
                    case Kind.Host:
                        domain = new Host(name, deviceId == null ? null : new DeviceID(deviceId), classification)
                        {
                            HostID = new HostID(hostId),
                            AudioSampleRate = audioSampleRate,
                        };
                        break;
                    case Kind.SubHost:
                        domain = new SubHost((Host)parent, number, name);
                        break;
                    case Kind.Slot:
                        domain = new Slot((SubHost)parent, number, name, arrangement);
                        break;
                    case Kind.Io:
                        domain = new Io((Slot)parent, number, ioStyle, name, carriedSignals, summingCount) { IsConnected = isConnected };
                        break;
                    default:
                        domain = new Component((Io)parent, number, name, carriedSignals, summingCount) { IsConnected = isConnected };
                        break;
                }
                domain.NetStatus = netStatus;
                domain.Layers = layers;
                domain.Aliasing = aliasing;
                domain.AliasedBy = aliasedBy ?? Domain.NoAlias;
                domain.ReplaceTags(tags);
                foreach (var sub in subDomains) { sub.Build(domain); }
                return domain;
            }
        }
    }
}

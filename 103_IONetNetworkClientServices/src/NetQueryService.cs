/*
 * Exposes one shared WCF service that answers read-only queries about domains, host groups, global
 * tags, label associations and logical devices, and pushes change notifications to connected
 * clients through the INetQueryServiceCallback contract. The constructor subscribes to events on
 * the domain manager, global tag registry and logical device registry, which are reached through
 * LogicalsManager.Instance.NetManager, and on LabellingManager.Instance. Each handler passes
 * MakeAnnouncement a lambda that calls the matching callback method with the event's data. The
 * query methods share one pattern: name the thread, read from a registry, log any exception and
 * return null, an empty array or a default instead of throwing, then clear the name in finally.
 * Dispose removes the same handlers before base disposal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ServiceModel;
using PRIRORA.Severity;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.Remote.Services.Logicals;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using System.Linq;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.UtilsLib;

namespace IONet.NetworkClientServices
{
    /// <summary>
    /// One instance serves every client, and Multiple concurrency lets calls and event handlers run
    /// on it in parallel. The class keeps no instance fields, so there is no per-client state to
    /// guard. MaxItemsInObjectGraph at int.MaxValue lifts the serializer's object-count limit so
    /// large result arrays can be sent.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        AddressFilterMode = AddressFilterMode.Any,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        MaxItemsInObjectGraph = int.MaxValue
    )]
    internal sealed class NetQueryService :
        ServiceWithCallback<INetQueryServiceCallback>,
        INetQueryService
    {
        /// <summary>
        /// Exported through MEF under IDescribesService so composition can find it. The body is
        /// empty, and all behaviour comes from the generic base given the implementation and
        /// contract types.
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class ServiceDescriptor : ServiceDescriptor<NetQueryService, INetQueryService> { }

        #region Versions
        /// <summary>
        /// One version per queried interface, each returned by the matching Queries*Version method.
        /// Because these are public const, callers in other assemblies compile the value in and
        /// must be rebuilt to see a change.
        /// </summary>
        public const int VersionDomains = 1;
        public const int VersionTags = 1;
        public const int VersionLabellingInformation = 1;
        public const int VersionLogicals = 1;
        public const int VersionNetQueryService = 1;
        #endregion

        private const string ServiceName = "IONet.NetworkClientServices.NetQueryService";

        /// <summary>
        /// Shared by every query for error logging, and handed to the base class in the
        /// constructor.
        /// </summary>
        private static readonly SeverityTraceSource s_TraceSource = new SeverityTraceSource("IONet.NetworkClientServices.NetQueryService");

        /// <summary>
        /// These properties read the singleton on every access instead of caching it. Dispose
        /// therefore unsubscribes from whatever instances they return at that moment, which
        /// detaches the handlers only if the same registries are still in place.
        /// </summary>
        private static DomainsManager DomainManager { get { return LogicalsManager.Instance.NetManager.Domains; } }
        private static GlobalTagsRegistry GlobalTagsRegistry { get { return LogicalsManager.Instance.NetManager.GlobalTagsRegistry; } }
        private static LogicalDevicesRegistry LogicalDevicesRegistry
        {
            get { return LogicalsManager.Instance.NetManager.LogicalDevicesRegistry; }
        }

        /// <summary>
        /// Events raised before this runs are never forwarded. Each subscription here has a
        /// matching removal in Dispose, and adding an event means adding both.
        /// </summary>
        public NetQueryService() : base("IONet.NetworkClientServices.NetQueryService", s_TraceSource)
        {
            DomainManager.DomainRegistered += OnDomainRegistered;
            DomainManager.DomainToBeDeregistered += OnDomainToBeDeregistered;
            DomainManager.DomainPropertyChanged += OnDomainPropertyChanged;
            DomainManager.DomainGroupChanged += OnDomainGroupChanged;
            DomainManager.DomainLayersChanged += OnDomainLayersChanged;

            GlobalTagsRegistry.TagRegistered += OnTagRegistered;
            GlobalTagsRegistry.TagDeregistered += OnTagDeregistered;
            GlobalTagsRegistry.TagReordered += OnTagReordered;
            GlobalTagsRegistry.TagsSorted += OnTagsSorted;

            LogicalDevicesRegistry.LogicalDeviceRegistered += OnLogicalRegistered;
            LogicalDevicesRegistry.LogicalDeviceDeregistered += OnLogicalDeregistered;

            LabellingManager.Instance.LabelAssociationRegistered += OnLabelAssociationRegistered;
            LabellingManager.Instance.LabelAssociationChanged += OnLabelAssociationChanged;
            LabellingManager.Instance.LabelAssociationDeregistered += OnLabelAssociationDeregistered;
        }

        int IQueriesDomains.QueriesDomainsVersion()
        {
            return VersionDomains;
        }


        /// <summary>
        /// An unknown address and an exception both give null, so the caller cannot tell a missing
        /// domain from a failure. A domain that is found is wrapped in DomainSerializationContainer
        /// for transport.
        /// </summary>
        DomainSerializationContainer IQueriesDomains.GetDomainByAddress(Address address)
        {
            try
            {
                // The finally block clears this name on every exit path, including the early
                // return below.
                ThreadManager.AddAndSetDebugName("NetQueryService.GetDomainByAddress");

                var domain = DomainManager.GetDomain(address);
                if (domain == null)
                    return null;
                return new DomainSerializationContainer(domain);
            }
            catch (Exception e)
            {
                s_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetDomainByAddress: Encountered Exception {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            return null;
        }

        HostID[] IQueriesDomains.GetHostIdsInGroup(string name)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetQueryService.GetHostIdsInGroup");

                // AllGroups maps a group name to its members, keyed by HostID. An unknown name
                // gives an empty array, not null.
                if (!DomainManager.AllGroups.TryGetValue(name, out Dictionary<HostID, Domain> hosts))
                    return Array.Empty<HostID>();
                // OfType<Host> drops members that are not hosts. For example, a group with two
                // hosts and one other domain yields two IDs.
                return hosts.Values.OfType<Host>().Select(host => host.Address.HostID).ToArray();
            }
            catch (Exception e)
            {
                s_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetHostIdsInGroup: Encountered Exception {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            return Array.Empty<HostID>();
        }

        GroupingID IQueriesDomains.GetHostGroupingId(HostID hostId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetQueryService.GetHostGroupingId");

                // The `as` cast turns a missing domain and a non-host domain into null alike, and
                // both end up as GroupingID.None.
                var host = DomainManager.GetDomain(new Address(hostId)) as Host;
                return host?.GroupingID ?? GroupingID.None;
            }
            catch (Exception e)
            {
                s_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetHostGroupingId: Encountered Exception {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            return GroupingID.None;
        }

        HostID IQueriesDomains.GetLocalHostId()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetQueryService.GetLocalHostId");
                // If reading the local ID throws, the method falls through to HostID.Default after
                // logging.
                return LogicalsManager.Instance.NetManager.LocalId;
            }
            catch (Exception e)
            {
                s_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetLocalHostId: Encountered Exception {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            return HostID.Default;
        }

        SubHostIdProvider IQueriesDomains.GetSubHostIdProvider(string groupName)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetQueryService.GetSubHostIdProvider");

                // The provider is looked up by group name. Null is returned only when the lookup
                // throws.
                return SubHostIdProviderManager.GetProvider(groupName);
            }
            catch (Exception e)
            {
                s_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetSubHostIdProvider: Encountered Exception {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            return null;
        }


        int IQueriesTags.QueriesTagsVersion()
        {
            return VersionTags;
        }

        GlobalTag[] IQueriesTags.GetGlobalTags()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetQueryService.GetGlobalTags");

                // AllTags is handed back exactly as the registry exposes it.
                return GlobalTagsRegistry.AllTags;
            }
            catch (Exception e)
            {
                s_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetGlobalTags: Encountered exception {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            return Array.Empty<GlobalTag>();
        }


        int IQueriesLabelAssociations.QueriesLabelAssociationsVersion()
        {
            return VersionLabellingInformation;
        }

        LabelAssociation[] IQueriesLabelAssociations.GetLabelAssociations()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetQueryService.GetLabelAssociations");
                // Only the NetselfAssociate labelling system is consulted. If it is not
                // registered, the result is an empty array.
                if(!LabellingManager.Instance.LabellingDatabase.TryGetLabellingSystem(LabellingSystemId.NetselfAssociate, out var curLabellingSystem))
                    return Array.Empty<LabelAssociation>();

                return curLabellingSystem.AllLabelAssociations;
            }
            catch (Exception e)
            {
                s_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetLabelAssociations: Encountered Exception {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            return Array.Empty<LabelAssociation>();
        }


        int IQueriesLogicals.QueriesLogicalsVersion()
        {
            return VersionLogicals;
        }

        Address[] IQueriesLogicals.GetLogicals(string[] tags, bool matchAll, IoStyle type)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetQueryService.GetLogicals");
                // Filtering by IoStyle comes first, then by tags with the caller's matchAll flag.
                // Only the addresses of the surviving logicals are returned.
                return LogicalDevicesRegistry.AllLogicalDeviceDomains
                    .FilterLogicalsByIoStyle(type)
                    .FilterLogicalsByTags(tags, matchAll)
                    .Select(logical => logical.Address)
                    .ToArray();
            }
            catch (Exception e)
            {
                s_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetLogicals: Encountered exception {e}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            return Array.Empty<Address>();
        }


        int INetQueryService.NetQueryServiceVersion()
        {
            return VersionNetQueryService;
        }


        /// <summary>
        /// Each handler below turns one registry event into one callback announcement and passes
        /// the event's item straight through.
        /// </summary>
        private void OnDomainRegistered(object sender, RegistrationEventArgs<Address> args)
        {
            MakeAnnouncement(callback => callback.HandleDomainRegistered(args.Item));
        }

        private void OnDomainToBeDeregistered(object sender, RegistrationEventArgs<Address> args)
        {
            MakeAnnouncement(callback => callback.HandleDomainToBeDeregistered(args.Item));
        }

        /// <summary>
        /// Property changes arrive as plain EventArgs, so the concrete type picks the announcement.
        /// Checks run in order and the first match wins. Argument types not listed here are dropped
        /// without any announcement.
        /// </summary>
        private void OnDomainPropertyChanged(object sender, EventArgs args)
        {
            if (args is NameChangedEventArgs<Address> nameChangedArgs)
            {
                HandleDomainNameChanged(nameChangedArgs);
            }
            else if (args is NetworkStatusEventArgs<Address> netStatusChangedArgs)
            {
                HandleDomainNetworkStatusChanged(netStatusChangedArgs);
            }
            else if (args is TagsEventArgs<Address> tagsChangedArgs)
            {
                HandleDomainTagsChanged(tagsChangedArgs);
            }
            else if (args is AliasingConfigurationEventArgs aliasingConfigChangedArgs)
            {
                HandleDomainAliasingConfigurationChanged(aliasingConfigChangedArgs);
            }
        }

        /// <summary>
        /// The group and layer handlers only delegate to the private Handle* methods further down,
        /// which build the announcements.
        /// </summary>
        private void OnDomainGroupChanged(object sender, DomainGroupingEventArgs args)
        {
            HandleDomainGroupChanged(args);
        }

        private void OnDomainLayersChanged(object sender, LayersEventArgs<Address> args)
        {
            HandleDomainLayersChanged(args);
        }

        private void OnTagRegistered(object sender, RegistrationEventArgs<GlobalTag> args)
        {
            MakeAnnouncement(callback => callback.HandleGlobalTagCreated(args.Item));
        }

        private void OnTagDeregistered(object sender, RegistrationEventArgs<GlobalTag> args)
        {
            MakeAnnouncement(callback => callback.HandleGlobalTagDestroyed(args.Item));
        }

        /// <summary>
        /// The reordered tag in the payload is ignored. Both a single reorder and a full sort send
        /// the same argument-less notification, so clients learn only that the order changed.
        /// </summary>
        private void OnTagReordered(object sender, RegistrationEventArgs<GlobalTag> args)
        {
            MakeAnnouncement(callback => callback.HandleGlobalTagsReordered());
        }

        private void OnTagsSorted(object sender, EventArgs args)
        {
            MakeAnnouncement(callback => callback.HandleGlobalTagsReordered());
        }

        private void OnLogicalRegistered(object sender, RegistrationEventArgs<Address> args)
        {
            MakeAnnouncement(callback => callback.HandleLogicalRegistered(args.Item));
        }

        private void OnLogicalDeregistered(object sender, RegistrationEventArgs<Address> args)
        {
            MakeAnnouncement(callback => callback.HandleLogicalDeregistered(args.Item));
        }

        private void HandleDomainNameChanged(NameChangedEventArgs<Address> args)
        {
            MakeAnnouncement(callback => callback.HandleDomainNameChanged(args.Id, args.NewName));
        }

        private void HandleDomainNetworkStatusChanged(NetworkStatusEventArgs<Address> args)
        {
            MakeAnnouncement(callback => callback.HandleDomainNetworkStatusChanged(args.Id, args.NewStatus));
        }

        private void HandleDomainTagsChanged(TagsEventArgs<Address> args)
        {
            // Tags can mix plain Tag values and GlobalTagReference values, and these are split
            // into two arrays. Items of any other type are dropped. A null collection gives two
            // empty arrays. The split happens outside the lambda, so the arrays are built once
            // however often the lambda runs.
            var tags = args.Tags?.OfType<Tag>().ToArray() ?? Array.Empty<Tag>();
            var tagRefs = args.Tags?.OfType<GlobalTagReference>().ToArray() ?? Array.Empty<GlobalTagReference>();
            MakeAnnouncement(callback => callback.HandleDomainTagsChanged(args.Id, tags, tagRefs));
        }
        
        private void HandleDomainAliasingConfigurationChanged(AliasingConfigurationEventArgs args)
        {
            // Only the configuration object is announced. The event does not supply a domain
            // address alongside it.
            MakeAnnouncement(callback => callback.HandleDomainAliasingConfigurationChanged(args.AliasingConfiguration));
        }

        private void HandleDomainGroupChanged(DomainGroupingEventArgs args)
        {
            // Only the address of the regrouped domain is sent. Clients can query its new grouping
            // with GetHostGroupingId.
            MakeAnnouncement(callback => callback.HandleDomainGroupChanged(args.Address));
        }

        private void HandleDomainLayersChanged(LayersEventArgs<Address> args)
        {
            MakeAnnouncement(callback => callback.HandleDomainLayersChanged(args.Id, args.Layers));
        }

        private void OnLabelAssociationRegistered(object sender, LabelAssociationEventArgs e)
        {
            MakeAnnouncement(callback => callback.HandleLabelAssociationRegistered(e.LabelAssociation));
        }

        private void OnLabelAssociationChanged(object sender, LabelAssociationEventArgs e)
        {
            MakeAnnouncement(callback => callback.HandleLabelAssociationChanged(e.LabelAssociation));
        }

        /// <summary>
        /// Deregistration arrives with a RegistrationEventArgs&lt;Address&gt;, unlike the other two
        /// label events, so clients receive only the address of the removed association.
        /// </summary>
        private void OnLabelAssociationDeregistered(object sender, RegistrationEventArgs<Address> e)
        {
            MakeAnnouncement(callback => callback.HandleLabelAssociationDeregistered(e.Item));
        }

        /// <summary>
        /// Handlers are removed only when disposing is true, following the standard pattern in
        /// which the finalizer path does not touch other managed objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    DomainManager.DomainRegistered -= OnDomainRegistered;
                    DomainManager.DomainToBeDeregistered -= OnDomainToBeDeregistered;
                    DomainManager.DomainPropertyChanged -= OnDomainPropertyChanged;
                    DomainManager.DomainGroupChanged -= OnDomainGroupChanged;
                    DomainManager.DomainLayersChanged -= OnDomainLayersChanged;

                    GlobalTagsRegistry.TagRegistered -= OnTagRegistered;
                    GlobalTagsRegistry.TagDeregistered -= OnTagDeregistered;
                    GlobalTagsRegistry.TagReordered -= OnTagReordered;
                    GlobalTagsRegistry.TagsSorted -= OnTagsSorted;

                    LogicalDevicesRegistry.LogicalDeviceRegistered -= OnLogicalRegistered;
                    LogicalDevicesRegistry.LogicalDeviceDeregistered -= OnLogicalDeregistered;

                    LabellingManager.Instance.LabelAssociationRegistered -= OnLabelAssociationRegistered;
                    LabellingManager.Instance.LabelAssociationChanged -= OnLabelAssociationChanged;
                    LabellingManager.Instance.LabelAssociationDeregistered -= OnLabelAssociationDeregistered;
                }
            }
            finally
            {
                // This sits in finally so base disposal still runs if removing a handler throws.
                base.Dispose(disposing);
            }
        }
    }
}

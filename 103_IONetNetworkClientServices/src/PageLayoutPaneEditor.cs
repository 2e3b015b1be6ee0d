/*
 * A WCF service that answers queries about domains, global tags, logical devices and label
 * associations from the registries reached through
 * PluginResolverPaneEditor.Instance.NavigateMemory and LabellingManager.Instance, and relays
 * changes in those registries to callback clients. The constructor subscribes handlers to registry
 * events. Each handler hands MakeAnnouncement a delegate that calls the matching Handle method on
 * a callback. Dispose removes the same handlers before base disposal. The nested descriptor is
 * exported as IDescribesService, so the bootstrap component imports it and opens this service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.Remote.Services.Logicals;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.Severity;

namespace IONet.NetworkClientServices
{
	/// <summary>
	/// One instance serves every client and calls may run at once, so queries and event handlers
	/// can execute on several threads together. The object-graph limit is raised so large tag,
	/// domain or label arrays can be serialized.
	/// </summary>
	[ServiceBehavior(
		InstanceContextMode = InstanceContextMode.Single,
		AddressFilterMode = AddressFilterMode.Any,
		ConcurrencyMode = ConcurrencyMode.Multiple,
		MaxItemsInObjectGraph = int.MaxValue)]
	internal sealed class PageLayoutPaneEditor : ServiceWithCallback<INetQueryServiceCallback>, INetQueryService, IQueriesDomains, IQueriesTags, IQueriesLabelAssociations, IQueriesLogicals, ISubscribesServiceCallbacks, IKeepAlive
	{
		public const int userDataSet = 1;
		/// <summary>
		/// Returned by each of the five version queries, so the service and all its query
		/// interfaces report version 1.
		/// </summary>
		public const int lastVersion = 1;
		public const int captionInitialized = 1;
		public const int valuesHeader = 1;
		public const int caption = 1;

		/// <summary>
		/// Named after ServiceName and shared with the base class; the const is usable here even
		/// though it is declared further down.
		/// </summary>
		private static readonly SeverityTraceSource trace = new SeverityTraceSource(ServiceName);

		/// <summary>
		/// These properties read the singleton on each access rather than caching it, so the
		/// constructor and Dispose both reach whatever registries are current at that moment.
		/// </summary>
		private static DomainsManager Domains => PluginResolverPaneEditor.Instance.NavigateMemory.Domains;

		private static GlobalTagsRegistry GlobalTags => PluginResolverPaneEditor.Instance.NavigateMemory.GlobalTagsRegistry;

		private static LogicalDevicesRegistry LogicalDevices => PluginResolverPaneEditor.Instance.NavigateMemory.LogicalDevicesRegistry;

		/// <summary>
		/// Fourteen handlers are attached here and each is removed in Dispose. A handler added here
		/// without a matching removal would leave the long-lived registries holding and calling
		/// this service after it is disposed.
		/// </summary>
		public PageLayoutPaneEditor() : base(ServiceName, trace)
		{
			Domains.DomainRegistered += OnDomainRegistered;
			Domains.DomainToBeDeregistered += OnDomainToBeDeregistered;
			Domains.DomainPropertyChanged += OnDomainPropertyChanged;
			Domains.DomainGroupChanged += OnDomainGroupChanged;
			Domains.DomainLayersChanged += OnDomainLayersChanged;

			GlobalTags.TagRegistered += OnTagRegistered;
			GlobalTags.TagDeregistered += OnTagDeregistered;
			GlobalTags.TagReordered += OnTagReordered;
			GlobalTags.TagsSorted += OnTagsSorted;

			LogicalDevices.LogicalDeviceRegistered += OnLogicalDeviceRegistered;
			LogicalDevices.LogicalDeviceDeregistered += OnLogicalDeviceDeregistered;

			LabellingManager.Instance.LabelAssociationRegistered += OnLabelAssociationRegistered;
			LabellingManager.Instance.LabelAssociationChanged += OnLabelAssociationChanged;
			LabellingManager.Instance.LabelAssociationDeregistered += OnLabelAssociationDeregistered;
		}

		/// <summary>
		/// Used both as the base service name and as the trace source name.
		/// </summary>
		private const string ServiceName = @"IONet.NetworkClientServices.NetQueryService";

		int INetQueryService.NetQueryServiceVersion()
		{
			return lastVersion;
		}

		/// <summary>
		/// The lambda captures args, so the callback receives the registered domain's Address as
		/// carried by the event.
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
		/// The event carries plain EventArgs, so the concrete type selects the announcement. The
		/// first match wins and returns; for example, NameChangedEventArgs&lt;Address&gt; goes only
		/// to AnnounceDomainNameChanged. Any other args type is ignored without announcing.
		/// </summary>
		private void OnDomainPropertyChanged(object sender, EventArgs args)
		{
			if (args is NameChangedEventArgs<Address> nameChanged)
			{
				AnnounceDomainNameChanged(nameChanged);
				return;
			}

			if (args is NetworkStatusEventArgs<Address> networkStatusChanged)
			{
				AnnounceDomainNetworkStatusChanged(networkStatusChanged);
				return;
			}

			if (args is TagsEventArgs<Address> tagsChanged)
			{
				AnnounceDomainTagsChanged(tagsChanged);
				return;
			}

			if (args is AliasingConfigurationEventArgs aliasingConfigurationChanged)
			{
				AnnounceAliasingConfigurationChanged(aliasingConfigurationChanged);
			}
		}

		private void OnDomainGroupChanged(object sender, DomainGroupingEventArgs args)
		{
			AnnounceDomainGroupChanged(args);
		}

		private void OnDomainLayersChanged(object sender, LayersEventArgs<Address> args)
		{
			AnnounceDomainLayersChanged(args);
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
		/// Neither reordering nor sorting forwards a tag; clients are told only that the order
		/// changed, and the new order is available through GetGlobalTags.
		/// </summary>
		private void OnTagReordered(object sender, RegistrationEventArgs<GlobalTag> args)
		{
			MakeAnnouncement(callback => callback.HandleGlobalTagsReordered());
		}

		private void OnTagsSorted(object sender, EventArgs args)
		{
			MakeAnnouncement(callback => callback.HandleGlobalTagsReordered());
		}

		private void OnLogicalDeviceRegistered(object sender, RegistrationEventArgs<Address> args)
		{
			MakeAnnouncement(callback => callback.HandleLogicalRegistered(args.Item));
		}

		private void OnLogicalDeviceDeregistered(object sender, RegistrationEventArgs<Address> args)
		{
			MakeAnnouncement(callback => callback.HandleLogicalDeregistered(args.Item));
		}

		private void AnnounceDomainNameChanged(NameChangedEventArgs<Address> args)
		{
			MakeAnnouncement(callback => callback.HandleDomainNameChanged(args.Id, args.NewName));
		}

		private void AnnounceDomainNetworkStatusChanged(NetworkStatusEventArgs<Address> args)
		{
			MakeAnnouncement(callback => callback.HandleDomainNetworkStatusChanged(args.Id, args.Status));
		}

		private void AnnounceDomainTagsChanged(TagsEventArgs<Address> args)
		{
			MakeAnnouncement(callback =>
			{
				// The split runs inside the delegate, so it is repeated on every invocation.
				// Example: Tags [Tag a, GlobalTagReference r, Tag b] gives copies [a, b] and
				// references [r]. An ITag of any other type lands in neither array, and null Tags
				// yields two empty arrays.
				ITag[] values = args.Tags;
				Tag[] copies = values != null ? values.OfType<Tag>().ToArray() : new Tag[0];
				GlobalTagReference[] references = values != null ? values.OfType<GlobalTagReference>().ToArray() : new GlobalTagReference[0];

				callback.HandleDomainTagsChanged(args.Id, copies, references);
			});
		}

		private void AnnounceAliasingConfigurationChanged(AliasingConfigurationEventArgs args)
		{
			MakeAnnouncement(callback => callback.HandleDomainAliasingConfigurationChanged(args.AliasingConfiguration));
		}

		private void AnnounceDomainGroupChanged(DomainGroupingEventArgs args)
		{
			MakeAnnouncement(callback => callback.HandleDomainGroupChanged(args.Address));
		}

		private void AnnounceDomainLayersChanged(LayersEventArgs<Address> args)
		{
			MakeAnnouncement(callback => callback.HandleDomainLayersChanged(args.Id, args.Layers));
		}

		private void OnLabelAssociationRegistered(object sender, LabelAssociationEventArgs args)
		{
			MakeAnnouncement(callback => callback.HandleLabelAssociationRegistered(args.LabelAssociation));
		}

		private void OnLabelAssociationChanged(object sender, LabelAssociationEventArgs args)
		{
			MakeAnnouncement(callback => callback.HandleLabelAssociationChanged(args.LabelAssociation));
		}

		/// <summary>
		/// Deregistration arrives as RegistrationEventArgs and carries only an Address, so that is
		/// all the callback receives.
		/// </summary>
		private void OnLabelAssociationDeregistered(object sender, RegistrationEventArgs<Address> args)
		{
			MakeAnnouncement(callback => callback.HandleLabelAssociationDeregistered(args.Item));
		}

		#region Implementation of IQueriesTags

		int IQueriesTags.QueriesTagsVersion()
		{
			return lastVersion;
		}

		GlobalTag[] IQueriesTags.GetGlobalTags()
		{
			// The registry's AllTags value is returned directly, with no copying or filtering.
			return GlobalTags.AllTags;
		}

		#endregion

		#region Implementation of IQueriesDomains

		int IQueriesDomains.QueriesDomainsVersion()
		{
			return lastVersion;
		}

		DomainSerializationContainer IQueriesDomains.GetDomainByAddress(Address address)
		{
			Domain domain = Domains.GetDomain(address);

			// An unknown address gives null rather than an exception.
			return domain == null ? null : new DomainSerializationContainer(domain);
		}

		HostID[] IQueriesDomains.GetHostIdsInGroup(string group)
		{
			// An unknown group gives an empty array.
			if (!Domains.AllGroups.TryGetValue(group, out Dictionary<Index, Domain> members)) return new HostID[0];

			// Only members that are Host are kept; other domain kinds in the group are skipped.
			// Example: a group holding two hosts and one non-host domain gives two IDs.
			return members.Values.OfType<Host>().Select(host => host.Address.HostID).ToArray();
		}

		GroupingID IQueriesDomains.GetHostGroupingId(HostID hostId)
		{
			// Returns GroupingID.None both when the address is not found and when the domain found
			// is not a Host.
			return Domains.GetDomain(new Address(hostId)) is Host host ? host.GroupingID : GroupingID.None;
		}

		HostID IQueriesDomains.GetLocalHostId()
		{
			return PluginResolverPaneEditor.Instance.NavigateMemory.LocalId;
		}

		SubHostIdProvider IQueriesDomains.GetSubHostIdProvider(string providerName)
		{
			return SubHostIdProviderManager.GetProvider(providerName);
		}

		#endregion

		#region Implementation of IQueriesLogicals

		int IQueriesLogicals.QueriesLogicalsVersion()
		{
			return lastVersion;
		}

		Address[] IQueriesLogicals.GetLogicals(string[] tags, bool inverse, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
		{
			// The IoStyle filter runs first and the tag filter second, with inverse passed through
			// unchanged. Only the addresses of the surviving logical devices are returned.
			return LogicalDevices.AllLogicalDeviceDomains
			                        .FilterLogicalsByIoStyle(ioStyle)
			                        .FilterLogicalsByTags(tags, inverse)
			                        .Select(slot => slot.Address)
			                        .ToArray();
		}

		#endregion

		#region Implementation of IQueriesLabelAssociations

		int IQueriesLabelAssociations.QueriesLabelAssociationsVersion()
		{
			return lastVersion;
		}

		LabelAssociation[] IQueriesLabelAssociations.GetLabelAssociations()
		{
			// If the NetworkGraph labelling system is absent, the result is an empty array rather
			// than null.
			if (!LabellingManager.Instance.LabellingDatabase.TryGetLabellingSystem(LabellingSystemId.NetworkGraph, out LabellingSystem labellingSystem)) return new LabelAssociation[0];

			return labellingSystem.AllLabelAssociations;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// The finally block ensures base.Dispose runs even if an unsubscription throws.
			try
			{
				// Handlers are detached only on an explicit dispose.
				if (disposing)
				{
					Domains.DomainRegistered -= OnDomainRegistered;
					Domains.DomainToBeDeregistered -= OnDomainToBeDeregistered;
					Domains.DomainPropertyChanged -= OnDomainPropertyChanged;
					Domains.DomainGroupChanged -= OnDomainGroupChanged;
					Domains.DomainLayersChanged -= OnDomainLayersChanged;

					GlobalTags.TagRegistered -= OnTagRegistered;
					GlobalTags.TagDeregistered -= OnTagDeregistered;
					GlobalTags.TagReordered -= OnTagReordered;
					GlobalTags.TagsSorted -= OnTagsSorted;

					LogicalDevices.LogicalDeviceRegistered -= OnLogicalDeviceRegistered;
					LogicalDevices.LogicalDeviceDeregistered -= OnLogicalDeviceDeregistered;

					LabellingManager.Instance.LabelAssociationRegistered -= OnLabelAssociationRegistered;
					LabellingManager.Instance.LabelAssociationChanged -= OnLabelAssociationChanged;
					LabellingManager.Instance.LabelAssociationDeregistered -= OnLabelAssociationDeregistered;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The class body is empty; all behaviour comes from the generic base. The export is what
		/// places this service among the descriptors the bootstrap component imports.
		/// </summary>
		[System.ComponentModel.Composition.Export(typeof(PRIRORA.RemotingFramework.IDescribesService))]
		private class NetQueryServiceDescriptor : ServiceDescriptor<PageLayoutPaneEditor, INetQueryService>
		{
		}
	}
}

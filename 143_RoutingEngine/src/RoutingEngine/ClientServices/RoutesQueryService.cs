using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.ServiceModel;
using PRIRORA.IONet;
using PRIRORA.IONet.Comparers;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet.Querying;
using PRIRORA.IONet.Tagging;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.UtilsLib.Platform;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

// ReSharper disable EventExceptionNotDocumented

namespace RoutingEngine.ClientServices
{
#region RoutesQueryService class

	/// <summary>
	/// Implementation of the routes query service
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
	internal sealed class RoutesQueryService
	:
		QueryServiceBase<RoutesQuerySession>,
		IRoutesQueryService,
		IKeepAlive,
		ISubscribesServiceCallbacks
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public RoutesQueryService()
		:
			base(nameof(RoutesQueryService), _logger)
		{
		}

		#region Service descriptor class

		/// <summary>
		/// MEF discovers this descriptor through the IDescribesService export, and the descriptor
		/// ties the service class to its contract, so removing the attribute unregisters the
		/// service.
		/// </summary>
		[Export(typeof(IDescribesService))] // need not specify key - key for descriptors is of this class type
			private class RoutesQueryServiceDescriptor
		:
			ServiceDescriptor<RoutesQueryService, IRoutesQueryService>
		{}

		#endregion

		#endregion

		#region Overrides

		/// <summary>
		/// Creates and returns the service call back object for the specified subject style.
		/// </summary>
		/// <returns>the object that implements the service call backs</returns>
		protected override RoutesQuerySession CreateSession(SubjectStyle style, int id)
		{
			// A new callback object is created for each call, carrying this per-session instance,
			// the caller's id and the converted subject style.
			return new RoutesQuerySession(this, id,
				SubjectStyleExtensions.CreateSubjectsToDomainsMapper(style, this));
		}

		#endregion

		#region Private fields

		/// <summary>
		/// Trace source for this class
		/// </summary>
		private static readonly SeverityTraceSource _logger = new SeverityTraceSource(typeof(RoutesQueryService).Name);

		#endregion
	}

#endregion

#region RoutingAssigner extensions

	/// <summary>
	/// Every method here reads NetManager.Instance, so the results reflect the live network state
	/// at the moment of the call and are never cached.
	/// </summary>
	internal static class RoutingAssignerExt
	{
		#region Public methods

		/// <summary>
		/// Returns the address of the router that this class is running on.
		/// </summary>
		/// <returns>the address of this router</returns>
		public static Address GetRouterAddress()
			{ return new Address(NetManager.Instance.LocalId); }

		/// <summary>
		/// Returns the <see cref="Domain"/> object of this router.
		/// </summary>
		/// <param name="router">the router</param>
		/// <returns>the <see cref="Domain"/> object corresponding to this router</returns>
		public static Domain GetRouterDomain(this Router router)
		{
			PriroraAssert.Assert(router != null);
			// The router argument is only asserted; the domain is always looked up from the local
			// network id, whatever router is passed.
			return NetManager.Instance.Domains.GetDomain(GetRouterAddress());
		}

		/// <summary>
		/// Returns the domains and domain groups matching the specified filters, arranged
		/// according to the specified <see cref="GroupingMode"/>.
		/// </summary>
		/// <param name="router">the router</param>
		/// <param name="mode">the grouping mode</param>
		/// <param name="filters">filter specifications</param>
		/// <returns>the list of filtered and sorted domains</returns>
		/// <exception cref="ArgumentOutOfRangeException">if the specified grouping mode is invalid</exception>
		public static IEnumerable<object> GetArrangedDomains(this Router router, GroupingMode mode,
		QueryFilters filters)
		{
			PriroraAssert.Assert(router != null);

			// Only None and OneLevel are handled, and any other mode throws instead of falling
			// back to a default arrangement.
			switch (mode)
			{
			case GroupingMode.None:
				return GetFilteredDomains(router, filters);
			case GroupingMode.OneLevel:
				return GetOneLevelObjects(router, filters);
			default:
				{
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns a collection of domains that match the specified filtering criteria
		/// </summary>
		/// <param name="router">the router</param>
		/// <param name="filters">the filter specifications</param>
		/// <returns>the matching domains, sorted by name with the local domain first</returns>
		private static Domain[] GetFilteredDomains(this Router router, QueryFilters filters)
		{
			// copy the requested domain groups
			var allGroups =
					NetManager.Instance.Domains.AllGroups;
			var groups = new Dictionary<String, Dictionary<HostID, Domain>>();
			var groupNames = filters.GroupNames;
			// A null or empty group-name list means no group filter, so every group is included.
			if (groupNames != null && groupNames.Count > 0)
			{
				// Names that match no existing group are skipped silently, so an unknown name
				// never adds a group.
				foreach (var entry in allGroups)
					if (groupNames.Contains(entry.Key))
						groups[entry.Key] = entry.Value;
			}
			else
				groups = allGroups;
			
			// collect the domains of the groups into a hash set
			var domains = new HashSet<Domain>(groups.Count);
			// Collecting into a hash set means a domain that belongs to several groups appears
			// only once.
			foreach (var entry in groups)
			{
				var values = entry.Value.Values;
				if (values.Count > 0)
					domains.AddRange(values);
			}

			// filter addresses according to the provided address scope
			var scope = filters.AddressingScope;
			// A null scope skips address filtering altogether.
			if (scope != null)
			{
				var inScope = new HashSet<Domain>();
				foreach (var domain in domains)
					if (scope.AddressIsInScope(domain))
						inScope.Add(domain);
				domains = inScope;
			}

			// sort by name, putting the local domain first
			var sorted = SortLocalFirst(domains);
			// The array is sized from the set's count, which matches the number of items
			// SortLocalFirst yields, since the local domain is yielded and then removed from the
			// list.
			var array = new Domain[domains.Count];
			int i = 0;
			foreach (var element in sorted)
				array[i++] = element;
			return array;
		}

		/// <summary>
		/// Returns the domain of this router followed by one group per top level tag, each holding
		/// the logical devices that carry that tag and pass the tag filters.
		/// </summary>
		/// <param name="router">the router</param>
		/// <param name="filters">the set of filtering options</param>
		/// <returns>see above</returns>
		private static IEnumerable<object> GetOneLevelObjects(this Router router, QueryFilters filters)
		{
			// This is an iterator, so the assert and every registry read run on first enumeration,
			// not when the method is called.
			PriroraAssert.Assert(router != null);

			// create and return an IEnumerable
			yield return router.GetRouterDomain();

			Slot[] allDevices = NetManager.Instance.LogicalDevicesRegistry.AllLogicalDeviceDomains;
			var tagFilters = filters.TagFilters;
			List<Slot> devices;
			// With no tag filters, every logical device is kept.
			if (tagFilters != null && tagFilters.Length > 0)
			{
				devices = new List<Slot>(allDevices.Length);
				foreach (Slot logicalDevice in allDevices)
					if (filters.FilterByTags(logicalDevice))
						devices.Add(logicalDevice);
			}
			else
				devices = new List<Slot>(allDevices);

			GlobalTag[] tags = NetManager.Instance.GlobalTagsRegistry.AllTags;
			foreach (GlobalTag globalTag in tags)
			{
				// Only top-level tags form groups, so a device that carries no top-level tag
				// appears in no group, and one that carries several appears in each of them.
				if (globalTag.IsTopLevel)
				{
					// found a top level tag - get all the associated logical devices
					var list = from domain in devices
							   where domain.HasTags(globalTag.Name)
							   select (Domain)domain;
					// A top-level tag that no device carries still yields an empty group.
					yield return new DomainGroup(globalTag.Name, list.ToArray());
				}
			}
		}

		/// <summary>
		/// Copy the domains in the specified list to a new collection sorted by name, making sure that the
		/// domain of this router is at the top of the collection
		/// </summary>
		/// <param name="domains"> the set of domains</param>
		/// <returns>the copy</returns>
		private static IEnumerable<Domain> SortLocalFirst(
		this IEnumerable<Domain> domains)
		{
			PriroraAssert.Assert(domains != null);

			var comparer = Singleton<DomainNameComparer>.Instance;

			// The domains are copied so that removing and sorting never change the caller's set.
			var result = new List<Domain>(domains);
			Domain domain = null;

            var filerAddress = GetRouterAddress();

            // Only the first domain whose address equals the local address is moved to the front.
            foreach (Domain sub in result)
            {
                Address subAddress = sub.Address;
                if (subAddress.Equals(filerAddress))
                {
                    domain = sub;
                    break;
                }
            }

            // If the local domain is not in the set, the output is just the name-sorted list.
            if (domain != null)
			{
				yield return domain;
				// The item is removed after it has been yielded but before sorting, so it is not
				// output twice.
				result.Remove(domain);
			}

			result.Sort(comparer);
			foreach (Domain d in result)
				yield return d;
		}

		#endregion

		#region Routing extensions

		/// <summary>
		/// Gets the domain that holds the specified component when it is the only sub domain there,
		/// otherwise the component itself.
		/// </summary>
		/// <param name="router">the router</param>
		/// <param name="component">the component to check</param>
		/// <returns>the corresponding <see cref="Domain"/> or null if the specified component is null</returns>
		public static Domain GetParentIfOnlyChild(this Router router, Component component)
        {
			PriroraAssert.Assert(router != null);

			if (component == null)
				return null;

			var netM = NetManager.Instance;
			var domains = netM.Domains;
			// Suppose the parent address holds exactly one sub domain; then that parent domain is
			// returned in place of the component.
			var adjAddress = component.Address.CreateNester();
            var arr = domains.GetSubDomains(adjAddress, IoStyle.None, Signals.None).Length;
            if (arr == 1)
				return domains.GetDomain(adjAddress);
			else
				return component;
		}

        public static Address GetOnlySubDomainOrSelf(Address address)
        {
			// A component address is returned as it is, and an IO address is replaced by its
			// single sub domain when it has exactly one; any other address becomes FullyMasked.
			if (address.IsComponent)
				return address;
			if (address.IsIO)
			{
				var arr = NetManager.Instance.Domains.GetSubDomains(address, IoStyle.None, Signals.None);
				if (arr.Length == 1)
					return arr[0].Address;
				else
					return address;
			}
			return Address.FullyMasked;
        }
        #endregion
    }

#endregion
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Project
{
	/// <summary>
	/// Serialization data for an item that holds indexed child items.
	/// </summary>
	class IndexingItemData : ItemData
    {
        /// <summary>
        /// The trace source name differs from the class name, so trace filters must use
        /// "IndexingItemData".
        /// </summary>
        private static readonly SeverityTraceSource TheTrace = new SeverityTraceSource("IndexingItemData");

		#region Members

		/// <summary>
		/// Children already applied; ApplyRequests rebuilds this list in natural name order.
		/// </summary>
		private List<IProjectItem> dependentItems;
		/// <summary>
		/// Pending changes, at most one per child name, kept until ApplyRequests applies and clears
		/// them.
		/// </summary>
		private readonly List<ChildItemRequest> requests;
		private List<IMementoSerializer> childSerializers;
		private MementoSerializationScheme childDefaultSerializationScheme;

		#endregion

		#region Interface

		/// <summary>
		/// Constructor
		/// </summary>
		public IndexingItemData(IProjectItem parentitem) : base(parentitem)
		{
			dependentItems = new List<IProjectItem>();
			requests = new List<ChildItemRequest>();
			ChildSerializers = new List<IMementoSerializer>();
		}

		/// <summary>
		/// Returns List of child serializers
		/// </summary>
		public List<IMementoSerializer> ChildSerializers {get{return childSerializers;}set{childSerializers = value;}}
		/// <summary>
		/// Returns Child Default Serialization Scheme
		/// </summary>
		public MementoSerializationScheme ChildDefaultSerializationScheme {get{return childDefaultSerializationScheme;}set{childDefaultSerializationScheme = value;}}

		/// <summary>
		/// Gets the instance of the specified item where it exists within this item.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public override IProjectItem GetInstance(string name)
		{
			// The parent is checked first, so a child with the parent's name is never returned.
			if (name == Item.Name())
			{
				return Item;
			}
			// Applied children take precedence over a pending request for the same name, so a
			// child queued for removal is still found here.
			var indexingItemData = dependentItems.FirstOrDefault(item => item.Name() == name);
		    if (indexingItemData != null)
			{
				return indexingItemData;
			}

			// Otherwise get from request list
			var request = requests.FirstOrDefault(r => r.RequestedItem.Name() == name);

			return request == null ? null : request.RequestedItem;
		}

		/// <summary>
		/// Updates the specified request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <exception cref="InvalidOperationException">Indexed child item cannot have different Major data version to parent.</exception>
		public void CreateRequest(ChildItemRequest request)
		{
			// Throws a NullReferenceException before validation if request or its RequestedItem is
			// null.
			TheTrace.TraceEvent(TraceEventType.Information, 0, "CreateRequest called with {0}", request);

			// Assert that the major version of data matches between the child and the parent
			if (request.RequestedItem.DataMajorVersion() != Item.DataMajorVersion())
			{
				// Rejected before any queueing, so a mismatched request leaves the queue
				// unchanged.
				throw new InvalidOperationException("Indexed child item cannot have different Major data version to parent.");
			}

			// Check for existing requests
			var existingRequest = requests.Find(r => r.RequestedItem.Name() == request.RequestedItem.Name());
			var existingProjectItem = dependentItems.FirstOrDefault(item => item.Name() == request.RequestedItem.Name());
			// No request
			if (existingRequest == null)
			{
				// Request types other than Add and Remove fall through both branches and are
				// silently dropped when no request exists.
				if (request.ItemRequestType == RequestType.Remove)
				{
					// Remove existing item or give error
					if (existingProjectItem != null)
					{
						requests.Add(request);
					}
					else
					{
						// Ignore this error as it has no impact
						TheTrace.TraceEvent(TraceEventType.Error, 0, "Cannot request to remove item {0} that does not exist.", request.RequestedItem.Name());
					}
				}
				else if (request.ItemRequestType == RequestType.Add)
				{
					// No requests, send request if the item doesn't exist, else give error
					if (existingProjectItem == null)
					{
						requests.Add(request);
					}
					else
					{
						TheTrace.TraceEvent(TraceEventType.Error, 0, "Cannot request to add item {0} that already exists", request.RequestedItem.Name());
					}
				}
			}
			else
			{
				// Matching is by name only, so a repeat request carrying a different item instance
				// is still dropped as a duplicate.
				if (existingRequest.ItemRequestType == request.ItemRequestType)
				{
					// Ignore duplicate request
					TheTrace.TraceEvent(TraceEventType.Error, 0, "Cannot add duplicate request {0} for {1}", request.ItemRequestType, request.RequestedItem.Name());
				}
				else
				{
					// Switch
					requests.Remove(existingRequest);
					// Replacing rather than cancelling means Add then Remove of a new name leaves
					// a Remove for an item that is not applied; ApplyRequests then removes nothing.
					requests.Add(request);
				}
			}
		}

		/// <summary>
		/// Copies all options from the existing requests into the real options of the dependent items.
		/// This should be used once the requests are complete to move the changes into the real options.
		/// </summary>
		public void ApplyRequests()
		{
			// Any type other than Remove is applied as an add, so an add of an existing name would
			// give two entries.
			foreach (var request in requests)
			{
				if (request.ItemRequestType == RequestType.Remove)
				{
					// We are removing item
					request.RequestedItem.ClearUnsavedDataFlag();
					// The unsaved flag is cleared first because the removed item is no longer
					// tracked through this parent.
					dependentItems.Remove(request.RequestedItem);
				}
				else
				{
					// We are adding or updating item
					dependentItems.Add(request.RequestedItem);
				}
			}
			// Once we've copied the options we can clear the requests
			requests.Clear();
            // Natural order puts "Item2" before "Item10"; case-sensitive, so differently cased
            // names are kept apart.
            dependentItems = dependentItems.OrderBy(item => item.Name(), NaturalSortComparer.AscendingCaseSensitive).ToList();
		}

	    public override IEnumerable<ItemStatusData> GetItemStatuses()
		{
			// The parent node comes first, followed by applied children, then pending requests.
			var item = new List<ItemStatusData>{ CreateItemStatus(Item, ProjectItemType.PackageData) };

			// ToList takes a snapshot so the children are iterated over a copy.
			dependentItems.ToList().ForEach(child => item.Add(CreateItemStatus(child, ProjectItemType.PackageOutsideScope)));

			foreach (var request in requests)
			{
				// A pending request replaces the applied child's node, so each name appears once
				// and shows the pending state.
				var existingNode = item.Find(n => n.ItemName == request.RequestedItem.Name());
				if (existingNode != null)
				{
					item.Remove(existingNode);
				}
				// Request nodes go to the end rather than replacing in place, so changed children
				// sort after unchanged ones.
				item.Add(new ItemStatusData
						 {
							 ClientName = "", 
							 ItemName = request.RequestedItem.Name(), 
							 ItemType = ProjectItemType.PackageOutsideScope, 
							 ModStatus = EditStatusToModStatus(request.ItemRequestType)});
			}

			return item;
		}

		/// <summary>
		/// Remove and any other request type both show as Modified; only Add shows as New.
		/// </summary>
		private ModificationStatus EditStatusToModStatus(RequestType childEditStatus)
		{
			if (childEditStatus == RequestType.Add)
			{
				return ModificationStatus.New;
			}
			return ModificationStatus.Modified;
		}

		#endregion
	}
}

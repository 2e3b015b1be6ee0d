using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace Project
{
	/// <summary>
	/// Base class for the serialization data of a project item.
	/// </summary>
    class ItemData
    {
		#region Members

		/// <summary>
		/// Replaced wholesale by the setter, so a null assigned here reaches any caller that uses
		/// the list.
		/// </summary>
		private List<IMementoSerializer> serializers;
		private MementoSerializationScheme defaultSerializationScheme;
		private SerializationSchemeDelegate serializationSchemeCallback;
		private bool datalessItem;

		#endregion

		#region Interface

		/// <summary>
		/// Constructor
		/// </summary>
		public ItemData(IProjectItem parentitem)
		{
			// The item is fixed at construction; the private setter keeps it the same for the life
			// of this object.
			Item = parentitem;
			Serializers = new List<IMementoSerializer>();
			DatalessItem = false;
		}

		/// <summary>
		/// Getter/Setter for the Item.
		/// </summary>
		public IProjectItem Item { get; private set; }

		/// <summary>
		/// Accessor for getting child items that are part of the serialization process including any requests to remove items.
		/// Inheriting classes must implement this functionality where appropriate.
		/// </summary>
		public virtual IProjectItem GetInstance(string name)
		{
			// Matches only this item by exact, case-sensitive name; any other name returns null.
			return Item.Name() == name ? Item : null;
		}

		/// <summary>
		/// Gets the tree nodes describing the status of this item.
		/// </summary>
		/// <returns></returns>
		public virtual IEnumerable<ItemStatusData> GetItemStatuses()
		{
			// Items without children show as a single File node.
			return new List<ItemStatusData> { CreateItemStatus(Item, ProjectItemType.File) };
		}

		/// <summary>
		/// Accessor for the list of Serializers available in this child for using to Serialize THIS Item.
		/// </summary>
		public List<IMementoSerializer> Serializers { get { return serializers; } set { serializers = value; } }
		/// <summary>
		/// Accessor and mutator for the Default Serialization Scheme that the Serializers should use for this item.
		/// </summary>
		public MementoSerializationScheme DefaultSerializationScheme{ get{return defaultSerializationScheme;} set{defaultSerializationScheme = value;}}
		/// <summary>
		/// Accessor and mutator for the Serialization Scheme Callback for the Serialization Manager to use to determine Serialization Scheme for this item at the time it was serialized.
		/// </summary>
		public SerializationSchemeDelegate SerializationSchemeCallback{get{return serializationSchemeCallback;} set{serializationSchemeCallback = value;}}
		/// <summary>
		/// Indicates whether the item in question contains actual data or is only a struct with no valid values.
		/// </summary>
		public bool DatalessItem{ get{return datalessItem;} set{datalessItem = value;}}

		#endregion


		/// <summary>
		/// Creates the node.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="dataNodeType"></param>
		/// <returns></returns>
		protected ItemStatusData CreateItemStatus(IProjectItem item, ProjectItemType dataNodeType)
		{
			// ClientName is always empty text so tree rows never carry a client.
			return new ItemStatusData
				   {
					   ClientName = "",
					   ItemName = item.Name(),
					   ItemType = dataNodeType,
					   ModStatus = item.UnsavedData() ? ModificationStatus.Modified : ModificationStatus.None
				   };
		}
	}
}

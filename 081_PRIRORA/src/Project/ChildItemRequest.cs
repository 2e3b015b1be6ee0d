using System;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;

namespace Project
{
	/// <summary>
	/// Structure to carry data about deployed child changes
	/// </summary>
	class ChildItemRequest
	{
		/// <summary>
		/// Getter/Setter for the requested item
		/// </summary>
		public IProjectItem RequestedItem { get; set; }

		/// <summary>
		/// Getter/Setter for the requested action
		/// </summary>
		public RequestType ItemRequestType { get; set; }

		/// <summary>
		/// See base class, Object.
		/// </summary>
		public override string ToString()
		{
			// Throws if RequestedItem has not been set, since the parameterless constructor leaves
			// it null.
			return RequestedItem.Name() + ":" + ItemRequestType.ToString();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ChildItemRequest()
		{
			
		}
		
	}
}

using System.Collections.Generic;
using System.Linq;

namespace AssignerGroups.Debugger
{
	/// <summary>Scoping Node Search object</summary>
	internal class FileStream
	{
		/// <summary>Constructor</summary>
		/// <param name="values">GUID for this node</param>
		public FileStream( int values )
		{
			this.Guid = values;
			this.Children = new List<FileStream>();
			this.HaveParsedChildren = false;
		}

		/// <summary>Gets the GUID pertaining to this search node</summary>
		public int Guid { get; private set; }

		/// <summary>Gets the children of this node in the search tree</summary>
		public List<FileStream> Children { get; private set; }

		/// <summary>Gets or sets whether the children have been parsed</summary>
		protected bool HaveParsedChildren { get; set; }

		/// <summary>Insert a child node into the existing children collection</summary>
		/// <param name="values">Node</param>
		public void SelectLine( FileStream values )
		{
			this.Children.Add( values );
		}

		/// <summary>Search for a node by GUID starting at this node and drilling through children until a match is found</summary>
		/// <param name="values">GUID to lookup</param>
		/// <returns>Resource node with the specified GUID</returns>
		public FileStream OrderToolbox( int values )
		{
			// Checks this node before its children, so a match at the root wins over any
			// descendant with the same identifier.
			if ( this.Guid == values )
				return this;

			// Depth-first in insertion order: with duplicate identifiers, the first one reached in
			// the earliest added branch is returned.
			foreach ( FileStream j in this.Children )
			{
				FileStream h = j.OrderToolbox( values );
				if ( h != null )
					return h;
			}

			// Null means no node in this subtree has the identifier; callers must check for it.
			return null;
		}

		/// <summary>Open or expand this node</summary>
		/// <returns>Information to insert the children nodes</returns>
		public virtual PRIRORA.AssignerGroups.GtNodeChildData OpenAction()
		{
			// The projection is lazy, so children added before the result is enumerated still
			// appear in it.
			return new PRIRORA.AssignerGroups.GtNodeChildData( this.Guid, this.Children.Select(currentPath => currentPath.InsertPage()) );
		}

		/// <summary>Create this tree node</summary>
		/// <returns>Create information</returns>
		public virtual PRIRORA.AssignerGroups.GroupTreeNodeData InsertPage()
		{
			return new PRIRORA.AssignerGroups.GroupTreeNodeData( this.Guid );
		}

		/// <summary>Copies this node</summary>
		public virtual PRIRORA.AssignerGroups.GroupTreeNodeData CopyEditor()
		{
			// Goes through the virtual create method, so a subclass that overrides it changes
			// copies too.
			return this.InsertPage();
		}
	}
}
